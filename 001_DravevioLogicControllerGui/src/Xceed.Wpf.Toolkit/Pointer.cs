/*
 * Defines a content control with two double dependency properties, Angle and Offset, both
 * defaulting to 0.0, and takes its look from a default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class Pointer : ContentControl
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(Pointer), new FrameworkPropertyMetadata(0.0));

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            // The internal setter keeps other assemblies from assigning Angle through the CLR
            // property, though the registered AngleProperty field itself stays public.
            internal set { SetValue(AngleProperty, value); }
        }

        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(double), typeof(Pointer), new FrameworkPropertyMetadata(0.0));

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        static Pointer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Pointer), new FrameworkPropertyMetadata(typeof(Pointer)));
        }
    }
}
