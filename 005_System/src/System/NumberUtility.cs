using System;
using System.Collections.Generic;

namespace System
{
    /// <summary>
    /// Helpers that repeat an action a given number of times.
    /// </summary>
    public static class NumberUtility
    {
        /// <summary>
        /// 指定した回数だけ、アクションを実行します
        /// </summary>
        ///  <remarks>
        ///     5.Times(() => Console.WriteLine("こんにちは"));
        ///
        ///     とすると
        ///
        ///     こんにちは
        ///     こんにちは
        ///     こんにちは
        ///     こんにちは
        ///     こんにちは
        ///
        ///     が5回出力される。
        /// </remarks>
        /// <param name="time">実行回数</param>
        /// <param name="action">アクション</param>
        public static void Times(this int time, Action action)
        {
            // A count of zero runs nothing. The "{0}" in the message is never filled in.
            if (time < 0)
            {
                throw new ArgumentException("指定された回数[{0}]が負数です。");
            }

            // The action runs right away, in the calling thread.
            for (var i = 0; i < time; i++)
            {
                action();
            }
        }

        /// <summary>
        /// 指定した回数だけ、アクションを実行します
        /// </summary>
        ///  <remarks>
        ///     5.Times(loopcount => Console.WriteLine($"{loopcount+1:)指定回数繰り返し処理};
        ///
        ///     とすると
        ///
        ///     1)指定回数繰り返し処理
        ///     2)指定回数繰り返し処理
        ///     3)指定回数繰り返し処理
        ///     4)指定回数繰り返し処理
        ///     5)指定回数繰り返し処理
        ///
        ///     が出力される。
        /// </remarks>
        /// <param name="time">実行回数</param>
        /// <param name="action">アクション</param>
        public static void Times(this int time, Action<int> action)
        {
            if (time < 0)
            {
                throw new ArgumentException("指定された回数[{0}]が負数です。");
            }

            for (var i = 0; i < time; i++)
            {
                // The index passed in starts at 0, so 5.Times gives 0 to 4.
                action(i);
            }
        }

        /// <summary>
        /// 指定した回数だけ、アクションを実行します
        /// </summary>
        /// <typeparam name="T">実行は結果の戻り値</typeparam>
        /// <param name="time">実行回数</param>
        /// <param name="action">アクション</param>
        /// <returns>指定回数繰り返し実行した結果</returns>
        /// <remarks>
        /// 例1）
        /// var num = 0;
        /// var enumerable = 5.Times(() => num++);
        ///
        /// とすると、enumerableには
        /// 0 1 2 3 4
        /// が格納される。
        ///
        /// 例2)
        /// enumerable = 5.Times(() => Console.ReadLine());
        ///
        /// とすると
        /// コンソールからの入力が5回行われ、
        /// enumerableには
        /// 入力された5つの文字列が格納される
        /// </remarks>
        public static IEnumerable<T> Times<T>(this int time, Func<T> func)
        {
            // This is an iterator, so neither the check nor func runs until the result is
            // enumerated, and every new enumeration calls func time times again.
            if (time < 0)
            {
                throw new ArgumentException("指定された回数[{0}]が負数です。");
            }

            var i = 0;
            while (i < time)
            {
                yield return func();
                i++;
            }
        }

        /// <summary>
        /// 指定した回数だけ、アクションを実行します
        /// </summary>
        /// <typeparam name="T">実行は結果の戻り値</typeparam>
        /// <param name="time">実行回数</param>
        /// <param name="action">アクション</param>
        /// <returns>指定回数繰り返し実行した結果</returns>
        /// <remarks>
        /// 例1）
        /// var enumerable = 5.Times((loopcount) => $"index[{loopcount}]を表示しています。");
        ///
        /// とすると、enumerableには
        /// index[0を表示しています。 index[1を表示しています。 index[2を表示しています。 index[3を表示しています。 index[4を表示しています。
        /// が格納される。
        /// </remarks>
        public static IEnumerable<T> Times<T>(this int time, Func<int, T> func)
        {
            // Deferred like the Func<T> overload. Exceptions, including the negative-count check,
            // appear at enumeration, not at the call.
            if (time < 0)
            {
                throw new ArgumentException("指定された回数[{0}]が負数です。");
            }

            var i = 0;
            while (i < time)
            {
                yield return func(i);
                i++;
            }
        }
    }
}
