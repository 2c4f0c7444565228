/*
 * Each member forwards to a framework method or to CollectionUtility and SyntaxUtility, so these
 * extensions add no logic of their own.
 */
using System;
using System.Collections.Generic;

namespace Calnonor
{
    /// <summary>
    /// Calnonor配下のコードから using なしで参照できる拡張メソッド。System の各ユーティリティへ委譲する。
    /// </summary>
    public static class SyntaxExtensions
    {
        /// <summary>null または空文字の場合はtrue</summary>
        public static bool IsEmpty(this string self) => string.IsNullOrEmpty(self);

        /// <summary>null でも空文字でもない場合はtrue</summary>
        public static bool IsNotEmpty(this string self) => !string.IsNullOrEmpty(self);

        /// <summary>string.Format の拡張メソッド形式</summary>
        public static string FormatString(this string self, params object[] args) => string.Format(self, args);

        /// <summary>
        /// A string is also an IEnumerable&lt;char&gt;, but for a receiver typed as string the
        /// string overload is the closer match and wins.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> self) => CollectionUtility.IsEmpty(self);

        public static void ForEach<T>(this IEnumerable<T> self, Action<T> action) => CollectionUtility.ForEach(self, action);

        /// <summary>
        /// The class constraint limits TResult to reference types.
        /// </summary>
        public static TResult As<TResult>(this object source) where TResult : class => SyntaxUtility.As<TResult>(source);
    }
}
