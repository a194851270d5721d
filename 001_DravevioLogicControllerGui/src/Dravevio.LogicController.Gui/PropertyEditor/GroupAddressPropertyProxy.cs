/*
 * Exposes the group addresses of an external element's ComObject to the property grid as read-only
 * string properties. GetProperties returns one descriptor per address, showing the address name as
 * display name and the address as value and description. Each descriptor is edited through
 * TextboxEditor and placed in the group address category. An element without a ComObject, or one
 * with no addresses, yields an empty collection.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Dravevio.LogicController.Gui.PropertyEditor.Attributes;
    using Dravevio.LogicController.Gui.PropertyEditor.Editors;

    using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

    public class GroupAddressPropertyProxy : CustomTypeDescriptor
    {
        private readonly IEnumerable<GroupAddressPropertyDescriptor> _groupAddressPropertyDescriptors;

        public GroupAddressPropertyProxy(IExternalElement externalElement)
        {
            // A null element or ComObject leaves the field null, which GetProperties treats the
            // same as an empty list.
            if (externalElement != null && externalElement.ComObject != null)
            {
                // The Select is deferred, so descriptors are constructed each time the sequence is
                // enumerated, including by the Any check and by ToArray in GetProperties.
                this._groupAddressPropertyDescriptors =
                    externalElement
                        .ComObject
                        .GroupAddresses
                        .Select(address => new GroupAddressPropertyDescriptor(address.Name, address.Address));
            }
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            if (_groupAddressPropertyDescriptors == null)
            {
                return PropertyDescriptorCollection.Empty;
            }

            if (!this._groupAddressPropertyDescriptors.Any())
            {
                return PropertyDescriptorCollection.Empty;
            }

            return new PropertyDescriptorCollection(_groupAddressPropertyDescriptors.OfType<PropertyDescriptor>().ToArray());
        }

        private class GroupAddressPropertyDescriptor : PropertyDescriptor
        {
            private readonly string _address;

            private static int _count;

            /// <summary>
            /// _count is static and is incremented once per construction, after the name is
            /// formatted. The first descriptor ever created is named GroupAddressProperty_0 with
            /// property order 1, and the next GroupAddressProperty_1 with order 2. Names therefore
            /// stay unique across all instances.
            /// </summary>
            public GroupAddressPropertyDescriptor(string name, string address)
                : base(
                string.Format("GroupAddressProperty_{0}", _count++), 
                new Attribute[]
                    {
                        new GroupAddressCategoryAttribute(), 
                        new PropertyOrderAttribute(_count), 
                        new EditorAttribute(typeof(TextboxEditor), typeof(TextboxEditor)),
                        new DisplayNameAttribute(name), 
                        new DescriptionAttribute(address)
                    })
            {
                _address = address;
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return _address;
            }

            public override void ResetValue(object component)
            {
            }

            /// <summary>
            /// SetValue and ResetValue do nothing, so the value always remains the address given at
            /// construction.
            /// </summary>
            public override void SetValue(object component, object value)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            public override Type ComponentType
            {
                get
                {
                    return typeof(GroupAddressPropertyProxy);
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            public override Type PropertyType
            {
                get
                {
                    return typeof(string);
                }
            }
        }
    }
}
