/*
 * Turns a list of points or parameters into fixed grid fields. The constructor builds one
 * ValuePropertyDescriptor per item, holding the value proxy the context's creator made for it,
 * plus its display name, description, category, position and editor. GetProperties always hands
 * out these same fields, and Dispose disposes the proxies they hold. Subclasses use
 * ChangeVisibility to show or hide a point through a command.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Dravevio.LogicController.Extensions;
    using Dravevio.LogicController.Gui.Commands;
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.PropertyEditor.Attributes;

    using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

    /// <summary>
    /// Shows points or parameters of an element in the property grid: one field each, whose value is the <see cref="IValueProxy"/> that edits it.
    /// </summary>
    /// <typeparam name="T">The point or parameter type.</typeparam>
    public abstract class ValueProxyDescriptor<T> : CustomTypeDescriptor, IDisposable
    {
        private readonly PropertyDescriptor[] _properties;

        protected ValueProxyDescriptor(IEnumerable<T> items, IPropertyGridContext context, Func<T, string> name, Func<T, string> description, Type propertyType, Type editorType)
        {
            // A null list gives no fields. Names are the runtime class name plus the index, e.g.
            // ParameterProxy0 and ParameterProxy1, unique within one descriptor;
            // PropertyOrderAttribute(index) keeps the fields in list order.
            _properties = (items ?? Enumerable.Empty<T>())
                .Select((item, index) => new ValuePropertyDescriptor(
                    GetType().Name + index,
                    propertyType,
                    context.ValueProxyCreator.Create(item),
                    new DisplayNameAttribute(name(item)),
                    new DescriptionAttribute(description(item)),
                    new ParametersCategoryAttribute(),
                    new PropertyOrderAttribute(index),
                    new EditorAttribute(editorType, editorType)))
                .ToArray();
        }

        /// <summary>
        /// Shows or hides a point through the undoable visibility command
        /// </summary>
        protected static void ChangeVisibility(IPropertyGridContext context, IVisualConnectionPoint point, bool isVisible)
        {
            var command = context.CommandCreator.CreateWithMessageBus<ChangeVisibilityCommand, IVisualConnectionPoint, bool, Layout, ICommandCreator, IDatatypeQueryProvider>(
                point, isVisible, context.GetLayout(), context.CommandCreator, context.DatatypeQueryProvider);
            // When CanExecute does not succeed, nothing is changed and nothing is reported to the
            // user.
            if (command.CanExecute().Success)
            {
                command.Execute();
            }
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return new PropertyDescriptorCollection(_properties);
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// Stops the value proxies from following their points or parameters.
        /// </summary>
        public void Dispose()
        {
            // GetValue returns the stored proxy whatever component is passed, so each proxy is
            // reached once; proxies that are not disposable are skipped.
            _properties.Select(property => property.GetValue(this)).OfType<IDisposable>().Foreach(proxy => proxy.Dispose());
        }

        private class ValuePropertyDescriptor : PropertyDescriptor
        {
            private readonly Type _propertyType;
            /// <summary>
            /// Made once in the constructor; every read of the field returns this same proxy.
            /// </summary>
            private readonly IValueProxy _value;

            public ValuePropertyDescriptor(string name, Type propertyType, IValueProxy value, params Attribute[] attributes)
                : base(name, attributes)
            {
                _propertyType = propertyType;
                _value = value;
            }

            public override Type ComponentType
            {
                get { return typeof(ValueProxyDescriptor<T>); }
            }

            public override bool IsReadOnly
            {
                // Not read-only, so the grid offers the editor for the field.
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return _propertyType; }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return _value;
            }

            public override void ResetValue(object component)
            {
            }

            // the field edits the value proxy, not the property
            public override void SetValue(object component, object value)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
