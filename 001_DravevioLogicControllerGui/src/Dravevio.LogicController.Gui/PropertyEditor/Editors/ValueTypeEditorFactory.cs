/*
 * Chooses and builds the WPF editor shown for a parameter in the Xceed property grid. Lookup first
 * tries an exact match of the item's property type in s_mapping. Otherwise it treats the item's
 * value as an IValueProxy and routes IVisualParameter items to GetControlForParameter and all
 * others to GetControlForProxy. Both paths give enums a combobox; the parameter path also has
 * dedicated controls for its time proxy, TimeSpan and Date. Remaining types fall back to the
 * toolkit's default editor, whose Value bindings BindToProxyValue redirects and which is tuned by
 * reflection. A null result means no editor was found.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;

    using Dravevio.LogicController.Gui.Controls;
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.Extensions;
    using Dravevio.LogicController.ValueConverter;

    using Xceed.Wpf.Toolkit;
    using Xceed.Wpf.Toolkit.PropertyGrid;

    using Behaviors = Dravevio.LogicController.Gui.Behaviors;
    using Converter = Dravevio.LogicController.Gui.Converter;
    using Properties = Dravevio.LogicController.Gui.Properties;

    /// <summary>
    /// This type is responsible for resolving the correct editor for parameters.
    /// </summary>
    public static class ValueTypeEditorFactory
    {
        /// <summary>
        /// Maps from the property type of a parameter to a factory service that creates a matching editor.
        /// </summary>
        private static readonly IDictionary<Type, Func<PropertyItem, FrameworkElement>> s_mapping = new Dictionary
                                                                                                        <Type, Func<PropertyItem, FrameworkElement>>
                                                                                                        {
                                                                                                            {
                                                                                                                typeof(string), 
                                                                                                                CreateTextbox
                                                                                                            }, 
                                                                                                            {
                                                                                                                typeof(int), 
                                                                                                                CreateIntegerUpDown
                                                                                                            }, 
                                                                                                            {
                                                                                                                typeof(bool), 
                                                                                                                CreateCheckBox
                                                                                                            }, 
                                                                                                            {
                                                                                                                typeof(System.Windows.Media.Color), 
                                                                                                                CreateColorEditor
                                                                                                            }, 
                                                                                                            {
                                                                                                                typeof(Time), 
                                                                                                                CreateTimeEditor
                                                                                                            }
                                                                                                        };

        /// <summary>
        /// Creates a new editor for a parameter of type <see cref="Time"/>.
        /// </summary>
        /// <param name="item">Information about the parameter to create an editor for.</param>
        /// <returns>An editor for the given parameter.</returns>
        private static FrameworkElement CreateTimeEditor(PropertyItem item)
        {
            // The editor is returned as constructed; item is not read in this method.
            return new TimePropertyGridEditor();
        }

        /// <summary>
        /// Creates a new editor for a parameter of type <see cref="Color"/>.
        /// </summary>
        /// <param name="item">Information about the parameter to create an editor for.</param>
        /// <returns>An editor for the given parameter.</returns>
        private static FrameworkElement CreateColorEditor(PropertyItem item)
        {
            // Asks the toolkit for its stock Color editor and lets it build the control for item,
            // so colors use the toolkit's own editor and bindings.
            var editor = PropertyGridUtilities.CreateDefaultEditor(typeof(System.Windows.Media.Color), null);
            return editor.ResolveEditor(item);
        }

        /// <summary>
        /// Creates a new <see cref="CheckBox"/> bound to the given <paramref name="propertyItem"/>.
        /// </summary>
        /// <param name="propertyItem">Information about the parameter to create an editor for.</param>
        /// <returns><see cref="CheckBox"/> bound to <paramref name="propertyItem"/>.</returns>
        private static FrameworkElement CreateCheckBox(PropertyItem propertyItem)
        {
            var editor = new CheckBox
                             {
                                 VerticalAlignment = VerticalAlignment.Center
                             };

            // Value and visibility both come from PropertyItemBinding, the same pair of bindings
            // the integer and text editors below use.
            BindingOperations.SetBinding(editor, ToggleButton.IsCheckedProperty, PropertyItemBinding.GetValueBinding(propertyItem));
            BindingOperations.SetBinding(editor, UIElement.VisibilityProperty, PropertyItemBinding.GetVisibilityBinding(propertyItem, false));

            return editor;
        }

        /// <summary>
        /// Creates a new <see cref="IntegerUpDown"/> bound to the given <paramref name="propertyItem"/>.
        /// </summary>
        /// <param name="propertyItem">Information about the parameter to create an editor for.</param>
        /// <returns><see cref="IntegerUpDown"/> bound to <paramref name="propertyItem"/>.</returns>
        private static IntegerUpDown CreateIntegerUpDown(PropertyItem propertyItem)
        {
            var editor = new IntegerUpDown();

            BindingOperations.SetBinding(
                editor, 
                IntegerUpDown.ValueProperty, 
                PropertyItemBinding.GetValueBinding(propertyItem));
            BindingOperations.SetBinding(editor, UIElement.VisibilityProperty, PropertyItemBinding.GetVisibilityBinding(propertyItem, false));

            return editor;
        }

        /// <summary>
        /// Creates a new <see cref="TextBox"/> bound to the given <paramref name="propertyItem"/>.
        /// </summary>
        /// <param name="propertyItem">Information about the parameter to create an editor for.</param>
        /// <returns><see cref="TextBox"/> bound to <paramref name="propertyItem"/>.</returns>
        private static FrameworkElement CreateTextbox(PropertyItem propertyItem)
        {
            var editor = new TextBox();

            // Attaches the same TextboxValidationBehavior that TextboxEditor uses, through the
            // Interactivity behaviors collection, before Text is bound to the item's value.
            var textboxValidationBehavior = new Behaviors.TextboxValidationBehavior();
            System.Windows.Interactivity.Interaction.GetBehaviors(editor).Add(textboxValidationBehavior);

            BindingOperations.SetBinding(editor, TextBox.TextProperty, 
                PropertyItemBinding.GetValueBinding(propertyItem));
            BindingOperations.SetBinding(editor, UIElement.VisibilityProperty, PropertyItemBinding.GetVisibilityBinding(propertyItem, false));

            return editor;
        }

        public static FrameworkElement Lookup(PropertyItem forThisValue)
        {
            // first lookup using the type of the property
            if (forThisValue.PropertyType != null)
            {
                Func<PropertyItem, FrameworkElement> valueFactory;
                // The dictionary matches types exactly: string, int, bool, Color and Time hit,
                // while a nullable int or a subclass of a mapped type falls through to the proxy
                // paths below.
                if (s_mapping.TryGetValue(forThisValue.PropertyType, out valueFactory))
                {
                    return valueFactory(forThisValue);
                }
            }

            // From here on the item's Value must be an IValueProxy, or this cast throws
            // InvalidCastException.
            var value = (IValueProxy)forThisValue.Value;
            // IVisualParameter items go to the parameter path, which decides by the declared type
            // of the proxy's Value property. Every other item goes to GetControlForProxy, which
            // decides by CurrentDataType and the stored value.
            if (forThisValue.PropertyType == typeof(IVisualParameter))
            {
                return GetControlForParameter(value, forThisValue);
            }

            // second use the proxy
            return GetControlForProxy(value, forThisValue);
        }

        private static FrameworkElement GetControlForProxy(IValueProxy proxy, PropertyItem propertyItem)
        {
            // Datatype.Any gives no concrete type to edit. A disabled, read-only, borderless
            // TextBox showing the UnknownType resource text is returned instead of an editor.
            if (proxy.CurrentDataType == Datatype.Any)
            {
                // don't create any other controls
                var textBox = new TextBox();
                textBox.Text = Properties.Resources.UnknownType;
                textBox.IsReadOnly = true;
                textBox.IsEnabled = false;
                textBox.BorderBrush = null;
                return textBox;
            }

            // When the proxy holds no value yet, a default for CurrentDataType stands in, only to
            // pick the editor type and to seed the empty-text display; the proxy itself is not
            // assigned here.
            var defaultValue = proxy.Value ?? Value.CreateDefault(proxy.CurrentDataType);

            if (defaultValue.GetType().IsEnum)
            {
                // use the enum type itself as it is a CLR type and not something we created
                return CreateEnumComboBox(propertyItem, defaultValue.GetType());
            }

            // The runtime type of the stored or default value selects the toolkit's editor. For
            // example, a stored int selects the toolkit's default int editor, whose Value binding
            // is then redirected and whose empty text then shows defaultValue.
            var editor = PropertyGridUtilities.CreateDefaultEditor(defaultValue.GetType(), null);
            if (editor != null)
            {
                // generate general property rendering using the default editor
                var control = editor.ResolveEditor(propertyItem);
                BindToProxyValue(control, propertyItem);

                SetDefaultValueOnNumericUpdownControls(control, () => defaultValue);

                return control;
            }

            // Returned when the toolkit has no default editor for the type; Lookup passes this
            // null on to its caller.
            return null;
        }

        /// <summary>
        /// If the given <paramref name="control"/> has <see cref="IntegerUpDown.DisplayDefaultValueOnEmptyText"/>, a default value and a watermark, it will set the value given by <paramref name="getValueIfNeeded"/>.
        /// </summary>
        /// <param name="control">Control to setup.</param>
        /// <param name="getValueIfNeeded">Function that is only called if the given control has these properties.</param>
        private static void SetDefaultValueOnNumericUpdownControls(FrameworkElement control, Func<object> getValueIfNeeded)
        {
            // The three properties are looked up by name on the control's runtime type, so any
            // control exposing all three qualifies. If any one is missing, nothing is set and
            // getValueIfNeeded is never called.
            var displayDefaultValueOnEmptyTextProperty = control.GetType().GetProperty("DisplayDefaultValueOnEmptyText");

            var defaultValueProperty = control.GetType().GetProperty("DefaultValue");
            var watermarkProperty = control.GetType().GetProperty("Watermark");

            if (displayDefaultValueOnEmptyTextProperty != null && watermarkProperty != null && defaultValueProperty != null)
            {
                var integerValue = getValueIfNeeded();

                // DefaultValue and Watermark receive the same value. For example, from
                // GetControlForParameter with dataType int, Activator.CreateInstance gives 0, and
                // 0 is displayed when the text is empty.
                displayDefaultValueOnEmptyTextProperty.SetValue(control, true, new object[] { });
                defaultValueProperty.SetValue(control, integerValue, new object[] { });
                watermarkProperty.SetValue(control, integerValue, new object[] { });
            }
        }

        private static FrameworkElement GetControlForParameter(IValueProxy parameterProxy, PropertyItem propertyItem)
        {
            FrameworkElement control;
            // The Value property is looked up on the proxy's runtime type. Its declared type, not
            // the current value, therefore decides the editor unless that type is object.
            var valueProperty = parameterProxy.GetType().GetProperty("Value");
            
            var dataType = valueProperty.PropertyType;
            
            if (dataType == typeof(object))
            {
                // dynamic instance, unwrap the value and use the value for the creation of the control

                var value = parameterProxy.Value;

                if (parameterProxy is MultiSelectionParameterValueProxy)
                {
                    // select the type based on the ValueType property
                    dataType = ((MultiSelectionParameterValueProxy)parameterProxy).ValueType;
                }
                else
                {
                    // For other dynamic proxies, a null value leaves dataType as object. None of
                    // the special branches below match object, so it reaches the default-editor
                    // fallback.
                    dataType = value != null ? value.GetType() : dataType;
                }
            }

            // Day of week and time of day are bound separately, to the editor's DayOfWeek selector
            // and its Time up-down, each through its own PropertyItemBinding helper.
            if (dataType == typeof(ParameterProxy.VisualCircuitryTimeParameterProxy.ValueProxy))
            {
                var timeEditor = new TimePropertyGridEditor();
                BindingOperations.SetBinding(timeEditor.DayOfWeek, Selector.SelectedItemProperty, PropertyItemBinding.GetDayOfWeekValueBinding(propertyItem));
                BindingOperations.SetBinding(timeEditor.Time, TimeSpanUpDown.ValueProperty, PropertyItemBinding.GetTimeValueBinding(propertyItem));

                return timeEditor;
            }

            // IsAssignableFrom accepts every concrete enum type as well as System.Enum itself.
            if (typeof(Enum).IsAssignableFrom(dataType))
            {
                var enumComboBox = CreateEnumComboBox(propertyItem, dataType);

                // Visibility follows the proxy's IsVisible flag through BoolToVisibilityConverter.
                // The path goes through Value because the item's Value is the proxy.
                var visibilityBinding = new Binding("Value.IsVisible")
                                            {
                                                Source = propertyItem, 
                                                Converter = new Converter.BoolToVisibilityConverter()
                                            };
                BindingOperations.SetBinding(enumComboBox, UIElement.VisibilityProperty, visibilityBinding);

                // After each selection the SelectedItem binding is re-read from its source. The
                // combobox then shows the item the converter produces from the stored value.
                enumComboBox.SelectionChanged +=
                    (sender, args) =>
                        {
                            ((FrameworkElement)enumComboBox).GetBindingExpression(Selector.SelectedItemProperty).UpdateTarget();
                        };

                return enumComboBox;
            }

            if (typeof(TimeSpan) == dataType)
            {
                var timeSpanUpDown = new TimeSpanControl();
                // Range limits come from the parameter's MinValue and MaxValue when the control
                // and the parameter both expose them; see SetMinMaxValues.
                SetMinMaxValues(timeSpanUpDown, parameterProxy);

                BindingOperations.SetBinding(
                    timeSpanUpDown, 
                    TimeSpanControl.ValueProperty, 
                    PropertyItemBinding.GetValueBinding(propertyItem));

                return timeSpanUpDown;
            }

            if (typeof(Date) == dataType)
            {
                var timeSpanUpDown = new DatePicker();
                SetMinMaxValues(timeSpanUpDown, parameterProxy);

                BindingOperations.SetBinding(
                    timeSpanUpDown,
                    DatePicker.SelectedDateProperty,
                    PropertyItemBinding.GetValueBindingWithConverter(propertyItem, new Converter.DateConverter()));

                return timeSpanUpDown;
            }

            // This is the fallback for any other type, including object. The toolkit's default
            // editor is rebound to the proxy's value and given the parameter's range. A
            // TimeSpanUpDown also gets a zero default, and numeric up-downs display a default
            // instance when empty.
            var editor = PropertyGridUtilities.CreateDefaultEditor(dataType, null);
            if (editor != null)
            {
                control = editor.ResolveEditor(propertyItem);
                BindToProxyValue(control, propertyItem);
                SetMinMaxValues(control, parameterProxy);
                SetDefaultIfTimeSpanUpDown(control);

                // Activator.CreateInstance gives the zero value for value types, e.g. 0 for int or
                // 0.0 for double. It runs only when the control has all three properties
                // SetDefaultValueOnNumericUpdownControls needs.
                SetDefaultValueOnNumericUpdownControls(control, () => Activator.CreateInstance(dataType));

                return control;
            }

            // PropertyGridUtilities.CreateDefaultEditor didn't find any editor for the given type => return null;
            return null;
        }

        /// <summary>
        /// The default editor binds the item's value, which here is the value proxy: its bindings are moved onto the proxy's value.
        /// </summary>
        /// <param name="control">The default editor.</param>
        /// <param name="propertyItem">The item whose value is the proxy.</param>
        private static void BindToProxyValue(FrameworkElement control, PropertyItem propertyItem)
        {
            // Only bindings whose Source is this item and whose path is exactly Value are taken.
            // They are gathered in a list while the local values are enumerated and replaced only
            // afterwards.
            var bindings = new List<KeyValuePair<DependencyProperty, Binding>>();
            var values = control.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                var binding = BindingOperations.GetBinding(control, values.Current.Property);
                if (binding != null && binding.Source == propertyItem && binding.Path.Path == "Value")
                {
                    bindings.Add(new KeyValuePair<DependencyProperty, Binding>(values.Current.Property, binding));
                }
            }

            foreach (var binding in bindings)
            {
                // Each replacement comes from GetValueBindingWithConverter and carries over the
                // original binding's converter, so the default editor's conversion is kept.
                BindingOperations.SetBinding(control, binding.Key, PropertyItemBinding.GetValueBindingWithConverter(propertyItem, binding.Value.Converter));
            }
        }

        private static ComboBox CreateEnumComboBox(PropertyItem propertyItem, Type enumType)
        {
            var enumComboBox = new ComboBox
                                   {
                                       VerticalAlignment = VerticalAlignment.Center, 
                                   };

            // Items come from the GetNames extension for enumType. The value binding's
            // EnumLocalizationConverter receives both the enum type and this combobox, so it can
            // use either when converting between the stored value and the selected item.
            enumComboBox.ItemsSource = enumType.GetNames();

            var enumValueBinding = PropertyItemBinding.GetValueBinding(propertyItem);
            enumValueBinding.Converter = new Converter.EnumLocalizationConverter
                                             {
                                                 TargetType = enumType, 
                                                 ComboBox = enumComboBox
                                             };

            BindingOperations.SetBinding(enumComboBox, Selector.SelectedItemProperty, enumValueBinding);
            return enumComboBox;
        }

        private static void SetDefaultIfTimeSpanUpDown(FrameworkElement control)
        {
            // Only TimeSpanUpDown controls are changed; their default becomes zero seconds.
            if (control is TimeSpanUpDown)
            {
                var uiElement = control as TimeSpanUpDown;
                uiElement.DefaultValue = TimeSpan.FromSeconds(0);
            }
        }

        private static void SetMinMaxValues(FrameworkElement control, IValueProxy proxy)
        {
            // Only an IParameterValueProxy carries a Parameter to read limits from; any other
            // proxy leaves the control unchanged.
            var parameterProxy = proxy as IParameterValueProxy;
            if (parameterProxy != null)
            {
                var minimumProperty = control.GetType().GetProperty("Minimum");
                var maximumProperty = control.GetType().GetProperty("Maximum");

                // Limits are read by name from the parameter's runtime type. For example, MinValue
                // 1 and MaxValue 100 on a parameter become Minimum 1 and Maximum 100 on the
                // control.
                var minValueProperty = parameterProxy.Parameter.GetType().GetProperty("MinValue");
                var maxValueProperty = parameterProxy.Parameter.GetType().GetProperty("MaxValue");

                // The copy runs when the control has Minimum and the parameter has MinValue; the
                // Maximum pair is copied in the same step.
                if (minimumProperty != null && minValueProperty != null)
                {
                    var minValueObject = minValueProperty.GetValue(parameterProxy.Parameter, new object[] { });
                    minimumProperty.SetValue(control, minValueObject, new object[] { });

                    var maxValueObject = maxValueProperty.GetValue(parameterProxy.Parameter, new object[] { });
                    maximumProperty.SetValue(control, maxValueObject, new object[] { });
                }
            }
        }

        private class EnumValueItem
        {
            public Enum Value;

            public string LocalizedName;
        }
    }
}
