/*
 * Carries the result of a datapoint-type check: a reason plus up to two text arguments. Message
 * builds the user-facing text by looking up a resource string keyed on the reason's name and
 * filling in those arguments. The shared Ok instance stands for "no fault", and NoFault compares
 * the reason against Ok.
 */
using System.Resources;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui
{
    public class DatapointTypeFault : IDatapointTypeFault
    {
        private static readonly DatapointTypeFault _ok = new DatapointTypeFault(DatapointTypeFaultReasons.Ok, null, null);
        private static readonly ResourceManager _resources = new ResourceManager(typeof(ErrorText));

        private readonly DatapointTypeFaultReasons _reason;
        private readonly string _was;
        private readonly string _expteced;

        public static DatapointTypeFault Ok
        {
            get { return _ok; }
        }

        public DatapointTypeFault(DatapointTypeFaultReasons reason, string was, string expteced = null)
        {
            _reason = reason;
            _was = was;
            _expteced = expteced;
        }

        public string Message
        {
            get
            {
                // The resource key is the prefix plus the enum name, so reason
                // SubTypesOfDifferentMainTypes reads the entry
                // "DatapointTypeFaultSubTypesOfDifferentMainTypes".
                var message = _resources.GetString(string.Format("DatapointTypeFault{0}", _reason));
                // With no "was" argument the resource text is returned unformatted, so any
                // placeholders stay literal.
                if (_was == null) return message;
                if (_expteced == null) return string.Format(message, _was);
                return string.Format(message, _was, _expteced);
            }
        }

        public DatapointTypeFaultReasons Reason
        {
            get { return _reason; }
        }

        public bool NoFault
        {
            get { return _reason == DatapointTypeFaultReasons.Ok; }
        }

        public override string ToString()
        {
            // Only the reason and the "was" argument appear here; the expected value is left out.
            return string.Format("{0}::{1}", _reason, _was);
        }
    }
}
