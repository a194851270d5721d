/*
 * Accepts a zoom entry only when its trimmed text parses as an integer that ZoomInfo.ValueInRange
 * accepts. Empty, non-numeric and out-of-range values each get their own error text, the last
 * naming ZoomInfo's minimum and maximum.
 */
using System.Globalization;
using System.Windows.Controls;
using Dravevio.LogicController.Gui.ViewModel;
using ValidationResult = System.Windows.Controls.ValidationResult;

namespace Dravevio.LogicController.Gui.ValidationRules
{
	public class ZoomValidationRule : ValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			var stringValue = (value as string).Trim();
			if (string.IsNullOrEmpty(stringValue)) return new ValidationResult(false, Properties.ErrorText.ValueIsEmpty);
			int intValue;
			// This overload of int.TryParse uses the current culture, not the cultureInfo
			// argument.
			if (int.TryParse(stringValue, out intValue))
			{
				var isValid = ZoomInfo.ValueInRange(intValue);
				return new ValidationResult(isValid,
					isValid ? "" : string.Format(Properties.ErrorText.ZoomOutOfRange, ZoomInfo.MinimumZoom, ZoomInfo.MaximumZoom));
			}
			return new ValidationResult(false, Properties.ErrorText.ValueMustBeNumeric);
		}
	}
}
