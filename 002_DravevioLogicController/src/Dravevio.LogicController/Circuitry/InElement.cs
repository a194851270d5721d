/*
 * Ties a com object to a logic element with one one-bit in and two outs: the value in the
 * element's datatype and a one-bit out. Bind stores the context and creates the InElementComputer,
 * and the persistence members only pass their calls on to that computer. The linking methods draw
 * com objects from the context's ComObjectManager and free them again, so Bind must run before any
 * linking or persistence call.
 */
using System;
using System.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Brings the value of a KNX com object into the logic
    /// </summary>
    public class InElement : IExternalInElement, Dravevio.LogicController.RuntimeData.IRuntimeDataProvider
    {
        private IContext _context;
        private InElementComputer _computer;
        private IComObject _comObject;
        private readonly Datatype _dataType;
        private string _name;

        public InElement(string name = "in", Id id = null, Datatype dataType = Datatype.OneBit)
        {
            Id = id ?? Id.New();
            _dataType = dataType;
            Name = name;
            // The visibility of this in and of the value out cannot be edited.
            Ins = new IInPoint[] { new InPoint(Id, Datatype.OneBit) { CanEditVisibility = false } };
            Outs = new IOutPoint[] { new OutPoint(Id, dataType) { CanEditVisibility = false }, new OutPoint(Id, Datatype.OneBit) };

            var defaultValue = Value.CreateDefault(dataType);
            // Creates the initial value parameter for the datatype by reflection, calling the
            // first constructor found with the datatype's default value as both arguments.
            InitialValue = (IParameter)typeof(Parameter<>).MakeType(dataType).GetConstructors().First().Invoke(new[] { defaultValue, defaultValue });
            SetInitialValue = new Parameter<bool>(false);
        }

        public Id Id { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                // The name is also written to a linked com object, so both names stay the same
                // after a rename.
                _name = value;
                if (_comObject != null)
                    _comObject.Name = value;
            }
        }

        public Datatype DataType
        {
            get { return _dataType; }
        }

        public IInPoint[] Ins { get; private set; }

        public IOutPoint[] Outs { get; private set; }

        public IOutPoint Out
        {
            get { return Outs[0]; }
        }

        public IOutPoint TelegramReceived
        {
            get { return Outs[1]; }
        }

        public IParameter InitialValue { get; private set; }

        public IParameter<bool> SetInitialValue { get; private set; }

        public IParameter[] Parameters
        {
            // A new array is built on each read.
            get { return new IParameter[] { InitialValue, SetInitialValue }; }
        }

        /// <summary>
        /// When the com object's value was taken over the last time
        /// </summary>
        public DateTime LastModified { get; set; }

        public IContext Context
        {
            get { return _context; }
        }

        public void Bind(IContext context)
        {
            _context = context;
            _computer = new InElementComputer(this);
        }

        public IComputable GetComputer()
        {
            return _computer;
        }

        public void Reset()
        {
            // Marks the com object's value as never taken over.
            LastModified = DateTime.MinValue;
        }

        public void InitWithComObject(ComObjectInitInfo info)
        {
            // Only one com object may be linked; a second link needs UnLinkFromComObject first.
            if (_comObject != null)
                throw new NotSupportedException(string.Format("already linked to com object with number {0}", _comObject.Number));
            // The com object with the given number is taken in the bit size of the datatype, and
            // the flags from the info are passed on.
            LinkToComObject(_context.ComObjectManager.Use(info.Number, BitSize.For(_dataType)), info.SubTypeNumber, info.FromLoader, info.ReadOnInitFlag, info.UpdateFlag, info.FromRestoreInfo);
        }

        public void LinkToNewComObject()
        {
            LinkToComObject(_context.ComObjectManager.Next(BitSize.For(_dataType)), null, false);
            // AfterCloneAction runs only for a new com object, not when linking from init info.
            if (AfterCloneAction != null)
                AfterCloneAction();
        }

        private void LinkToComObject(IComObject comObject, uint? subtypeNumber, bool fromLoader, bool readOnInitFlag = false, bool updateFlag = false, bool fromRestoreInfo = false)
        {
            // Frees any com object linked before, so the manager gets it back before the new one
            // is taken.
            UnLinkFromComObject();
            _comObject = comObject;
            _comObject.Name = Name;
            // Flags are set for new links and for restores, but not for a plain load.
            if (!fromLoader || fromRestoreInfo)
                _comObject.SetFlags(true, false, true, false, readOnInitFlag, updateFlag);
            _comObject.InitDatapointType(_context.DatapointTypeManager.GetFor(_dataType), subtypeNumber, fromLoader);
        }

        public void UnLinkFromComObject()
        {
            if (_comObject != null)
            {
                // The name is cleared before the com object goes back to the manager.
                _comObject.Name = null;
                _context.ComObjectManager.Free(_comObject);
            }
            _comObject = null;
        }

        public IComObject ComObject
        {
            get { return _comObject; }
        }

        public ComObjectInitInfo GetRestoreInfo()
        {
            // Needs a linked com object; it reads _comObject without a null check.
            return _comObject.GetRestoreInfo();
        }

        public Action AfterCloneAction { get; set; }

        public bool IsBlockedUntilExternalTriggerReceived { get { return false; } }

        public bool NewValueReceived
        {
            // False while no com object is linked.
            get { return _comObject != null && _comObject.NewValuePopulated; }
        }

        public override string ToString()
        {
            return string.Format("In: {0} (CO {1})", Name, _comObject != null ? _comObject.Number.ToString() : "-");
        }

        /// <summary>
        /// These members call the computer, which exists only after Bind.
        /// </summary>
        public bool HasChanged { get { return _computer.HasChanged; } }

        public byte[] Persist()
        {
            return _computer.Persist();
        }

        public void Restore(byte[] data)
        {
            _computer.Restore(data);
        }

        public System.Collections.Generic.IEnumerable<Dravevio.LogicController.RuntimeData.PersistableData> Persistables
        {
            get { return _computer.Persistables; }
        }

        public void SetPersistableValue(string key, object value)
        {
            _computer.SetPersistableValue(key, value);
        }

        public object GetPersistableValue(string key)
        {
            return _computer.GetPersistableValue(key);
        }
    }
}
