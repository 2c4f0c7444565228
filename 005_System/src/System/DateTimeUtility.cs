using System;

namespace System
{
    /// <summary>
    /// Date formatting and date helpers.
    /// </summary>
    public static class DateTimeUtility
    {
        /// <summary>
        /// 日付の表示
        /// </summary>
        /// <param name="dt">日付thisポインタ</param>
        /// <param name="format">出力フォーマット</param>
        /// <returns>日付を文字列に変換したもの</returns>
        public static string GetDisplayValue(this DateTime dt, string format = "yyyy/MM/dd") => dt.ToString(format);

        /// <summary>
        /// 日付の表示
        /// </summary>
        /// <param name="dt">日付thisポインタ</param>
        /// <param name="format">出力フォーマット</param>
        /// <returns>日付null なら null を、それ以外なら日付を文字列に変換したもの</returns>
        public static string GetDisplayValue(this DateTime? dt, string format = "yyyy/MM/dd") => dt.HasValue.Negate() ? null : dt.Value.GetDisplayValue(format);

        /// <summary>
        /// 指定した日付の月初を返す
        /// </summary>
        /// <param name="date">指定日</param>
        /// <returns>指定日の月初</returns>
        public static DateTime GetFirstDate(this DateTime date)
        {
            // The time part is dropped, and the Kind becomes Unspecified.
            return new DateTime(date.Year, date.Month, 1);
        }
    }
}
