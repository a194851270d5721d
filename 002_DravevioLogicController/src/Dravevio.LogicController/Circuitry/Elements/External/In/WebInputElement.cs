/*
 * Defines a circuit input element whose value arrives through a web com object. It owns one output
 * point of a fixed datatype, parameters for the allowed minimum, maximum, name and index, and a
 * link to a com object taken from the context's web com object manager. Bind must run first, since
 * it stores the context used for linking and creates the WebInputComputer that all runtime-data
 * members forward to. WebValue validates values and pushes them into the linked com object.
 */
using System;
using System.Linq;
using System.Reflection;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Circuitry
{
    public class WebInputElement : IExternalInElement, Dravevio.LogicController.RuntimeData.IRuntimeDataProvider, IWebElement
    {
        private IContext _context;
        private IComputable _computer;
        private IComObject _comObject;
        private readonly Datatype _dataType;

        public WebInputElement(string name = "WebInput", Id id = null, Datatype dataType = Datatype.OneBit)
        {
            Id = id ?? Id.New();
            Name = name;
            Ins = new IInPoint[] { };
            Outs = new[] { new OutPoint(Id, dataType) { CanEditVisibility = false } };
            _dataType = dataType;

            // Parameter<T> is closed over the datatype at runtime by reflection, and its first
            // constructor is called with the type's minimum as both arguments; MaxValue does the
            // same with the maximum.
            var minValueConstructor = typeof(Parameter<>).MakeType(dataType).GetConstructors().First();
            MinValue = (IParameter)minValueConstructor.Invoke(new object[] { Value.Min(dataType), Value.Min(dataType) });
            var maxValueConstructor = typeof(Parameter<>).MakeType(dataType).GetConstructors().First();
            MaxValue = (IParameter)maxValueConstructor.Invoke(new object[] { Value.Max(dataType), Value.Max(dataType) });
            ElementName = new Parameter<string>(string.Empty, name);
            Index = new Parameter<uint>(0, 0);
        }

        public Id Id { get; set; }

        public string Name { get; set; }

        public IInPoint[] Ins { get; private set; }
        public IOutPoint[] Outs { get; private set; }

        public IOutPoint Out
        {
            get { return Outs[0]; }
        }

        /// <summary>
        /// The linking methods read _context, and the runtime-data members cast _computer, so both
        /// need this call first.
        /// </summary>
        public void Bind(IContext context)
        {
            _context = context;
            _computer = new WebInputComputer(this);
        }

        public IParameter[] Parameters
        {
            get { return new IParameter[] { MinValue, MaxValue, ElementName, Index }; }
        }

        public IComputable GetComputer()
        {
            return _computer;
        }

        public IContext Context
        {
            get { return _context; }
        }

        /// <summary>
        /// Takes the com object with the given number from the manager, sized for the datatype;
        /// linking a second time is refused with NotSupportedException.
        /// </summary>
        public void InitWithComObject(ComObjectInitInfo info)
        {
            if (_comObject != null)
                throw new NotSupportedException(string.Format("already linked to com object with number {0}", _comObject.Number));
            LinkToComObject(_context.WebComObjectManager.Use(info.Number, BitSize.For(_dataType)), info.SubTypeNumber, info.FromLoader);
        }

        /// <summary>
        /// Takes the com object the manager returns from Next for this bit size, then runs
        /// AfterCloneAction if one is set.
        /// </summary>
        public void LinkToNewComObject()
        {
            LinkToComObject(_context.WebComObjectManager.Next(BitSize.For(DataType)), null, false);
            if (AfterCloneAction != null)
            {
                AfterCloneAction();
            }
        }

        /// <summary>
        /// Any previously linked com object is freed first; the new one is then named after the
        /// element and given the datapoint type for the datatype.
        /// </summary>
        private void LinkToComObject(IComObject comObject, uint? subtypeNumber, bool fromLoader)
        {
            UnLinkFromComObject();
            _comObject = comObject;
            _comObject.Name = Name;
            _comObject.InitDatapointType(_context.DatapointTypeManager.GetFor(_dataType), subtypeNumber, fromLoader);
        }
        /// <summary>
        /// Clears the name before handing the com object back through Free; with nothing linked it
        /// only leaves the field null.
        /// </summary>
        public void UnLinkFromComObject()
        {
            if (_comObject != null)
            {
                _comObject.Name = null;
                _context.WebComObjectManager.Free(_comObject);
            }
            _comObject = null;
        }
        public IComObject ComObject
        {
            get { return _comObject; }
        }

        /// <summary>
        /// Needs a linked com object; with none it throws a NullReferenceException.
        /// </summary>
        public ComObjectInitInfo GetRestoreInfo()
        {
            return _comObject.GetRestoreInfo();
        }

        public Action AfterCloneAction { get; set; }

        public override string ToString()
        {
            return string.Format("WebInput: {0}", Name);
        }

        public Datatype DataType { get { return _dataType; } }

        public bool HasChanged { get { return ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).HasChanged; } }

        public byte[] Persist()
        {
            return ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).Persist();
        }

        public void Restore(byte[] data)
        {
            ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).Restore(data);
        }

        public System.Collections.Generic.IEnumerable<Dravevio.LogicController.RuntimeData.PersistableData> Persistables
        {
            get { return ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).Persistables; }
        }

        public IParameter MinValue { get; set; }

        public IParameter MaxValue { get; set; }

        public IParameter<uint> Index { get; set; }

        public IParameter<string> ElementName { get; set; }

        public void SetPersistableValue(string key, object value)
        {
            ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).SetPersistableValue(key, value);
        }

        public object GetPersistableValue(string key)
        {
            return ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).GetPersistableValue(key);
        }

        /// <summary>
        /// Reading needs a linked com object and returns its raw value or null. Setting requires
        /// the value's runtime type to equal exactly that of the datatype's default, so no numeric
        /// conversion is made. A value outside MinValue to MaxValue, e.g. 150 with limits 0 and
        /// 100, throws. Accepted values are populated as new.
        /// </summary>
        public object WebValue
        {
            get { return ComObject.Value != null ? ComObject.Value.TheValue : (object)null; }
            set
            {
                if (value.GetType() != Value.GetDefault(DataType).TheValue.GetType())
                    throw new InvalidOperationException("Value has wrong type");
                var comp = (IComparable)value;
                if (comp.CompareTo(MinValue.Value) < 0 || comp.CompareTo(MaxValue.Value) > 0)
                    throw new InvalidOperationException(string.Format("Value must be between minimum and maximum value ({0})", value));
                ComObject.PopulateNewValue(Value.Create(value, DataType));
            }
        }

        public bool IsBlockedUntilExternalTriggerReceived { get { return false; } }

        /// <summary>
        /// True while the linked com object's new-value flag is set; WebInputComputer.Compute
        /// clears that flag.
        /// </summary>
        public bool NewValueReceived
        {
            get { return _comObject != null && _comObject.NewValuePopulated; }
        }
    }
}
