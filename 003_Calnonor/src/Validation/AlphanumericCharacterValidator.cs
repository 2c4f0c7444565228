/*
 * Checks that a value holds only half-width letters, digits and ASCII symbols, returning an empty
 * string on success or a formatted error message. Empty input always passes.
 */
using System;
using System.Text.RegularExpressions;

namespace Calnonor.Validation
{
    public class AlphanumericCharacterValidator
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
            // A blank template is rejected before the value is checked, so the exception is thrown
            // even for valid input.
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

            //    ""!"#$%&'()*+,-./"
            //    ":;<=>?@"
            //    "[\]^_`"
            //    "{|}~ }"
            Regex r = new Regex(@"^[a-zA-Z0-9!-/:-@¥[-`{-~]+$");
            // The ranges !-/, :-@, [-` and {-~ plus letters and digits cover every printable ASCII
            // character except space, and ¥ is added. For example "a_b#1" matches, while "a b"
            // fails on the space.
            return r.IsMatch(value.ToSafeString());
        }
    }
}
