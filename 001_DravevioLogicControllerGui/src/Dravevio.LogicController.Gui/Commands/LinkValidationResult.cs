/*
 * A validation result for link attempts that carries a reason code and an optional hint. Success
 * is derived from the reason: it is true only for Reasons.Ok and false for every other value, such
 * as AlreadyLinked.
 */
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
    public class LinkValidationResult : ValidationResult
    {
        public enum Reasons
        {
            Ok,
            AlreadyLinked,
            DifferentDataType,
            OnlyInAndOutCanBeLinked,
            DifferentDatapointSubtype,
            DataTypeNotSupportedByElement,
            AppliedDataTypeInUntypedChainWillBreakPointsDataTypeRestrictions,
            TypesCannotBeLinkedDirectly,
        }

        private readonly Reasons _reason;
        private readonly string _hint;

        /// <summary>
        /// Hint defaults to null when no extra text is supplied.
        /// </summary>
        public LinkValidationResult(Reasons reason, string hint = null)
            : base(reason == Reasons.Ok )
        {
            _reason = reason;
            _hint = hint;
        }

        public string Hint
        {
            get { return _hint; }
        }

        public Reasons Reason
        {
            get { return _reason; }
        }
    }
}
