using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace System.Linq
{
    /// <summary>
    /// LINQ helpers.
    /// </summary>
    public static class EnumerableUtility
    {
        /// <summary>
        /// nullをIEnumerable&lt;T&gt;にしたい時に使うLINQ拡張メソッド。
        /// </summary>
        /// <typeparam name="T">条件を満たすための比較対象</typeparam>
        /// <param name="source">元要素</param>
        /// <returns>null or Empty の時は空のList,それ以外はnullじゃない時はそのデータを返す</returns>
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source) =>
            // こんな感じで判定するだけ。
            source ?? Enumerable.Empty<T>();



        /// <summary>
        /// IEnumerable&lt;KeyValuePair&lt;TSource, KeyValuePair&gt; から TSource > オブジェクトを選択して TSource, TValue] を要素とする Dictionaryを作成する
        /// </summary>
        /// <typeparam name="TKey">Key</typeparam>
        /// <typeparam name="TValues">Value</typeparam>
        /// <param name="source">基点のIEnumerable&lt;KeyValuePair&lt;TKey, TValue&gt;&gt;</param>
        /// <returns>[TKey, TValue] を要素とする Dictionary</returns>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(
                                                this IEnumerable<KeyValuePair<TKey, TValue>> source) =>
            source.ToDictionary((kvp) => kvp.Key,
                                (kvp) => kvp.Value);
     


        /// <summary>
        /// ソース中に指定した条件に従って最初に来るオブジェクトを選択する。 指定された条件を満たしていない場合は、ソース中の最初のオブジェクトを選択する。
        /// </summary>
        /// <typeparam name="T">ソース中に含まれるオブジェクト型</typeparam>
        /// <param name="source">ソース</param>
        /// <param name="filter">条件</param>
        /// <returns>ソース中から抽出された値</returns>
        public static T PredicatedFirstOrFirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var returnValue = default(T);
            // The source is materialized once, so the predicate runs at most once per element, in
            // order.
            var array = source.ToArray();
            for (var i = 0; i < array.Length; i ++)
            {
                var element = array[i];
                if (predicate(element))
                {
                    returnValue = element;
                    break;
                }
                // The first element is remembered in case nothing matches. A later match
                // overwrites it.
                if (i == 0)
                {
                    returnValue = element;
                }
            }

            return returnValue;
        }
    }
}
