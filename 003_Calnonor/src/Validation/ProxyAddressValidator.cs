/*
 * Checks that a proxy address holds only letters, digits and the symbols in its pattern, returning
 * an empty string on success or a formatted message. Empty input passes.
 */
using System;
using System.Text.RegularExpressions;

namespace Calnonor.Validation
{
    public class ProxyAddressValidator
    {
        public static string Validate(object value, string displayName)
        {
            if (!Validate(value))
            {
                return string.Format(Domain.Properties.Resources.ErrorMessageAlphanumericCharacterUniversalTemplate, displayName.DefaultString());
            }
            return string.Empty;
        }

        public static string Validate(object value, string messageTemplate, params object[] messageTemplateArgs)
        {
            // A blank template throws before the value is checked.
            if (string.IsNullOrEmpty(messageTemplate.DefaultString().Trim()))
            {
                throw new System.ArgumentException("messageTemplate が null、空文字、空白文字のみのいずれかです。");
            }
            if (!Validate(value))
            {
                return string.Format(messageTemplate, messageTemplateArgs);
            }
            return string.Empty;
        }

        private static bool Validate(object value)
        {
            // 未入力は検証対象外とする
            if (value.ToSafeString().IsEmpty())
            {
                return true;
            }

            //!#-).@^_ {}~ (半角英数、記号)
            Regex r = new Regex(@"^[A-Za-z0-9!#-)-.@^_{}~]+$");
            // Spaces and characters such as ':' and '/' are not in the class, so a value like
            // "host:8080" fails.
            return r.IsMatch(value.ToSafeString());
        }
    }
}
