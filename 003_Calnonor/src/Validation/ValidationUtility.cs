/*
 * Folds lists of validator delegates into a single error message, where an empty string means
 * valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calnonor.Validation
{
    public static class ValidationUtility
    {
        /// <summary>
        /// エラーメッセージの初期値を作成する。
        /// </summary>
        /// <param name="displayName">表示名</param>
        /// <returns></returns>
        public static string BuildDefaultErrorMessage(string displayName)
        {
            return string.Format(Domain.Properties.Resources.ErrorMessageDefaultTemplate, displayName);
        }


        /// <summary>
        /// 各バリデーションの結果を集約し、有効であるか判定する。
        /// バリデーション結果が有効と判定された場合は空文字を返却、
        /// 無効と判定された場合エラーメッセージをセットして返却する。
        /// </summary>
        /// <param name="validators">バリデーション集</param>
        /// <param name="displayName">表示名</param>
        /// <returns>エラーメッセージ(空文字はエラーなしを意味する)</returns>
        internal static string ValidationResult(this List<Func<bool>> validators, string displayName)
        {
            // Any stops at the first delegate that returns false, so later checks do not run, and
            // the same generic message is returned whichever check failed.
            return validators.Any(v => !v()) ? BuildDefaultErrorMessage(displayName) : string.Empty;
        }

        internal static string ValidationResult(this List<Func<string>> validators)
        {
            // Deferred evaluation runs the delegates in list order only until the first non-empty
            // message, which is returned; an empty list, or one where every delegate passes, gives
            // an empty string.
            return validators.Select(v => v()).Where(s => !string.IsNullOrEmpty(s)).FirstOrDefault() ?? string.Empty;
        }
    }
}
