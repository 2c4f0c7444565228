/*
 * Required-field check that returns an error message, or an empty string when a value is present.
 * Both public overloads share the private test, where a value counts as missing if its string form
 * trims to nothing. One overload builds the message from a resource template and display name, the
 * other from a template the caller supplies.
 */
using System;
using System.Linq;

namespace Calnonor.Validation
{
    public static class RequiredValiator
    {
        /// <summary>
        /// 必須チェック
        /// </summary>
        /// <param name="value">バリデーション対象の値</param>
        /// <param name="displayName">バリデーション対象値の表示名</param>
        /// <returns>エラーメッセージ(空文字の場合エラーなし)</returns>
        public static string Validate(object value, string displayName)
        {
            return !Validate(value) ? string.Format(Domain.Properties.Resources.ErrorMessageRequiredTemplate, displayName.DefaultString()) : string.Empty;
        }

        /// <summary>
        /// 必須チェック
        /// </summary>
        /// <param name="value">バリデーション対象の値</param>
        /// <param name="messageTemplate">エラー用メッセージテンプレート(複合書式の指定)</param>
        /// <param name="messageTemplateArgs">メッセージテンプレートの置き換え用に使用する値</param>
        /// <returns>エラーメッセージ(空文字の場合エラーなし)</returns>
        public static string Validate(object value, string messageTemplate, params object[] messageTemplateArgs)
        {
            // A blank template is rejected before the value is examined, so the method throws even
            // when the value is present.
            if (string.IsNullOrEmpty(messageTemplate.DefaultString().Trim()))
            {
                throw new ArgumentException("messageTemplate が null、空文字、空白文字のみのいずれかです。");
            }

            return !Validate(value) ? string.Format(messageTemplate, messageTemplateArgs) : string.Empty;
        }

        /// <summary>
        /// 必須チェック
        /// </summary>
        /// <param name="value">バリデーション対象の値</param>
        /// <returns>値が入力されている場合 true</returns>
        private static bool Validate(object value)
        {
            // For example, "  " trims to no characters, so Any() is false and the value counts as
            // missing, while "0" counts as present.
            char[] charArray = value.DefaultString().Trim().ToCharArray();
            return charArray.Any();
        }
    }
}
