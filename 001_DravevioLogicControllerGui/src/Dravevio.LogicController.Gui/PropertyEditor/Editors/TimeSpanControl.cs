namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
    using System;

    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// Edits a time span parameter; an emptied field means no time.
    /// </summary>
    public class TimeSpanControl : TimeSpanUpDown
    {
        public TimeSpanControl()
        {
            DefaultValue = TimeSpan.Zero;
        }
    }
}
