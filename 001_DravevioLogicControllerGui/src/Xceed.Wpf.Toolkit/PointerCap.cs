/*
 * A control with no members of its own, whose look comes solely from the default style keyed to
 * its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class PointerCap : Control
    {
        static PointerCap()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PointerCap), new FrameworkPropertyMetadata(typeof(PointerCap)));
        }
    }
}
