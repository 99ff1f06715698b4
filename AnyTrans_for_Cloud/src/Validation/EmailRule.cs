using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Utilities;

namespace AnyTrans_for_Cloud.Validation
{
    /// <summary>
    /// 注册邮箱校验
    /// </summary>
    public class EmailRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // null is treated like empty and gets the empty-name message.
            string email = value == null ? null : value.ToString();
            if (string.IsNullOrEmpty(email))
            {
                return new ValidationResult(false, LanguageResManager.GetResourceValue("Login_UserNameEmptyTips"));
            }
            // Spaces around the address are allowed. The local part must start with letters,
            // digits, "_" or "-", and the last label has 2 to 5 word characters.
            if (!new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$").IsMatch(email))
            {
                return new ValidationResult(false, LanguageResManager.GetResourceValue("Error_EmailFormatNotAllowed"));
            }
            return new ValidationResult(true, null);
        }
    }
}
