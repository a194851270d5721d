using System.Globalization;
using System.Windows.Controls;
using ValidationResult = System.Windows.Controls.ValidationResult;

namespace Dravevio.LogicController.Gui.ValidationRules
{
	public class UniqueWorkspaceNameValidationRule : ValidationRule
	{
		public WorksheetsProxy Items { get; set; }

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			var workSheetName = value as string;
			if (string.IsNullOrEmpty(workSheetName)) return new ValidationResult(false, Properties.ErrorText.NameIsEmpty);
			return new ValidationResult(true, null);
		}
	}
}
