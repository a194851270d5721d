namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
    using System;
    using System.Windows.Controls;

    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// Edits a KNX time: its day of the week and its time of day.
    /// </summary>
    public class TimePropertyGridEditor : StackPanel
    {
        public TimePropertyGridEditor()
        {
            Orientation = Orientation.Horizontal;
            DayOfWeek = new ComboBox { ItemsSource = Enum.GetValues(typeof(ValueConverter.DayOfWeek)) };
            Time = new TimeSpanUpDown { DefaultValue = TimeSpan.Zero, MinWidth = 60 };
            Children.Add(DayOfWeek);
            Children.Add(Time);
        }

        public ComboBox DayOfWeek { get; private set; }

        public TimeSpanUpDown Time { get; private set; }
    }
}
