/*
 * Marks a property with the type of an ISetParameter operation. The constructor throws
 * ArgumentException for any type not assignable to ISetParameter, including null, and
 * SetterOperation returns the type it accepted.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor.Attributes
{
    using System;

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ParameterSetterAttribute : Attribute
    {
        private readonly Type _setterOperation;

        public ParameterSetterAttribute(Type setterOperation)
        {
            if (!typeof(ISetParameter).IsAssignableFrom(setterOperation))
            {
                throw new ArgumentException("type must implement ISetParameter");
            }

            _setterOperation = setterOperation;
        }

        public Type SetterOperation
        {
            get
            {
                return _setterOperation;
            }
        }
    }
}
