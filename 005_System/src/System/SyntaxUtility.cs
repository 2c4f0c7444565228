using System;

namespace System
{
    /// <summary>
    /// 糖衣構文
    /// </summary>
    public static class SyntaxUtility
    {
        /// <summary>
        /// value を返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T Return<T>(T value) => value;

        /// <summary>
        /// null を返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T ReturnNull<T>() where T : class => null;

        /// <summary>
        /// null を返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T? ReturnNullOf<T>() where T : struct => null;

        /// <summary>
        /// Nullableの値に変換する。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T? AsNullable<T>(this T value) where T : struct => new T?(value);

        /// <summary>
        /// 例外をスローする
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static T Throw<T>(this Exception ex) => throw ex;


        /// <summary>
        /// Gives null both for a failed cast and for a null source.
        /// </summary>
        public static TResult As<TResult>(this object source) where TResult : class => source as TResult;
    }
}
