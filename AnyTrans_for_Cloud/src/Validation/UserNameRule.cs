/*
 * Checks a login user name as a WPF ValidationRule. Null or empty input fails with the empty-name
 * tip, lengths outside 6 to 40 characters fail with a length tip, and anything else passes.
 */
using AnyTrans_for_Cloud.Utilities;
using CloudManagerment.Utilities;
using System.Globalization;
using System.Windows.Controls;

namespace AnyTrans_for_Cloud.Validation
{
    public class UserNameRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null value gets the same empty-name message as an empty string.
            if (value == null)
            {
                return new ValidationResult(false, LanguageResManager.GetResourceValue("Login_UserNameEmptyTips"));
            }
            string userName = value.ToString();
            if (!string.IsNullOrEmpty(userName))
            {
                // The bounds are inclusive: "abcde" (5 characters) fails, "abcdef" (6) passes, and
                // 41 characters or more fail with the maximum-length tip.
                if (userName.Length < 6)
                {
                    return new ValidationResult(false, LanguageResManager.GetResourceValue("Login_LenghtTips"));
                }
                else if (userName.Length > 40)
                {
                    return new ValidationResult(false, LanguageResManager.GetResourceValue("Login_NameLenghtMaxTips"));
                }
            }
            else
            {
                return new ValidationResult(false, LanguageResManager.GetResourceValue("Login_UserNameEmptyTips"));
            }
            // A null error content is returned together with a valid result.
            return new ValidationResult(true, null);
        }
    }
}
