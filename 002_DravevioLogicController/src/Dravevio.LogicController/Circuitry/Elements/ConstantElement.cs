/*
 * Emits a user-set value of a fixed datatype. The constructor builds one out point and a parameter
 * seeded with the datatype's default value. On each compute, the nested computer turns the
 * parameter's current value into a Value and sets it on the out, flagging it new only when it
 * differs from what the out already holds.
 */
namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Sends its constant value on its out
    /// </summary>
    public class ConstantElement<T> : ElementBase, IWithDatatype
    {
        public ConstantElement(string name, Id id, Datatype dataType)
            : base(name, id)
        {
            DataType = dataType;
            Outs = new IOutPoint[] { new OutPoint(Id, dataType) };
            // T must be the type that Value.CreateDefault yields for dataType, or this cast fails
            // when the element is constructed.
            var defaultValue = (T)Value.CreateDefault(dataType);
            ConstantValue = new Parameter<T>(defaultValue, defaultValue);
            Parameters = new IParameter[] { ConstantValue };
        }

        public Datatype DataType { get; private set; }

        public IParameter<T> ConstantValue { get; private set; }

        public IOutPoint Out
        {
            get { return Outs[0]; }
        }

        protected override IComputable CreateComputer()
        {
            return new ConstantComputer(this);
        }

        private class ConstantComputer : ElementComputer
        {
            private readonly ConstantElement<T> _element;

            public ConstantComputer(ConstantElement<T> element)
                : base(element)
            {
                _element = element;
            }

            /// <summary>
            /// The value is new the first time and when it was changed
            /// </summary>
            public override void Compute()
            {
                var value = Value.Create(_element.ConstantValue.Value, _element.DataType);
                Set(_element.Out, value, value != _element.Out.InternalGetValue);
            }
        }
    }
}
