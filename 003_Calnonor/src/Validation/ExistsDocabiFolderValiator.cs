/*
 * Checks that a cabinet folder key names a folder that exists on the service, returning error text
 * that is empty on success. Both public overloads share the private check. One passes the caller's
 * bucket through so the data fetched by ExistTargetObjects comes back; the other starts with null.
 */
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Service;
using Calnonor.Domain.Models.Docab;

namespace Calnonor.Validation
{
    public static class ExistsDocabiFolderValiator
    {
        /// <summary>
        /// 検証を行います。
        /// </summary>
        public static string Validate(SettingItemAbstract setting, string key, ref DocabGetBucketResult bucket)
        {
            string result = string.Empty;
            Validate(setting, key, ref result, ref bucket);
            return result;
        }

        /// <summary>
        /// 検証を行います
        /// </summary>
        public static string Validate(SettingItemAbstract setting, string key)
        {
            DocabGetBucketResult bucket = null;
            string result = string.Empty;
            Validate(setting, key, ref result, ref bucket);
            return result;
        }

        private static bool Validate(SettingItemAbstract setting, string key, ref string message, ref DocabGetBucketResult bucket)
        {
            // 判定を判定させるための判定材料を取得する
            var basicItem = setting.As<ConfigSettingItem>().SettingBasicItem;
            // An empty key or "/" means no folder was chosen. This is accepted only when the
            // setting's basic item is a download; otherwise a fixed message is returned without
            // calling the service.
            if (key.IsEmpty() || key == @"/")
            {
                if (basicItem != null && basicItem.IsDownload)
                {
                    return true;
                } else {
                    message = @"有効などこキャビフォルダが指定されていません。";
                    return false;
                }
            }


            ConfigSettingService service = new ConfigSettingService(setting);
            var existsResult = service.ExistTargetObjects(setting, key, ref bucket);

            // A Forbidden error gets its own message; any other error passes the service's text
            // through.
            if (!existsResult.IsSuccess)
            {
                if (existsResult.ErrorData.ErrorCase == DocabErrorCase.Forbidden)
                {
                    message = @"指定されたどこキャビフォルダにアクセス出来ませんでした。";
                }
                else
                {
                    message = existsResult.ErrorData.ErrorMessage;
                }
            }
            else if (!existsResult.ExistsDocabFolder)
            {
                message = @"指定されたどこキャビフォルダが存在しませんでした。";
            }

            // The result relies on message starting empty, which both public overloads ensure.
            return message.IsEmpty();
        }
    }
}
