/*
 * Checks that adding one element per given type keeps a worksheet's element count within the
 * supported maximum.
 */
using System;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.ValidationRules
{
	public class WorksheetCountValidator : ICommandValidator
	{
		private readonly Worksheet _worksheet;
		private readonly int _newCount;

		/// <summary>
		/// Only the number of types is kept, not which types they are.
		/// </summary>
		public WorksheetCountValidator(Worksheet worksheet, params Type[] types)
		{
			_worksheet = worksheet;
			_newCount = types.Length;
		}

		public ValidationResult Validate()
		{
			// Reaching the maximum is allowed: 9 existing plus 1 new against 10 passes, plus 2
			// fails.
			if (_newCount + _worksheet.Elements.Count > Statics.SupportedWorksheetElements)
				return new MessageValidationResult(Properties.ErrorText.AllowedElementsPerWorksheetReached);
			return new ValidationResult(true);
		}
	}
}
