/*
 * Turns enum values into display text by finding the field named by the value's ToString() and
 * reading an attribute from it. GetDisplayName reads the DataAnnotations DisplayAttribute,
 * optionally resolving its Name through a resource type, and returns null whenever a step finds
 * nothing. DisplayName reads the nested DisplayNameAttribute instead; it falls back to the member
 * name, or to an empty string when the value has no field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Calnonor
{
    public static class EnumUtility
    {
        public static string GetDisplayName(this Enum e)
        {
            if( e == null ) return null;

            // type from the value
            var type = e.GetType();

            // Can't use generic extension method :-(
            var memInfo = type.GetField(e.ToString());

            // A value with no single named member finds no field here, so the method returns null.
            // Examples are (MyEnum)5 when no member equals 5, or a flags combination whose
            // ToString() is "A, B".
            if( memInfo == null ) return null;

            // Find display attr
            var attr = Attribute.GetCustomAttribute(memInfo, typeof(System.ComponentModel.DataAnnotations.DisplayAttribute))
                as System.ComponentModel.DataAnnotations.DisplayAttribute;
            if( attr == null ) return null;

            var name = attr.Name;

            // Look for ResourceType on the attr, use it if not null
            var resourceType = attr.ResourceType;
            if( resourceType != null )
            {
                // Have to reflectively get the value from the ResourceManager
                var resourceManager = new System.Resources.ResourceManager(resourceType);
                // ResourceManager uses the resource type's full name as its base name, and the
                // attribute's Name is looked up as a key. The looked-up text replaces Name, and a
                // key with no entry gives null.
                name = resourceManager.GetString(name);
            }
            return name;
        }

        public static IEnumerable<TEnum> GetValues<TEnum>() =>
            Enum.GetValues(typeof(TEnum)).Cast<TEnum>();




        /// <summary>
        /// DisplayNameArrtibuteが付加された項目の名称を文字列に表示する。
        /// </summary>
        /// <param name="self">対象の列挙型</param>
        /// <returns>表示名</returns>
        /// <remarks>
        /// [使用例]public enum Gender
        ///         {
        ///         [EnumUtility.DisplayName("男性")]
        ///         Man,
        ///         [EnumUtility.DisplayName("女性")]
        ///         Woman,
        ///         }
        /// </remarks>
        public static string DisplayName(this Enum self)
        {
            if (self == null)
            {
                return string.Empty;
            }

            var field = self.GetType().GetField(self.ToString());

            if (field == null)
            {
                return string.Empty;
            }

            // Filters on the nested attribute type, so a plain
            // System.ComponentModel.DisplayNameAttribute on the member is not found. With no match
            // the member name is returned, so an unmarked Gender.Man shows as "Man".
            var attr = field.GetCustomAttributes(DisplayNameAttributeType, inherit: false)
                            .DefaultIfEmpty()
                            .FirstOrDefault() as DisplayNameAttribute;
            if (attr == null)
            {
                return self.ToString();
            }
            return attr.DisplayName;
        }

        private static readonly Type DisplayNameAttributeType = typeof(DisplayNameAttribute);

        [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
        public sealed class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
        {

            public DisplayNameAttribute(string displayName) : base(displayName) { }

            public override string DisplayName
            {
                get { return base.DisplayName; }
            }

        }

    }
}
