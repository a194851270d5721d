/*
 * Turns an InvalidLayoutDataException into a localized message chosen by its Reason, filling the
 * MismatchInfo Was and Expected values into the format. A missing version and differing versions
 * share one text, each too-many reason has its own, and any other reason yields the not-applicable
 * text.
 */
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Persistence;

namespace Dravevio.LogicController.Gui.Extensions
{
    public static class InvalidLayoutDataExceptionExtensions
    {
        public static string LocalizedMessage(this InvalidLayoutDataException @this)
        {
            switch (@this.Reason)
            {
                case InvalidLayoutDataException.Reasons.NoVersionFound:
                case InvalidLayoutDataException.Reasons.DifferentVersionsFound:
                    return string.Format(ErrorText.InvalidLayoutXmlVersion, @this.MismatchInfo.Was, @this.MismatchInfo.Expected);

                case InvalidLayoutDataException.Reasons.WouldResultInTooManyComObjects:
                    return string.Format(ErrorText.InvalidLayoutWithTooManyComObjects, @this.MismatchInfo.Was, @this.MismatchInfo.Expected);

                case InvalidLayoutDataException.Reasons.WouldResultInTooManyWebInOuts:
                    return string.Format(ErrorText.InvalidLayoutWithTooManyWebInOuts, @this.MismatchInfo.Was, @this.MismatchInfo.Expected);

                default:
                    return Resources.NotApplicable;
            }
        }
    }
}
