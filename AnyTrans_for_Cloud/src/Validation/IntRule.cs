/*
 * Acts as a WPF validation rule that accepts an empty value or text made only of ASCII digits. It
 * rejects null or any other text with a localized download-count error looked up through
 * LanguageResManager.
 */
using System.Globalization;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Utilities;

namespace AnyTrans_for_Cloud.Validation
{
    public class IntRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(false, LanguageResManager.GetResourceValue("ShareSettingControl_DownLoadCountErrorTips"));
            }
            string inputValue = value.ToString();
            if (!string.IsNullOrEmpty(inputValue))
            {
                // The anchored pattern needs at least one digit 0-9, so "42" and "007" pass while
                // "-3", "1.5" and " 7" fail.
                var regex=new Regex("^([0-9]{1,})$");
                if(!regex.IsMatch(inputValue))
                {
                    return new ValidationResult(false, LanguageResManager.GetResourceValue("ShareSettingControl_DownLoadCountErrorTips"));                                     
                }
                else
                {
                    return new ValidationResult(true, null);
                }
            }
            else
            {
                // Empty text counts as valid, so a blank field is not flagged.
                return new ValidationResult(true,null);
            }
        }
    }
}
