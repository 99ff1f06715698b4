/*
 * Acts as a WPF validation rule for password text: null or empty input fails with the
 * empty-password tip. Otherwise the length must fall between 6 and 32 characters, and each side of
 * that range has its own localized message.
 */
using System.Globalization;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Utilities;

namespace AnyTrans_for_Cloud.Validation
{
    public class PasswordRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(false, LanguageResManager.GetResourceValue("Login_PasswordEmptyTips"));
            }
            var passwordText = value.ToString();
            if(!string.IsNullOrEmpty(passwordText))
            {
                // Both bounds are inclusive: a 6- or 32-character password passes, while 5 or 33
                // characters fails.
                if (passwordText.Length < 6)
                {
                    return new ValidationResult(false, LanguageResManager.GetResourceValue("Login_LenghtTips"));
                }
                if (passwordText.Length > 32)
                {
                    return new ValidationResult(false, LanguageResManager.GetResourceValue("Login_PassLenghtMaxTips"));
                }
                return new ValidationResult(true,null);
            }
            return new ValidationResult(false, LanguageResManager.GetResourceValue("Login_PasswordEmptyTips"));
        }
    }
}
