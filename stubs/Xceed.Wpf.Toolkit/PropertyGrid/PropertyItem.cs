// Stands in for the Extended WPF Toolkit's property item: one property of the grid's selected object, shown by its editor.
namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
    using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

    public class PropertyItem : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(PropertyItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private readonly PropertyDescriptor _descriptor;

        private bool _readingValue;

        public PropertyItem(object instance, PropertyDescriptor descriptor)
        {
            _descriptor = descriptor;
            Instance = instance;
            ReadValue(this, EventArgs.Empty);
            descriptor.AddValueChanged(instance, ReadValue);
            Unloaded += (sender, args) => descriptor.RemoveValueChanged(instance, ReadValue);

            // the editor sees the item as its data context
            DataContext = this;
            Content = ResolveEditor();
        }

        public object Instance { get; private set; }

        public Type PropertyType
        {
            get { return _descriptor.PropertyType; }
        }

        public bool IsReadOnly
        {
            get { return _descriptor.IsReadOnly; }
        }

        public string DisplayName
        {
            get { return _descriptor.DisplayName; }
        }

        public string Category
        {
            get { return _descriptor.Category; }
        }

        public int PropertyOrder
        {
            get
            {
                var order = _descriptor.Attributes.OfType<PropertyOrderAttribute>().FirstOrDefault();
                return order != null ? order.Order : int.MaxValue;
            }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (PropertyItem)d;
            if (!item._readingValue && !item.IsReadOnly)
            {
                item._descriptor.SetValue(item.Instance, e.NewValue);
            }
        }

        private void ReadValue(object sender, EventArgs args)
        {
            _readingValue = true;
            Value = _descriptor.GetValue(Instance);
            _readingValue = false;
        }

        private FrameworkElement ResolveEditor()
        {
            var editorType = _descriptor.Attributes.OfType<EditorAttribute>().Select(EditorType).FirstOrDefault(type => typeof(ITypeEditor).IsAssignableFrom(type));
            if (editorType != null)
            {
                return ((ITypeEditor)Activator.CreateInstance(editorType)).ResolveEditor(this);
            }

            // a property without an editor of its own gets the default editor of its type, which hands it typed values
            return PropertyGridUtilities.CreateDefaultEditor(PropertyType, _descriptor.Converter).ResolveEditor(this);
        }

        private static Type EditorType(EditorAttribute editor)
        {
            // the editor's assembly may have been loaded from bytes (the plug-in starter does so): look among the loaded ones
            return Type.GetType(editor.EditorTypeName, name => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name), null, false);
        }
    }
}
