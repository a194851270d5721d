/*
 * Sends the value arriving on its single input to a bus com object, with parameters deciding when
 * a value is worth sending and whether it is repeated cyclically. Bind must run first: it stores
 * the context, which the linking methods use for the ComObjectManager and DatapointTypeManager,
 * and creates the OutElementComputer that does the sending. A com object is attached either by
 * number through InitWithComObject or as the manager's next free one through LinkToNewComObject,
 * and UnLinkFromComObject returns it to the manager. The element's name is mirrored onto the
 * linked com object.
 */
using System;
using System.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Circuitry
{
    public class OutElement : IExternalOutElement, ICyclicSendingElement
    {
        private IContext _context;
        private IComObject _comObject;
        private OutElementComputer _computer;
        private readonly Datatype _dataType;
        private string _name;

        public Datatype DataType
        {
            get { return _dataType; }
        }

        public OutElement(string name = "out", Id id = null, Datatype dataType = Datatype.OneBit)
        {
            Id = id ?? Id.New();
            Ins = new[] { new InPoint(Id, dataType) {CanEditVisibility = false}};
            Outs = new IOutPoint[0];
            Name = name;
            _dataType = dataType;
            // Defaults to sending only on change.
            WriteBehavior = new Parameter<OutputWriteBehavior>(OutputWriteBehavior.WriteOnChange, OutputWriteBehavior.WriteOnChange);
            ChangeDefinedIn = new Parameter<ChangeDefined>(ChangeDefined.Absolute);
            Value defaultValue;
            // The absolute threshold defaults to 1 in the element's data type; if "1" cannot be
            // parsed for that type, the type's default value is used instead.
            Value.TryParse("1", dataType, out defaultValue);
            var defValue = defaultValue != null ? defaultValue.TheValue : Value.CreateDefault(dataType);
            // Builds a parameter of the data type's own value type through reflection, invoking
            // the first constructor found with the default as both arguments, as the other
            // parameters do.
            ChangeValueAbsolute = (IParameter)typeof (Parameter<>).MakeType(dataType).GetConstructors().First().Invoke(new[] { defValue, defValue });
            ChangeValueRelative = new Parameter<ChangeValueRelative>(Circuitry.ChangeValueRelative.Relative_1, Circuitry.ChangeValueRelative.Relative_1);
            CyclicSending = new Parameter<bool>(false);
            // Cyclic repetition is off by default, with a nine-second interval.
            CyclicTime = new Parameter<TimeSpan>(new TimeSpan(0, 0, 0, 9), new TimeSpan(0, 0, 0, 9));
        }

        public IParameter<OutputWriteBehavior> WriteBehavior { get; private set; }

        public IParameter<ChangeDefined> ChangeDefinedIn { get; private set; }

        public IParameter ChangeValueAbsolute { get; private set; }

        public IParameter<ChangeValueRelative> ChangeValueRelative { get; private set; }

        public IParameter<bool> CyclicSending { get; private set; }
        
        public IParameter<TimeSpan> CyclicTime { get; private set; }
        
        public Id Id { get; set; }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Keeps the com object's name in step with the element while one is linked.
                if (_comObject != null)
                    _comObject.Name = value;
            }
        }

        public IContext Context
        {
            get { return _context; }
        }

        public IComputable GetComputer()
        {
            return _computer;
        }

        public IInPoint[] Ins { get; private set; }

        public IOutPoint[] Outs { get; private set; }

        public void Bind(IContext context)
        {
            _context = context;
            _computer = new OutElementComputer(this);
        }

        public IInPoint In
        {
            get { return Ins[0]; }
        }

        public bool IsNumericOutElement
        {
            get
            {
                // Only these eight numeric types get the absolute or relative change thresholds;
                // every other type is sent on each new value.
                var datatypes = new[]
                {
                    Datatype.OneByteUnsigned,
                    Datatype.OneByteSigned,
                    Datatype.TwoByteSigned,
                    Datatype.TwoByteUnsigned,
                    Datatype.FourByteFloat,
                    Datatype.TwoByteFloat,
                    Datatype.FourByteSigned,
                    Datatype.FourByteUnsigned
                };
                return datatypes.Contains(DataType);
            }
        }

        public void InitWithComObject(ComObjectInitInfo info)
        {
            // Linking twice is rejected here; the com object must be unlinked first.
            if (_comObject != null)
            {
                throw new NotSupportedException(string.Format("already linked to com object with number {0}", _comObject.Number));
            }
            // Reserves the com object by number with the bit size of the element's data type.
            LinkToComObject(_context.ComObjectManager.Use(info.Number, BitSize.For(_dataType)),
                info.SubTypeNumber, 
                info.FromLoader, 
                info.CommunicationFlag, 
                info.ReadFlag, 
                info.WriteFlag, 
                info.TransmitFlag, 
                info.ReadOnInitFlag, 
                info.UpdateFlag, 
                info.FromRestoreInfo);
        }

        public void LinkToNewComObject()
        {
            // Takes the next free com object with no subtype, as if not loaded, so default flags
            // are applied, then runs AfterCloneAction if one is set.
            LinkToComObject(_context.ComObjectManager.Next(BitSize.For(DataType)), null, false);
            if (AfterCloneAction != null)
                AfterCloneAction();
        }

        private void LinkToComObject(IComObject comObject, uint? subtypeNumber, bool fromLoader, bool? communicationFlag = null, bool? readFlag = null, bool? writeFlag = null, bool? transmitFlag = null, bool readOnInitFlag = false, bool updateFlag = false, bool fromRestoreInfo = false)
        {
            // Any previous com object is released before the new one is stored, so the element
            // never holds two.
            UnLinkFromComObject();
            _comObject = comObject;
            _comObject.Name = Name;
            // Loaded com objects keep their flags unless restore info is being applied; otherwise
            // unset flags default to communication and transmit on, read and write off.
            if (!fromLoader || fromRestoreInfo)
            {
                _comObject.SetFlags(communicationFlag ?? true, 
                    readFlag ?? false, 
                    writeFlag ?? false, 
                    transmitFlag ?? true, 
                    readOnInitFlag, 
                    updateFlag);
            }
            _comObject.InitDatapointType(_context.DatapointTypeManager.GetFor(DataType), subtypeNumber, fromLoader);
        }

        public void UnLinkFromComObject()
        {
            // Clears the name before returning the com object to the manager; calling this with
            // nothing linked just leaves the field null.
            if (_comObject != null)
            {
                _comObject.Name = null;
                _context.ComObjectManager.Free(_comObject);
            }
            _comObject = null;
        }

        public override string ToString()
        {
            // Expects a linked com object, since it reads ComObject.Number.
            return string.Format("Out: {0} (CO {1})", Name, ComObject.Number);
        }

        public void Init(ICyclicSendingHandler handler)
        {
            // The handler reaches the computer only when cyclic sending is enabled.
            if(CyclicSending.Value)
                _computer.Init(handler);
            
        }

        public IComObject ComObject
        {
            get { return _comObject; }
        }

        public ComObjectInitInfo GetRestoreInfo()
        {
            // Expects a linked com object.
            return _comObject.GetRestoreInfo();
        }

        public Action AfterCloneAction { get; set; }

        public IParameter[] Parameters
        {
            get
            {
                // Returned in a fixed order: write behavior, change mode, absolute and relative
                // thresholds, cyclic flag, cyclic interval.
                return new IParameter[]
                {
                    WriteBehavior,
                    ChangeDefinedIn,
                    ChangeValueAbsolute,
                    ChangeValueRelative,
                    CyclicSending,
                    CyclicTime
                };
            }
        }
    }
}
