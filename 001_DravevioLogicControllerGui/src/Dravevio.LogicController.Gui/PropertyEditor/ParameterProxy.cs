/*
 * Feeds an element's configurable parameters to the property grid and routes every edit back into
 * them. ParameterProxy hands the parameters, their names and descriptions, and the ParameterEditor
 * type to the base descriptor, which asks the context's value proxy creator for one proxy per
 * parameter. Each ParameterValueProxy converts entered text to the parameter's type, writes it
 * through ChangeProperty.Do and turns a refused value into a warning. The subclasses change only
 * how a value is read, converted or explained. The time proxy wraps the range-checking proxy and
 * splits its value into a day and a time of day, both written back through the same Change path.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System;
    using System.Globalization;
    using System.Windows;

    using Dravevio.LogicController.Gui.Commands;
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.Messaging;
    using Dravevio.LogicController.Gui.Properties;
    using Dravevio.LogicController.Gui.PropertyEditor.Editors;

    using Color = System.Windows.Media.Color;

    /// <summary>
    /// The configurable parameters of the selected element.
    /// </summary>
    public class ParameterProxy : ValueProxyDescriptor<IVisualParameter>
    {
        /// <summary>
        /// A null element leaves the base with no items, so the grid shows no parameter fields; the
        /// two lambdas give each field its display name and description.
        /// </summary>
        public ParameterProxy(IVisualRuntimeElement element, IPropertyGridContext context)
            : base(element == null ? null : element.ConfigurableParameters, context, parameter => parameter.Name, parameter => parameter.Description, typeof(IVisualParameter), typeof(ParameterEditor))
        {
        }

        public class ParameterValueProxy : PropertyGridNotificationObject, IParameterValueProxy
        {
            private readonly IVisualParameter _parameter;
            private readonly IPropertyGridContext _context;

            public ParameterValueProxy(IVisualParameter parameter, IPropertyGridContext context)
            {
                _parameter = parameter;
                _context = context;

                // the parameter's own commands (e.g. changing the count of ins) need it
                parameter.CommandCreator = context.CommandCreator;

                Redirect(parameter);
                // CanEditValue is read from IsVisible, so a change of the parameter's IsVisible
                // must also announce CanEditValue for the grid to enable or disable the field.
                Redirect(parameter, _ => OnPropertyChanged(() => CanEditValue), "IsVisible");
            }

            public IVisualParameter Parameter
            {
                get { return _parameter; }
            }

            public bool IsVisible
            {
                get { return _parameter.IsVisible; }
            }

            public virtual object Value
            {
                get { return _parameter.Value; }
                set { Change(value); }
            }

            public bool CanEditValue
            {
                get { return _parameter.IsVisible; }
            }

            public bool CanEditVisibility
            {
                get { return false; }
            }

            public Datatype CurrentDataType
            {
                get { return default(Datatype); }
            }

            /// <summary>
            /// Changes the parameter through a command that Undo reverts, together with what the parameter does after a change;
            /// a value the parameter refuses is told to the user.
            /// </summary>
            protected void Change(object value)
            {
                try
                {
                    // Typed(value) is evaluated before ChangeProperty.Do runs, so a conversion
                    // failure is thrown before anything is changed or recorded; the command gets
                    // the old value, the converted new one, the parameter's AfterChangedCommand
                    // and a context with the layout getter and datatype provider.
                    ChangeProperty.Do(
                        _context.CommandCreator,
                        _parameter.Value,
                        Typed(value),
                        Set,
                        @new =>
                            {
                                // The write happens with the undo manager suppressed; the using
                                // block ends that suppression even when the parameter's setter
                                // throws.
                                using (_context.CommandCreator.SuppressUndoManager())
                                {
                                    _parameter.Value = @new;
                                }
                            },
                        _parameter.AfterChangedCommand,
                        new CommandContext(_context.GetLayout, _context.DatatypeQueryProvider),
                        "Value");
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException || e is InvalidOperationException)
                {
                    // Only these five exception types become a warning; any other leaves Change.
                    // Raising Value afterwards makes the field read the parameter again, so the
                    // refused input gives way to the value it still holds.
                    _context.CommandCreator.MessageBus.Send(new UserFeedbackMessage(RefusalText(e, value), MessageBoxButton.OK, MessageBoxImage.Warning));
                    OnPropertyChanged(() => Value);
                }
            }

            /// <summary>
            /// The value of a text field in the parameter's type.
            /// </summary>
            protected virtual object Typed(object value)
            {
                // Only text is converted, and only when the parameter is not a string itself; any
                // other value passes as it is. With an int parameter, "42" becomes 42, "abc"
                // throws FormatException and "99999999999" throws OverflowException; parsing
                // follows the current culture, e.g. its decimal separator.
                return value is string && _parameter.Type != typeof(string) ? Convert.ChangeType(value, _parameter.Type, CultureInfo.CurrentCulture) : value;
            }

            protected virtual string RefusalText(Exception e, object value)
            {
                // Format and cast failures mean the text was no number, so they get the fixed
                // message; the other caught types show the exception's own message.
                return e is FormatException || e is InvalidCastException ? ErrorText.ValueMustBeNumeric : e.Message;
            }
        }

        /// <summary>
        /// A colour parameter, as a colour or its text "#RRGGBB".
        /// </summary>
        public class ColorParameterValueProxy : ParameterValueProxy
        {
            public ColorParameterValueProxy(IVisualParameter parameter, IPropertyGridContext context)
                : base(parameter, context)
            {
            }

            public override object Value
            {
                get
                {
                    // Only a stored ValueConverter.Color is shown, as a WPF colour made from its
                    // uint form; any other stored value shows as null.
                    return Parameter.Value is ValueConverter.Color ? Converter.ColorConverter.UintToColor(((ValueConverter.Color)Parameter.Value).AsUint()) : (object)null;
                }

                set
                {
                    Change(value);
                }
            }

            protected override object Typed(object value)
            {
                // A WPF Color is taken as it is; anything else is cast to string for the WPF
                // parser, so a value that is neither throws InvalidCastException, which Change
                // turns into the warning.
                var color = value as Color? ?? (Color)System.Windows.Media.ColorConverter.ConvertFromString((string)value);
                return new ValueConverter.Color(Converter.ColorConverter.ColorToUint(color));
            }
        }

        /// <summary>
        /// A parameter of the runtime element, whose validators refuse a value out of its range.
        /// </summary>
        public class VisualCircuitryParameterProxy : ParameterValueProxy
        {
            public VisualCircuitryParameterProxy(IVisualParameter parameter, IPropertyGridContext context)
                : base(parameter, context)
            {
            }

            /// <summary>
            /// An OverflowException means the text lay beyond the parameter's range: for a
            /// byte-typed parameter, "300" gives a message naming 300 and the parameter's MinValue
            /// and MaxValue. Both are read by reflection from the parameter's runtime type, which
            /// must have public properties of these names; other exceptions get the base text.
            /// </summary>
            protected override string RefusalText(Exception e, object value)
            {
                return e is OverflowException
                           ? string.Format(ErrorText.EnumOutOfRange, value, Parameter.GetType().GetProperty("MinValue").GetValue(Parameter, null), Parameter.GetType().GetProperty("MaxValue").GetValue(Parameter, null))
                           : base.RefusalText(e, value);
            }
        }

        /// <summary>
        /// A time parameter of the runtime element, edited as its day of the week and its time of day.
        /// </summary>
        public class VisualCircuitryTimeParameterProxy : PropertyGridNotificationObject, IParameterValueProxy
        {
            /// <summary>
            /// Does the actual editing, with the range messages of VisualCircuitryParameterProxy;
            /// this class only reshapes its value.
            /// </summary>
            private readonly ParameterValueProxy _parameterValue;

            public VisualCircuitryTimeParameterProxy(IVisualParameter parameter, IPropertyGridContext context)
            {
                _parameterValue = new VisualCircuitryParameterProxy(parameter, context);
                Value = new ValueProxy(_parameterValue);

                Redirect(_parameterValue, _ => OnPropertyChanged(() => CanEditValue), "CanEditValue");
            }

            public IVisualParameter Parameter
            {
                get { return _parameterValue.Parameter; }
            }

            public ValueProxy Value { get; private set; }

            /// <summary>
            /// The interface view of Value returns the ValueProxy itself and drops writes, because
            /// edits arrive through its DayOfWeek and Time properties.
            /// </summary>
            object IValueProxy.Value
            {
                get { return Value; }
                set { }
            }

            public bool CanEditValue
            {
                get { return _parameterValue.CanEditValue; }
            }

            public bool CanEditVisibility
            {
                get { return false; }
            }

            public Datatype CurrentDataType
            {
                get { return Datatype.Time; }
            }

            public class ValueProxy : PropertyGridNotificationObject
            {
                private readonly ParameterValueProxy _parameterValue;

                public ValueProxy(ParameterValueProxy parameterValue)
                {
                    _parameterValue = parameterValue;

                    // A change of the parameter value can change both parts, so both are
                    // announced.
                    Redirect(parameterValue, _ =>
                        {
                            OnPropertyChanged(() => DayOfWeek);
                            OnPropertyChanged(() => Time);
                        }, "Value");
                }

                private ValueConverter.Time Current
                {
                    // The parameter's value must be a ValueConverter.Time; anything else makes
                    // this cast throw.
                    get { return (ValueConverter.Time)_parameterValue.Value; }
                }

                public ValueConverter.DayOfWeek DayOfWeek
                {
                    get { return Current.Day; }
                    // Keeps the current hour, minute and second and assigns the new Time through
                    // the inner proxy, so it runs through Change like any other edit.
                    set { _parameterValue.Value = new ValueConverter.Time(value, Current.Hour, Current.Minute, Current.Second); }
                }

                public TimeSpan Time
                {
                    get { return Current.AsTimeSpan(); }
                    // Only the hours, minutes and seconds of the TimeSpan are taken: 1.02:30:15.5
                    // keeps the current day and stores 02:30:15.
                    set { _parameterValue.Value = new ValueConverter.Time(Current.Day, (byte)value.Hours, (byte)value.Minutes, (byte)value.Seconds); }
                }
            }
        }
    }
}
