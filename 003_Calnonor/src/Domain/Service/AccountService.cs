/*
 * Checks whether an account is valid through a remote bucket query or a card-service query, and
 * saves or loads notice settings as XML. ChkAccount contacts the service only when the caller
 * passes no bucket. If the service reports a not-registered device, ChkAccount registers the
 * device instead of returning the error. WriteXml and ReadXml use the same file under the common
 * application data folder, so one reads what the other wrote.
 */
using System;
using System.IO;

using Calnonor.Domain.Models.Dococard;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.IO;
using Calnonor.Domain.Repositories.Net;
using Calnonor.Utilities.Common;

namespace Calnonor.Domain.Service
{
    public class AccountService
    {
        public bool ChkAccount(SettingItemAbstract setting, ref String errorMessage, ref DocabGetBucketResult bucket)
        {


            DocabOperator docabOperator = DocabOperator.GetInstance();

            // 有効アカウントチェック送付
            if (bucket == null)
            {
                bucket = docabOperator.GetBucketData(setting);

                if (!bucket.IsSuccess)
                {
                    // 有効アカウントチェックに失敗し、かつ未登録エラーの場合はデバイスの自動登録を行う
                    if (bucket.ErrorData.ErrorCase == DocabErrorCase.NotRegisteredDevice)
                    {
                        DeviceAuthenticationService deviceService = new DeviceAuthenticationService();
                        // If registration fails, the method returns false without setting
                        // errorMessage.
                        if (!deviceService.RegisterDeviceInfo(setting.As<RegularlySettingItem>()))
                        {
                            return false;
                        }

                        errorMessage = string.Empty;

                        // This returns true after registration while bucket still holds the failed
                        // result, so callers that read bucket.IsSuccess will see false.
                        return true;
                    }

                    errorMessage = bucket.ErrorData.ErrorMessage;
                }
            }
            return bucket.IsSuccess;
        }

        public string ChkAccount4Dococard(SettingItemAbstract setting)
        {
            // 有効アカウントチェック送付

            BizcardsOperator bizcardsOperator = BizcardsOperator.GetInstance();
            DococardGetResult cards = bizcardsOperator.GetCardsFunctionResource(setting);
            if (!cards.IsSuccess)
            {
                // An empty string means the card query succeeded; otherwise the card service's
                // error text is returned.
                return cards.ErrorData.ErrorMessage;
            }
            return string.Empty;
        }

        public void WriteXml(NoticeSettingItem setting)
        {
            string path = Path.Combine(SettingPathsStorageLocation.CommonAppDataPath, "NoticeDataSettings");
            XmlReadWriter<NoticeSettingItem>.WriteXml(setting, path, true);
        }


        public NoticeSettingItem ReadXml()
        {
            return XmlReadWriter<NoticeSettingItem>.ReadXml(Path.Combine(SettingPathsStorageLocation.CommonAppDataPath, "NoticeDataSettings"));
        }
    }
}
