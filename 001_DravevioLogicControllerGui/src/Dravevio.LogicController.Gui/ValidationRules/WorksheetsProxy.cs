/*
 * Exposes a sequence of worksheet view models as a bindable dependency property, defaulting to
 * null, which the unique worksheet name rule reads through Items.
 */
using System.Collections.Generic;
using System.Windows;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.ValidationRules
{
	public class WorksheetsProxy : DependencyObject
	{
		public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(IEnumerable<WorksheetViewModel>), typeof(WorksheetsProxy), new PropertyMetadata(null));

		public IEnumerable<WorksheetViewModel> Items
		{
			get { return (IEnumerable<WorksheetViewModel>)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}
	}
}
