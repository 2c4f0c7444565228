/*
 * Checks that a date string exactly matches one of the formats in Config.SinceDateFormats,
 * returning an error message naming displayName, or an empty string on success. Empty input
 * passes.
 */
using System;
using System.Globalization;
using Calnonor.Domain.Models.Configuration;

namespace Calnonor.Validation
{
    public static class DatetimeConversionValidator
    {
        /// <summary>
        /// 日付の書式チェックを行います。
        /// </summary>
        /// <param name="value">チェックしたい日付文字列</param>
        /// <param name="displayName">画面上の表示キー。ログには利用しない</param>
        /// <returns>書式エラーがあればエラーメッセージを、なければ空文字を返却</returns>
        public static string Validate(string value, string displayName)
        {
            if (value.IsEmpty())
            {
                return string.Empty;
            }

            DateTimeStyles styles = DateTimeStyles.None;

            // A null provider means the current culture, and DateTimeStyles.None rejects leading
            // or trailing whitespace, so padded input fails even when the rest of it matches.
            if (!DateTime.TryParseExact(value, Config.GetInstance().SinceDateFormats, null, styles, out _))
            {
                return string.Format("{0}が不正です。{0}のフォーマット形式が正しくありません。", displayName);
            }

            return string.Empty;
        }
    }
}
