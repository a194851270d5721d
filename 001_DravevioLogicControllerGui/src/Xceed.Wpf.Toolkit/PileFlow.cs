/*
 * PileFlowLabel is a WPF control that holds one UIElement in its Child dependency property, which
 * is also its XAML content property. Content added through IAddChild lands in Child, and plain
 * text is wrapped in a new Label first.
 */
namespace Xceed.Wpf.Toolkit
{
    #region

    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Threading;

    #endregion

    [ContentProperty("Child")]
    internal class PileFlowLabel : Control, IAddChild
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(PileFlowLabel), new PropertyMetadata(null, OnContentChanged));

        /// <summary>
        /// Gets or sets the Child property.  This dependency property 
        /// holds the element shown by the label.
        /// </summary>
        [DefaultValue("")]
        public virtual UIElement Child 
        {
            get { return (UIElement)GetValue(ChildProperty); }
            set { SetValue(ChildProperty, value); }
        }

        static PileFlowLabel()
        {
            // Makes PileFlowLabel its own default style key, so its look comes from a theme style
            // keyed on this type rather than on Control.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PileFlowLabel), new FrameworkPropertyMetadata(typeof(PileFlowLabel)));
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        void IAddChild.AddChild(object value)
        {
            // A value that is not a UIElement sets Child to null, because the "as" cast yields
            // null.
            this.Child = value as UIElement;
        }

        void IAddChild.AddText(string text)
        {
            // Text content cannot be a UIElement, so it is shown through a freshly created Label.
            Label newLabel = new Label();
            newLabel.Content = text;
            this.Child = newLabel;
        }
    }
}
