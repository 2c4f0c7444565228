/*
 * Checks an account setting against the service and reports the result as a bool, with any error
 * text returned through a ref message. The public entry points choose a path from the Config
 * singleton flags. The cabinet path calls AccountService.ChkAccount, which can also hand back
 * bucket data, and on success stores the setting through WriteXml. The card path asks
 * ChkAccount4Dococard for an error string and treats an empty one as success. The GUI overload
 * always takes the cabinet path, whatever the flags say.
 */
using System;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Service;

namespace Calnonor.Validation
{
    public static class AccountValidator
    {
        /// <summary>
        /// displayName is ignored and the call is forwarded to the two-argument overload, so the
        /// Config flags decide the path.
        /// </summary>
        [Obsolete("displayName は利用しないので<c>Validate(setting, ref message)</c>を利用する")]
        public static bool Validate(SettingItemAbstract setting, string displayName, ref string message)
        {
            return Validate(setting, ref message);
        }

        /// <summary>
        /// アカウントの検証を行います。コンピュータ版
        /// </summary>
        public static bool Validate(SettingItemAbstract setting, ref string message)
        {
            // The flags are tested in this order, so when a cabinet flag and UseDococard are both
            // set, the cabinet check wins; with no flag set the call throws
            // NotImplementedException.
            if (Config.GetInstance().UseCopyTool || Config.GetInstance().UsePrivateCabinet)
            {
                return Validate4Cabinet(setting, ref message);

            }
            else if (Config.GetInstance().UseDococard)
            {
                return Validate4Bizcard(setting, ref message);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// アカウントの検証を行います。GUI版
        /// </summary>
        /// <param name="bucket">取得したbucket情報</param>
        public static bool Validate(SettingItemAbstract setting, string displayName, ref string message, ref DocabGetBucketResult bucket)
        {
            // displayName is not passed on, and bucket receives whatever ChkAccount assigns to it.
            return Validate4Cabinet(setting, ref message, ref bucket);
        }

        /// <summary>
        /// ユーザ認証を行い、成功すればバケット情報を取得する。
        /// </summary>
        private static bool Validate4Cabinet(SettingItemAbstract setting, ref string message)
        {
            // bucket starts as null so that callers which do not need bucket data can share the
            // ref overload.
            DocabGetBucketResult bucket = null;
            return Validate4Cabinet(setting, ref message, ref bucket);
        }

        /// <summary>
        /// ユーザ認証を行い、成功すればバケット情報を取得する。
        /// </summary>
        private static bool Validate4Cabinet(SettingItemAbstract setting, ref string message, ref DocabGetBucketResult bucket)
        {
            AccountService svc = new AccountService();
            bool ret = svc.ChkAccount(setting, ref message, ref bucket);

            if (ret)
            {
                // A failure while saving the setting is only written to the console and does not
                // change ret, so a verified account still returns true.
                try
                {
                    NoticeSettingItem holdItem = new NoticeSettingItem(setting);
                    svc.WriteXml(holdItem);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            return ret;
        }

        /// <summary>
        /// アカウントの検証を行います。どこバケ現場版
        /// </summary>
        private static string Validate4Bizcard(SettingItemAbstract setting)
        {
            string ret = string.Empty;
            Validate4Bizcard(setting, ref ret);
            return ret;
        }

        /// <summary>
        /// アカウントの検証を行います。どこバケ現場版
        /// </summary>
        private static bool Validate4Bizcard(SettingItemAbstract setting, ref string message)
        {
            AccountService svc = new AccountService();
            // Success is judged only by the returned text: an empty message means the account
            // passed.
            message = svc.ChkAccount4Dococard(setting);
            return message.IsEmpty();
        }
    }
}
