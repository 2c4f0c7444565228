/*
 * Typed wrapper over a private enum that offers three fixed rule-set instances. Equality, hashing
 * and ToString all work on the wrapped enum value, and DisplayName returns the attribute text
 * attached to each member. The constructor is private, so these static fields are the only named
 * values. However, default(RuleSetNames) wraps the enum's first member and therefore equals
 * RegularlyUploadSettings.
 */
using System;

namespace Calnonor.Validation
{
    public struct RuleSetNames : IEquatable<RuleSetNames>
    {
        public static readonly RuleSetNames RegularlyUploadSettings = new RuleSetNames(RuleSetNamesEnum.RegularlyUploadSettings);
        public static readonly RuleSetNames ConfigSettings = new RuleSetNames(RuleSetNamesEnum.ConfigSettings);
        public static readonly RuleSetNames DococardSettings = new RuleSetNames(RuleSetNamesEnum.DococardSettings);

        private readonly RuleSetNamesEnum value;

        private enum RuleSetNamesEnum { 
            [EnumUtility.DisplayName("定期アップロード処理")]
            RegularlyUploadSettings,
            [EnumUtility.DisplayName("パラメータ設定ツール処理")]
            ConfigSettings, 
            [EnumUtility.DisplayName("名刺情報取得ツール処理")]
            DococardSettings
        }


        private RuleSetNames(RuleSetNamesEnum e)
        {
            this.value = e;
        }

        private RuleSetNamesEnum Value { get { return this.value; } }


        public static bool operator ==(RuleSetNames a,RuleSetNames b)
        {
            return a.value == b.value;
        }

        public static bool operator !=(RuleSetNames a,RuleSetNames b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public bool Equals(RuleSetNames other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            // Null and boxed values of other types return false here, before the unboxing cast
            // could throw.
            if (!(obj is RuleSetNames))
            {
                return false;
            }
            RuleSetNames other = (RuleSetNames)obj;
            return this.Equals(other);
        }

        public override string ToString()
        {
            // This gives the enum member name, such as "ConfigSettings", not the attribute text,
            // which DisplayName returns.
            return this.value.ToString();
        }

        public string DisplayName()
        {
            return EnumUtility.DisplayName(this.value);
        }
    }
}
