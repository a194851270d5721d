/*
 * Attached properties that flag an element as resizable or rotatable, record a resize direction
 * and a position element name, and carry a width and height. Each property has the static Set/Get
 * pair that WPF needs to use an attached property from XAML. Width, Height and PositionElementName
 * share one change callback. That callback copies a new Width or Height value into the
 * IVisualElement found as the element's DataContext, so a size set on the view also reaches the
 * model.
 */
using System.Windows;
using Dravevio.LogicController.Gui.Adorners;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Behaviors
{
    public static class Element
    {
        /// <summary>
        /// Defaults to ResizeDirections.None, so an element that never sets it reports no resize
        /// direction.
        /// </summary>
        public static readonly DependencyProperty ResizeDirectionProperty = DependencyProperty.RegisterAttached("ResizeDirection", typeof (ResizeDirections), typeof (Element), new PropertyMetadata(ResizeDirections.None));

        public static void SetResizeDirection(DependencyObject element, ResizeDirections value)
        {
            element.SetValue(ResizeDirectionProperty, value);
        }

        public static ResizeDirections GetResizeDirection(DependencyObject element)
        {
            return (ResizeDirections)element.GetValue(ResizeDirectionProperty);
        }

        /// <summary>
        /// Defaults to false, so rotation stays off unless it is turned on explicitly.
        /// </summary>
        public static readonly DependencyProperty RotateEnabledProperty = DependencyProperty.RegisterAttached("RotateEnabled", typeof (bool), typeof (Element), new PropertyMetadata(false));

        public static void SetRotateEnabled(DependencyObject element, bool value)
        {
            element.SetValue(RotateEnabledProperty, value);
        }

        public static bool GetRotateEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(RotateEnabledProperty);
        }

        /// <summary>
        /// Defaults to false, like RotateEnabled.
        /// </summary>
        public static readonly DependencyProperty ResizeEnabledProperty = DependencyProperty.RegisterAttached("ResizeEnabled", typeof(bool), typeof(Element), new PropertyMetadata(false));

        public static void SetResizeEnabled(DependencyObject element, bool value)
        {
            element.SetValue(ResizeEnabledProperty, value);
        }

        public static bool GetResizeEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(ResizeEnabledProperty);
        }

        /// <summary>
        /// Uses the shared callback, but that callback acts only on Width and Height, so changing
        /// this value updates no model.
        /// </summary>
        public static readonly DependencyProperty PositionElementNameProperty = DependencyProperty.RegisterAttached("PositionElementName", typeof(string), typeof(Element), new PropertyMetadata(null, PropertyChangedCallback));

        public static void SetPositionElementName(DependencyObject element, string value)
        {
            element.SetValue(PositionElementNameProperty, value);
        }

        public static string GetPositionElementName(DependencyObject element)
        {
            return (string)element.GetValue(PositionElementNameProperty);
        }

        /// <summary>
        /// The default is 0.0, and the callback fires only when the value changes, so setting 0.0
        /// on an element that never had a value does not write 0 to the model.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.RegisterAttached("Height", typeof (double), typeof (Element), new PropertyMetadata(0.0, PropertyChangedCallback));

        public static void SetHeight(DependencyObject element, double value)
        {
            element.SetValue(HeightProperty, value);
        }

        public static double GetHeight(DependencyObject element)
        {
            return (double)element.GetValue(HeightProperty);
        }

        /// <summary>
        /// Built the same way as Height; a changed value is copied to IVisualElement.Width.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached("Width", typeof (double), typeof (Element), new PropertyMetadata(0.0, PropertyChangedCallback));

        public static void SetWidth(DependencyObject element, double value)
        {
            element.SetValue(WidthProperty, value);
        }

        public static double GetWidth(DependencyObject element)
        {
            return (double)element.GetValue(WidthProperty);
        }

        /// <summary>
        /// Does nothing when the target is not a FrameworkElement or its DataContext is not an
        /// IVisualElement. Example: setting Width to 120 on a FrameworkElement whose DataContext is
        /// a visual element sets that element's Width to 120.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var uiElement = dependencyObject as FrameworkElement;

            if (uiElement != null)
            {
                var visualElement = uiElement.DataContext as IVisualElement;

                if (visualElement != null)
                {
                    if (dependencyPropertyChangedEventArgs.Property == WidthProperty)
                    {
                        visualElement.Width = (double)dependencyPropertyChangedEventArgs.NewValue;
                    }
                    else if (dependencyPropertyChangedEventArgs.Property == HeightProperty)
                    {
                        visualElement.Height = (double)dependencyPropertyChangedEventArgs.NewValue;
                    }
                }
            }
        }
    }
}
