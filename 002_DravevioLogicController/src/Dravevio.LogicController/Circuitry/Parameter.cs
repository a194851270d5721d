namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Represent parameter of a function
    /// </summary>
    public class Parameter<T> : IParameter<T>, IParameter
    {
        private T _value;

        /// <summary>
        /// Contructor for the parameter. The passed <paramref name="defaultValue" /> is the default value of this parameter.
        /// </summary>
        /// <param name="defaultValue">Default value of this parameter</param>
        /// <param name="initialValue">Optional initial value.</param>
        public Parameter(T defaultValue, T initialValue = default(T))
        {
            DefaultValue = defaultValue;
            // The initial value falls back to default(T), not to defaultValue, so a parameter
            // built with only a default starts at default(T).
            Value = initialValue;
        }

        /// <summary>
        /// Default value of this parameter
        /// </summary>
        public T DefaultValue { get; private set; }

        #region Implementation of IParameter

        object IParameter.Value
        {
            get { return Value; }
            // The cast throws InvalidCastException when the object is not a T, and
            // NullReferenceException for null when T is a value type.
            set { Value = (T) value; }
        }

        object IParameter.DefaultValue
        {
            get { return DefaultValue; }
        }

        public T Value
        {
            get { return _value; }
            set { _value = value; }
        }
        #endregion
    }
}
