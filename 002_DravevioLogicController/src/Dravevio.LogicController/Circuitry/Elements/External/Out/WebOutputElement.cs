/*
 * Defines a circuit output element that publishes its single input to a web com object. It owns
 * one input point of a fixed datatype, index and name parameters, and a link to a com object
 * obtained from the context's web com object manager. Bind stores the context and creates the
 * WebOutputComputer that does the sending and to which every runtime-data member forwards, so it
 * must come before both linking and persistence calls.
 */
using System;

namespace Dravevio.LogicController.Circuitry
{
    public class WebOutputElement : IExternalOutElement, Dravevio.LogicController.RuntimeData.IRuntimeDataProvider, IWebElement
    {
        private IContext _context;
        private IComputable _computer;
        private IComObject _comObject;
        private readonly Datatype _dataType;

        public WebOutputElement(string name = "WebOutput", Id id = null, Datatype dataType = Datatype.OneBit)
        {
            Id = id ?? Id.New();
            Name = name;
            // Same datatype the com object is sized for through BitSize.For; its visibility cannot
            // be edited.
            Ins = new[] { new InPoint(Id, dataType) { CanEditVisibility = false } };
            Outs = new IOutPoint[0];
            _dataType = dataType;
            Index = new Parameter<uint>(0, 0);
            ElementName = new Parameter<string>(string.Empty, name);
        }

        public IParameter<uint> Index { get; set; }

        public Id Id { get; set; }

        public string Name { get; set; }

        public IInPoint[] Ins { get; private set; }
        public IOutPoint[] Outs { get; private set; }

        public void Bind(IContext context)
        {
            _context = context;
            _computer = new WebOutputComputer(this);
        }

        public IInPoint In
        {
            get { return Ins[0]; }
        }

        public IParameter[] Parameters
        {
            get { return new IParameter[] { Index, ElementName }; }
        }

        public IComputable GetComputer()
        {
            return _computer;
        }

        public IContext Context
        {
            get { return _context; }
        }

        public override string ToString()
        {
            return string.Format("WebOutput: {0}", Name);
        }

        public Datatype DataType
        {
            get { return _dataType; }
        }

        /// <summary>
        /// Takes the numbered com object from the manager; a second link attempt throws
        /// NotSupportedException naming the number already held.
        /// </summary>
        public void InitWithComObject(ComObjectInitInfo info)
        {
            if (_comObject != null)
                throw new NotSupportedException(string.Format("already linked to com object with number {0}", _comObject.Number));
            LinkToComObject(_context.WebComObjectManager.Use(info.Number, BitSize.For(_dataType)), info.SubTypeNumber, info.FromLoader);
        }

        /// <summary>
        /// AfterCloneAction runs only after the new com object is linked and initialised.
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
        /// Order matters: the old com object is freed before the field is replaced, then the name
        /// and datapoint type are set on the new one, with the optional subtype number and loader
        /// flag passed through.
        /// </summary>
        private void LinkToComObject(IComObject comObject, uint? subtypeNumber, bool fromLoader)
        {
            UnLinkFromComObject();
            _comObject = comObject;
            _comObject.Name = Name;
            _comObject.InitDatapointType(_context.DatapointTypeManager.GetFor(_dataType), subtypeNumber, fromLoader);
        }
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
        /// Needs a linked com object.
        /// </summary>
        public ComObjectInitInfo GetRestoreInfo()
        {
            return _comObject.GetRestoreInfo();
        }

        public Action AfterCloneAction { get; set; }

        /// <summary>
        /// Casts and forwards to the computer created in Bind; before Bind these members throw.
        /// </summary>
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

        public void SetPersistableValue(string key, object value)
        {
            ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).SetPersistableValue(key, value);
        }

        public object GetPersistableValue(string key)
        {
            return ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).GetPersistableValue(key);
        }

        /// <summary>
        /// Read-only from the web side: reading returns the com object's raw value or null, and
        /// setting always throws.
        /// </summary>
        public object WebValue
        {
            get { return ComObject.Value != null ? ComObject.Value.TheValue : (object)null; }
            set { throw new NotSupportedException("value cannot be set on Web inputs"); }
        }

        public IParameter<string> ElementName { get; set; }
    }
}
