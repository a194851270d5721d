/*
 * Lets a property-grid cell edit a SimpleCalendarParameter in a popup: checking the toggle button
 * opens it, opening it resets the settings, and closing it commits them and unchecks the button.
 */
namespace Dravevio.LogicController.Gui.Controls
{
    using System;
    using Dravevio.LogicController.Gui.PropertyEditor;

    /// <summary>
    ///     Interaction logic for SimpleCalendarControl.xaml
    /// </summary>
    public partial class SimpleCalendarControl
    {
        public SimpleCalendarControl()
        {
            this.InitializeComponent();
            this.ToggleButton.Checked += (sender, args) => { this.Popup.IsOpen = true; };
            this.Popup.Opened += this.Popup_Opened;
            this.Popup.Closed += (sender, args) =>
                              {
                                  this.Settings.CommitChanges();
                                  // Checked fires only when the button goes from unchecked to
                                  // checked, so it must be unchecked here or the popup could not
                                  // be reopened.
                                  this.ToggleButton.IsChecked = false;
                              };
        }

        public void Popup_Opened(object sender, EventArgs e)
        {
            this.Settings.Reset();
        }

        public SimpleCalendarParameter Settings
        {
            get
            {
                // Expects an Xceed PropertyItem as DataContext whose Value is a
                // SimpleCalendarParameter; any other context fails the cast.
                var prop = (Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem)base.DataContext;
                return (SimpleCalendarParameter)prop.Value;
            }
        }
    }
}
