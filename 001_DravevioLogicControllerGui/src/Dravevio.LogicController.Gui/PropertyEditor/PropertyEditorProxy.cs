/*
 * Merges the properties of several objects into the one object the property grid edits. Null
 * objects are dropped at construction; GetProperties then wraps every property of every remaining
 * object in an ObjectPropertyDescriptor that reads, writes and watches that object instead of the
 * proxy. The proxy owns the objects: disposing it disposes each of them that is disposable. A
 * write to a property called Name is checked for uniqueness over the message bus before it reaches
 * its object.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    using Dravevio.LogicController.Extensions;
    using Dravevio.LogicController.Gui.Messaging;
    using Dravevio.LogicController.Gui.Properties;

    /// <summary>
    /// What the property grid shows of a selection: the properties of all its descriptors and proxies as one object.
    /// </summary>
    public class PropertyEditorProxy : CustomTypeDescriptor, IDisposable
    {
        private readonly IMessageBus _messageBus;
        private readonly IList<object> _objects;

        public PropertyEditorProxy(IMessageBus messageBus, params object[] objects)
        {
            _messageBus = messageBus;
            _objects = objects.Where(o => o != null).ToList();
        }

        public IEnumerable<object> Objects
        {
            get { return _objects; }
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            // Properties keep the order of the objects and then of each object's own properties;
            // same-named properties of two objects are not merged, so both appear.
            return new PropertyDescriptorCollection(_objects
                .SelectMany(o => TypeDescriptor.GetProperties(o).Cast<PropertyDescriptor>().Select(property => new ObjectPropertyDescriptor(this, o, property)))
                .ToArray<PropertyDescriptor>());
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored; every property is returned.
            return GetProperties();
        }

        public void Dispose()
        {
            _objects.OfType<IDisposable>().Foreach(o => o.Dispose());
        }

        /// <summary>
        /// A property of one of the objects, read and written on that object.
        /// </summary>
        private class ObjectPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyEditorProxy _proxy;
            private readonly object _owner;
            private readonly PropertyDescriptor _property;

            /// <summary>
            /// base(property) copies the wrapped property's name and attributes, so the grid labels
            /// it as the object itself does.
            /// </summary>
            public ObjectPropertyDescriptor(PropertyEditorProxy proxy, object owner, PropertyDescriptor property)
                : base(property)
            {
                _proxy = proxy;
                _owner = owner;
                _property = property;
            }

            public override Type ComponentType
            {
                get { return typeof(PropertyEditorProxy); }
            }

            public override bool IsReadOnly
            {
                get { return _property.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return _property.PropertyType; }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            /// <summary>
            /// The component the grid passes is the proxy, so it is ignored and the owning object
            /// is read instead.
            /// </summary>
            public override object GetValue(object component)
            {
                return _property.GetValue(_owner);
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                // The check runs only for a property named Name, not on a link descriptor, and
                // only when the value really changes, so re-entering the current name never asks
                // the bus.
                if (Name == "Name" && !(_owner is LinkPropertyDescriptor) && !Equals(GetValue(component), value) && !IsUniqueName((string)value))
                {
                    _proxy._messageBus.Send(new UserFeedbackMessage(ErrorText.NameMustBeUnique, MessageBoxButton.OK, MessageBoxImage.Warning));
                    // The grid is refreshed so it shows the old name again, and the write is
                    // skipped.
                    _proxy._messageBus.Send<RefreshPropertyGridMessage>();
                    return;
                }

                _property.SetValue(_owner, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            public override void AddValueChanged(object component, EventHandler handler)
            {
                // Listeners are attached to the owning object, so the grid hears when that
                // object's value changes.
                _property.AddValueChanged(_owner, handler);
            }

            public override void RemoveValueChanged(object component, EventHandler handler)
            {
                _property.RemoveValueChanged(_owner, handler);
            }

            // element names are unique in the layout
            private bool IsUniqueName(string name)
            {
                // The result is the IsValid the message carries after Send, as set by whatever
                // handles it on the bus.
                var validation = new ValidateElementNameMessage(name);
                _proxy._messageBus.Send(validation);
                return validation.IsValid;
            }
        }
    }
}
