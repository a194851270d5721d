/*
 * Property grid descriptor for an element's configurable in points: the base ValueProxyDescriptor
 * receives the points, selectors for their name and description, and the editor type, and each
 * point is edited through a ValueProxy. ValueProxy forwards the point's change notifications,
 * exposes its visibility and value, and writes every change through ChangeProperty.Do with the
 * context's command creator. A value the point refuses is reported on the bus as a warning instead
 * of failing. ColorValueProxy works on the raw Value and converts between the KNX colour and a WPF
 * Color.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System;
    using System.Windows;

    using Dravevio.LogicController.Gui.Commands;
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.Messaging;
    using Dravevio.LogicController.Gui.Properties;
    using Dravevio.LogicController.Gui.PropertyEditor.Editors;

    using Color = System.Windows.Media.Color;

    /// <summary>
    /// The configurable in points of the selected element: their visibility and, when hidden, their value.
    /// </summary>
    public class InPointProxy : ValueProxyDescriptor<IVisualInPoint>
    {
        /// <summary>
        /// A null element hands null points to the base instead of throwing here.
        /// </summary>
        public InPointProxy(IVisualRuntimeElement element, IPropertyGridContext context)
            : base(element == null ? null : element.ConfigurableIns, context, point => point.Name, point => point.Description, typeof(IValueProxy), typeof(ConnectionInPointEditor))
        {
        }

        public class ValueProxy : PropertyGridNotificationObject, IValueProxy
        {
            private readonly IVisualInPoint _point;
            private readonly IPropertyGridContext _context;

            public ValueProxy(IVisualInPoint point, IPropertyGridContext context)
            {
                _point = point;
                _context = context;

                Redirect(point);
                // CanEditValue reads IsVisible, so this second Redirect ties the point's IsVisible
                // change to a CanEditValue notification; without it the grid would keep a stale
                // enabled state.
                Redirect(point, _ => OnPropertyChanged(() => CanEditValue), "IsVisible");
            }

            protected IVisualInPoint Point
            {
                get { return _point; }
            }

            public bool? IsVisible
            {
                get
                {
                    return _point.IsVisible;
                }

                set
                {
                    // Visibility is changed through ChangeVisibility with the context, not by
                    // setting the point directly.
                    ChangeVisibility(_context, _point, value.Value);
                }
            }

            public Datatype CurrentDataType
            {
                get { return _point.CurrentDataType; }
            }

            public virtual object Value
            {
                // The base proxy edits DisplayValue, not the raw Value; ColorValueProxy overrides
                // this to use Value.
                get { return _point.DisplayValue; }
                set { Change(_point.DisplayValue, value, (old, @new) => _point.DisplayValue = @new); }
            }

            public bool CanEditValue
            {
                // Both must hold: e.g. a visible point reads false here whatever its own
                // CanEditValue says.
                get { return !_point.IsVisible && _point.CanEditValue; }
            }

            public bool CanEditVisibility
            {
                get { return _point.CanEditVisibility; }
            }

            /// <summary>
            /// Changes the value through a command; a value the point can't take is refused and told to the user.
            /// </summary>
            protected void Change(object oldValue, object newValue, Action<object, object> setter)
            {
                try
                {
                    ChangeProperty.Do(_context.CommandCreator, oldValue, newValue, setter);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    // An OverflowException gets the range text, formatted with the new value and
                    // the min and max of the current datatype; FormatException and
                    // InvalidCastException get the numeric-value text. Other exceptions propagate
                    // to the caller.
                    var text = e is OverflowException
                                   ? string.Format(ErrorText.EnumOutOfRange, newValue, LogicController.Value.Min(CurrentDataType), LogicController.Value.Max(CurrentDataType))
                                   : ErrorText.ValueMustBeNumeric;
                    // The warning goes out on the bus of the command creator, and the point's
                    // value stays as it was.
                    _context.CommandCreator.MessageBus.Send(new UserFeedbackMessage(text, MessageBoxButton.OK, MessageBoxImage.Warning));
                }

                // Raised whether or not the change succeeded, so a refused entry in the grid is
                // replaced by the point's current value.
                OnPropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// The value of a colour in point, as a colour or its text "#RRGGBB".
        /// </summary>
        public class ColorValueProxy : ValueProxy
        {
            public ColorValueProxy(IVisualInPoint point, IPropertyGridContext context)
                : base(point, context)
            {
            }

            /// <summary>
            /// Reads and writes Point.Value directly, bypassing the DisplayValue used by the base
            /// proxy.
            /// </summary>
            public override object Value
            {
                get
                {
                    // Only a ValueConverter.Color is shown, turned through its uint form into a
                    // WPF Color; any other value shows as null.
                    return Point.Value is ValueConverter.Color ? Converter.ColorConverter.UintToColor(((ValueConverter.Color)Point.Value).AsUint()) : (object)null;
                }

                set
                {
                    // A string or WPF Color from the editor becomes a KNX colour; any other value
                    // is passed on unchanged.
                    Change(Point.Value, value, (old, @new) => Point.Value = @new is string || @new is Color ? ToKnxColor(@new) : @new);
                }
            }

            private static ValueConverter.Color ToKnxColor(object value)
            {
                // A Color is taken as it is; anything else is cast to string and parsed, e.g.
                // "#FF0000" gives opaque red.
                var color = value as Color? ?? (Color)System.Windows.Media.ColorConverter.ConvertFromString((string)value);
                // This is the same uint form that the getter turns back through UintToColor.
                return new ValueConverter.Color(Converter.ColorConverter.ColorToUint(color));
            }
        }
    }
}
