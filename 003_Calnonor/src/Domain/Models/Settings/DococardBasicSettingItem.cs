/*
 * Validates the inherited credentials for the command tool with a single rule requiring UserId,
 * run through the base Validate chain so a non-empty message is returned.
 */
using Calnonor.Validation;
using System;
using System.Collections.Generic;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// Dococard基本設定項目。
    /// </summary>
    public class DococardBasicSettingItem : BasicSettingItemAbstract
    {
        public override string Validate4CommandTool()
        {
            List<Func<string>> lst = new List<Func<string>>();
            // ユーザＩＤ
            lst.Add( () => RequiredValiator.Validate( this.UserId, "ログインID" ) );

            return Validate( lst );
        }
    }
}
