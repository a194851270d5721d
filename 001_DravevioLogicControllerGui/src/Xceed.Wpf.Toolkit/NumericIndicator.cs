/*
 * Defines a content control that carries a Point-valued Position dependency property and takes its
 * look from a theme style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class NumericIndicator : ContentControl
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(Point), typeof(NumericIndicator));

        public Point Position
        {
            get { return (Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        static NumericIndicator()
        {
            // Makes WPF look up the default template by NumericIndicator instead of inheriting
            // ContentControl's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericIndicator), new FrameworkPropertyMetadata(typeof(NumericIndicator)));
        }
    }
}
