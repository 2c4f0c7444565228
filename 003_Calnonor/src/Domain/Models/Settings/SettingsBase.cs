/*
 * Base for settings models. Validate4CommandTool reports no error by default, and Validate runs
 * deferred checks in list order, stopping at the first non-empty message. An empty list yields an
 * empty string.
 */
using System;
using System.Collections.Generic;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// 設定値モデル基底クラス。
    /// </summary>
    public abstract class SettingsBase
    {
        public virtual string Validate4CommandTool()
        {
            return string.Empty;
        }
        protected virtual string Validate( List<Func<string>> lst )
        {
            string result = string.Empty;
            foreach ( Func<string> fm in lst )
            {
                result = fm();
                if ( result.IsNotEmpty() )
                {
                    break;
                }
            }
            return result;
        }
    }
}
