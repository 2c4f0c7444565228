/*
 * Wraps one value, null included, in a lazily yielded single-element sequence, so a lone item can
 * feed code expecting IEnumerable.
 */
using System.Collections.Generic;

namespace System
{
    public static class EnumerableUtility
    {
        /// <summary>
        /// 要素数が1のIEnumerable<T>を返します。
        /// </summary>
        /// <typeparam name="T">Tの型。</typeparam>
        /// <param name="source">要素。</param>
        public static IEnumerable<T> ToEnumerable<T>(
            this T source)
        {
            yield return source;
        }
    }
}
