/*
 * Checks that the byte count of a value's text does not exceed maxByte, returning an empty string
 * on success or a formatted message. A count equal to maxByte passes; with maxByte 10, text whose
 * byte count is 11 fails.
 */
using System;

namespace Calnonor.Validation
{
    public static class MaxByteCountValidator
    {
        public static string Validate(object value, int maxByte, string displayName)
        {
            if (!Validate(value, maxByte))
            {
                return string.Format(Domain.Properties.Resources.ErrorMessageMaxLengthTemplate,
                    displayName.DefaultString(), maxByte);
            }
            return string.Empty;
        }

        public static string Validate(object value, int maxByte, string messageTemplate, params object[] messageTemplateArgs)
        {
            // A blank template throws before the value is checked. maxByte is not added to the
            // template arguments, so the caller must supply it in messageTemplateArgs if the text
            // needs it.
            if (string.IsNullOrEmpty(messageTemplate.DefaultString().Trim()))
            {
                throw new System.ArgumentException("messageTemplate が null、空文字、空白文字のみのいずれかです。");
            }
            if (!Validate(value, maxByte))
            {
                return string.Format(messageTemplate, messageTemplateArgs);
            }
            return string.Empty;
        }

        private static bool Validate(object value, int maxByte)
        {
            return value.DefaultString().GetByteCount() <= maxByte;
        }
    }
}
