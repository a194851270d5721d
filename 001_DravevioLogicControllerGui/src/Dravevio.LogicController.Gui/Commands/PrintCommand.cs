/*
 * WPF command that prints or previews the editor view model, limited to the current item when
 * onlyCurrent is set. It is disabled while an overlay is active. CanExecuteChanged is forwarded to
 * CommandManager.RequerySuggested so that WPF re-queries it.
 */
using System;
using System.Windows.Input;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.Commands
{
	public class PrintCommand : ICommand
	{
		private readonly IPrinter _printer;
		private readonly bool _makePreview;
		private readonly bool _onlyCurrent;
		private readonly Func<bool> _isOverlayActive;

		public PrintCommand(IPrinter printer, bool makePreview, bool onlyCurrent, Func<bool> isOverlayActive)
		{
			_printer = printer;
			_makePreview = makePreview;
			_onlyCurrent = onlyCurrent;
			_isOverlayActive = isOverlayActive;
		}

		public void Execute(object parameter)
		{
			// Any other parameter type throws InvalidCastException.
			var viewModel = (LogicControllerEditorViewModel)parameter;

			if (_makePreview)
			{
				_printer.Preview(viewModel, _onlyCurrent);
			}
			else
			{
				_printer.Print(viewModel, _onlyCurrent);
			}
		}

		public bool CanExecute(object parameter)
		{
			return !_isOverlayActive();
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}
	}
}
