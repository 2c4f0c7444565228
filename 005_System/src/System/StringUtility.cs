using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System
{
    /// <summary>
    /// String and StringBuilder helpers.
    /// </summary>
    public static class StringUtility
    {
        /// <summary>
        /// null の時は空の文字列を、それ以外の場合は自身の ToString() の結果を返す。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="self"></param>
        /// <returns></returns>
        public static string DefaultString<T>(this T self)
            => self == null ? string.Empty : self.ToString();

        /// <summary>
        /// 表示上のバイト数の取算出(一般的なSHIFT-JIS表示の場合)
        /// </summary>
        /// <param name="self">文字列</param>
        /// <returns>表示上のバイト数</returns>
        public static int GetByteCount(this string self)
            => self.GetByteCount(ShiftJISEncoding);

        /// <summary>
        /// 表示上のバイト数を確認する。
        /// </summary>
        /// <param name="self">文字列</param>
        /// <return>表示上のバイト数</return>
        public static int GetByteCount(this string self, System.Text.Encoding encoding)
            => encoding.GetByteCount(self.DefaultString());


        /// <summary>
        /// シフトJIS
        /// </summary>
        private static readonly System.Text.Encoding ShiftJISEncoding = System.Text.Encoding.GetEncoding("Shift_JIS");

        /// <summary>
        /// 文字列からStringBuilderを作る
        /// </summary>
        /// <param name="str">文字列</param>
        /// <returns>文字列から作ったStringBuilder</returns>
        public static StringBuilder AsBuilder(this string str)
            => new StringBuilder(str);

        #region AppendValues
        /// <summary>
        /// StringBuilder.Append を行う。IEnumerable&lt;string&gt; 型の拡張メソッド。
        /// </summary>
        /// <param name="builder">StringBuilder</param>
        /// <param name="values">文字列</param>
        /// <returns>StringBuilder</returns>
        public static StringBuilder AppendValues<T>(this StringBuilder builder, IEnumerable<T> values)
            => values.Aggregate(builder, (acc, v) => acc.Append(v));
        #endregion

        #region AppendIf
        /// <summary>
        /// 指定条件に従って文字列を連結する。
        /// </summary>
        /// <param name="builder">文字列を連結するStringBuilder</param>
        /// <param name="predicate">文字列連結を行う際の条件指定</param>
        /// <param name="values">StringBuilderに連結する文字列</param>
        /// <returns>文字列連結したStringBuilder</returns>
        public static StringBuilder AppendIf(this StringBuilder builder, bool predicate,
                                             params string[] values)
            => predicate ? builder.AppendValues(values) : builder;
        #endregion

        #region AppendLine**
        /// <summary>
        /// 指定条件に従って文字を連結して改行する。
        /// </summary>
        /// <param name="builder">文字列を連結するStringBuilder</param>
        /// <param name="predicate">文字列連結を行う際の条件指定</param>
        /// <param name="values">StringBuilderに連結する文字列</param>
        /// <returns>文字列連結したStringBuilder</returns>
        public static StringBuilder AppendLineIf(this StringBuilder builder, bool predicate,
                                                 params string[] values)
            => predicate ? builder.AppendValues(values).AppendLine() : builder;

        /// <summary>
        /// StringBuilder.Append を行う。
        /// </summary>
        /// <param name="builder">StringBuilder</param>
        /// <param name="values">文字列</param>
        /// <returns>StringBuilder</returns>
        public static StringBuilder AppendLineValues<T>(this StringBuilder builder, IEnumerable<T> values)
            => values.Aggregate(builder, (acc, v) => acc.AppendLine(v.ToSafeString()));
        #endregion


        /// <summary>
        /// 渡されたオブジェクトの ToString() メソッドを呼び出した結果の文字列を返す。 但し、渡されたオブジェクトがnullの場合は、空の文字列を返す。
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>渡されたオブジェクトが null の場合は空文字を、それ以外の場合はToString()メソッドを呼び出した結果の文字列を返す。</returns>
        public static string ToSafeString(this object obj)
            => obj == null ? string.Empty : obj.ToString();
    }
}
