/*
 * Rejects a worksheet name that is null, empty or not a string, or that exactly matches, case
 * included, the Name of any worksheet in the bound proxy's Items. Any other value is accepted with
 * no error content.
 */
using System.Globalization;
using System.Linq;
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
			if (Items.Items.Any(worksheet => worksheet.Name == workSheetName)) return new ValidationResult(false, Properties.ErrorText.NameMustBeUnique);
			return new ValidationResult(true, null);
		}
	}
}
