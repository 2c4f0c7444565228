/*
 * Extension helpers for sequences. They cover emptiness tests that treat null as empty, sorts
 * whose direction comes from a bool, conditional filtering, and per-item actions. The sort and
 * filter helpers only choose which System.Linq operator to call and return its deferred result,
 * while ForEach and ForEachWithIndex enumerate at once. Null sources are tolerated by IsEmpty,
 * IsNotEmpty and the ForEach pair. The sort helpers reject them, and WhereIf passes them through
 * when it is switched off.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace System.Collections.Generic
{
    public static class CollectionUtility
    {
        /// <summary>
        /// 空かどうかを確認する。
        /// </summary>
        /// <typeparam name="T">対象IEnumerables</typeparam>
        /// <param name="values">Empty判定するIEnumerables</param>
        /// <returns>判定結果</returns>
        public static bool IsNotEmpty<T>(this IEnumerable<T> self) => self != null && self.Any();

        /// <summary>
        /// 空かどうかを確認する。
        /// </summary>
        /// <typeparam name="T">対象IEnumerables</typeparam>
        /// <param name="values">Empty判定するIEnumerables</param>
        /// <returns>判定結果</returns>
        public static bool IsEmpty<T>(this IEnumerable<T> self) => !self.IsNotEmpty();

        /// <summary>
        /// ソート。System.Linq.Enumerable.Orderbyに独自の測は追加拡張のみ
        /// asc: 昇順かどうか
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="self"></param>
        /// <param name="keySelector"></param>
        /// <param name="asc"></param>
        /// <returns></returns>
        public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> self,
                                                                         Func<TSource, TKey> keySelector,
                                                                         bool asc)
        {
            if (self == null || keySelector == null) throw new ArgumentNullException($"{nameof(self)} または {nameof(keySelector)} が null です。");

            // Neither call passes an asc argument, so none of this class's OrderBy overloads can
            // bind, and both resolve to System.Linq.Enumerable. Giving asc a default value would
            // turn them into self-recursion.
            return asc ? self.OrderBy(keySelector) : self.OrderByDescending(keySelector);
        }

        /// <summary>
        /// 指定した Func に従って比較に IComparer を使用して、 順序付けられた# を作成する
        /// </summary>
        /// <typeparam name="TSource">self要素の型</typeparam>
        /// <typeparam name="TKey">基準用KeyりフェレンスのIComparer</typeparam>
        /// <param name="self">ソートしたいオブジェクト</param>
        /// <param name="keySelector">key触発に使うキー</param>
        /// <param name="comparer">比較に使いたいInterface</param>
        /// <param name="asc">昇順かどうか</param>
        /// <returns>ソートされたIOrderedEnumerableオブジェクト</returns>
        public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> self,
                                                                         Func<TSource, TKey> keySelector,
                                                                         IComparer<TKey> comparer,
                                                                         bool asc)
        {
            if (self == null || keySelector == null) throw new ArgumentNullException($"{nameof(self)} または {nameof(keySelector)} が null です。");

            // A null comparer is allowed and makes Enumerable fall back to Comparer<TKey>.Default;
            // only self and keySelector are checked.
            return asc ? self.OrderBy(keySelector, comparer) : self.OrderByDescending(keySelector, comparer);
        }

        /// <summary>
        /// 指定した Func に従ってさらに順序付けを行う。 さらに比較に IComparer を使用する。
        /// </summary>
        /// <typeparam name="TSource">self要素の型</typeparam>
        /// <typeparam name="TKey">基準用KeyりフェレンスのIComparer</typeparam>
        /// <param name="self">ソートIOrderedEnumerableオブジェクト</param>
        /// <param name="keySelector">key触発に使うキー</param>
        /// <param name="comparer">比較に使いたいInterface</param>
        /// <param name="asc">昇順かどうか</param>
        /// <returns>ソートされたIOrderedEnumerableオブジェクト</returns>
        public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey>(this IOrderedEnumerable<TSource> self,
                                                                        Func<TSource, TKey> keySelector,
                                                                        bool asc)
        {
            if (self == null || keySelector == null) throw new ArgumentNullException($"{nameof(self)} または {nameof(keySelector)} が null です。");

            // Must follow an ordering call. For example, OrderBy(p => p.Age, true).ThenBy(p =>
            // p.Name, false) sorts by age ascending and breaks ties by name descending.
            return asc ? self.ThenBy(keySelector) : self.ThenByDescending(keySelector);
        }

        /// <summary>
        /// 指定した Func に従ってさらに順序付けを行う。 さらに比較に IComparer を使用する。
        /// </summary>
        /// <typeparam name="TSource">self要素の型</typeparam>
        /// <typeparam name="TKey">基準用KeyりフェレンスのIComparer</typeparam>
        /// <param name="self">ソートIOrderedEnumerableオブジェクト</param>
        /// <param name="keySelector">key触発に使うキー</param>
        /// <param name="comparer">比較に使いたいInterface</param>
        /// <param name="asc">昇順かどうか</param>
        /// <returns>ソートされたIOrderedEnumerableオブジェクト</returns>
        public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey>(this IOrderedEnumerable<TSource> self,
                                                                        Func<TSource, TKey> keySelector,
                                                                        IComparer<TKey> comparer,
                                                                        bool asc)
        {
            if (self == null || keySelector == null) throw new ArgumentNullException($"{nameof(self)} または {nameof(keySelector)} が null です。");

            // Same as the previous ThenBy with the comparer passed through; a null comparer gives
            // the default ordering.
            return asc ? self.ThenBy(keySelector, comparer) : self.ThenByDescending(keySelector, comparer);
        }

        /// <summary>
        /// 入力参照値がIEnumerable&lt;TSource>であるかを判定して処理を行う拡張メソッドです。
        /// IEnumerable&lt;IEnumerable&lt;TSource>&gt;内のTSource要素をFuncで指定された条件で選択。
        /// </summary>
        /// <typeparam name="T">要素。</typeparam>
        /// <param name="isUse">Where句を使うか</param>
        /// <param name="predicate">条件式。</param>
        public static IEnumerable<T> WhereIf<T>(
            this IEnumerable<T> self, bool isUse, Func<T, bool> predicate)
        {
            // When switched off, the source comes back untouched, even if null, and predicate is
            // never called. When on, Where defers filtering until enumeration.
            if (!isUse) return self;

            return self.Where(predicate);
                
        }

        /// <summary>
        /// 入力参照値がIEnumerable&lt;TSource>であるかを判定して処理を行う拡張メソッドです。
        /// IEnumerable&lt;IEnumerable&lt;TSource>&gt;内のTSource要素をFuncで指定された条件で選択。
        /// </summary>
        /// <typeparam name="T">要素。</typeparam>
        /// <param name="isUse">Where句を使うか</param>
        /// <param name="predicate">条件式。</param>
        public static IEnumerable<T> WhereIf<T>(
            this IEnumerable<T> self, bool isUse, Func<T, int, bool> predicate)
        {
            if (!isUse) return self;

            // The int argument of predicate is the element's zero-based position in the source.
            return self.Where(predicate);
        }

        /// <summary>
        /// IEnumerableの拡張メソッド。行単位で処理をする。
        /// </summary>
        /// <param name="self">基礎となるIEnumerable</param>
        /// <param name="action">実施したい処理</param>
        public static void ForEach<T>(this IEnumerable<T> self, Action<T> action)
        {
            // action is checked before self, so a null action throws even when the source is null
            // or empty; a null source then runs nothing.
            if (action == null) throw new ArgumentNullException($"{nameof(action)} が null です。");

            foreach (var item in self ?? Enumerable.Empty<T>())
            {
                // Items are handled in enumeration order, and an exception from action stops the
                // loop, leaving later items unprocessed.
                action(item);
            }
        }

        /// <summary>
        /// 実施したい処理にインデックスも渡せる
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="self"></param>
        /// <param name="action"></param>
        public static void ForEachWithIndex<T>(this IEnumerable<T> self, Action<T, int> action)
        {
            if (action == null) throw new ArgumentNullException($"{nameof(action)} が null です。");

            // Indexes count from 0 in enumeration order, so ["a", "b"] calls action("a", 0) and
            // then action("b", 1).
            var acts = (self ?? Enumerable.Empty<T>()).Select((Item, Index) => new { Item, Index });

            foreach (var item in acts)
            {
                action(item.Item, item.Index);
            }
        }
    }
}
