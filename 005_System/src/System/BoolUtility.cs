/*
 * Converts between bool and its 1/0 byte form, and renders bools as text chosen by a
 * BooleanDisplayType member. The static constructor reads each member's BooleanDisplayAttribute
 * once into DisplayCache, and GetDisplayValue then picks that attribute's TrueValue or FalseValue.
 * Both members shown set only TrueValue, so false renders as null. For example, true with
 * CompletedOnlyIf gives "済".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System
{
    public static class BoolUtility
    {
        public const byte True = 1;
        public const byte False = 0;

        public enum BooleanDisplayType
        {
            [BooleanDisplay(TrueValue = "○")]
            CircleOnlyIf = 0,

            [BooleanDisplay(TrueValue = "済")]
            CompletedOnlyIf = 1,

        }

        private static readonly Dictionary<BooleanDisplayType, BooleanDisplayAttribute> DisplayCache;
        static BoolUtility()
        {
            var type = typeof(BooleanDisplayType);

            // Keeping only fields typed as the enum excludes the value__ instance field. Each
            // attribute is paired with its member's value, and the lookup keeps only
            // BooleanDisplayAttribute entries. A member without that attribute is absent from the
            // dictionary, so a later lookup for it throws KeyNotFoundException.
            DisplayCache = type.GetFields()
                .Where(fi => fi.FieldType == type)
                .SelectMany(fi => fi.GetCustomAttributes(false), (FieldInfo fi, object Attribute) => new { DisplayType = (BooleanDisplayType)fi.GetValue(null), Attribute })
                .ToLookup(a => a.Attribute.GetType())[typeof(BooleanDisplayAttribute)]
                .ToDictionary(a => a.DisplayType, a => (BooleanDisplayAttribute)a.Attribute);
        }

        /// <summary>
        /// Boolean値を文字列に変換する
        /// </summary>
        /// <param name="b">BooleanプロパティのThisポインタ</param>
        /// <param name="displayType">Boolean表示種類</param>
        /// <returns>表示文字列</returns>
        public static string GetDisplayValue(this bool b, BooleanDisplayType displayType) => b ?
            displayType.GetTrueValue() :
            displayType.GetFalseValue();

        /// <summary>
        /// 否定
        /// </summary>
        /// <param name="b">Booleanプロパティのインスタンス</param>
        /// <returns>not [引数b]</returns>
        public static bool Negate(this bool b) => !b;

        /// <summary>
        /// 0以外の値をtrue、0をfalseに変換する。
        /// </summary>
        /// <param name="n">0or1の値</param>
        /// <returns>Boolean値</returns>
        public static bool ToBool(this byte n)
        {
            // Any non-zero byte counts as true, so 2 and 255 both give true; ToByte only produces
            // 1 or 0.
            return (n != 0);
        }

        /// <summary>
        /// trueならば1を、falseならば0を返す。
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static byte ToByte(this bool b)
        {
            return b ? True : False;
        }

        private static string GetTrueValue(this BooleanDisplayType type) => DisplayCache[type].TrueValue;
        private static string GetFalseValue(this BooleanDisplayType type) => DisplayCache[type].FalseValue;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class BooleanDisplayAttribute : Attribute
    {
        public string TrueValue { get; set; }
        public string FalseValue { get; set; }
    }
}
