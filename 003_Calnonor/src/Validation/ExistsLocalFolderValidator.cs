/*
 * Checks a local folder chosen as an upload source or download destination, returning error text
 * that is empty when the folder is acceptable. The steps run in this order: required check,
 * existence, disallowed name, hidden attribute, then a file listing that forces access errors. The
 * first problem found is reported using the label.
 */
using System;
using System.IO;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Settings;

namespace Calnonor.Validation
{
    public static class ExistsLocalFolderValidator
    {
        /// <summary>
        /// 検証を行います。
        /// </summary>
        public static string Validate(SettingItemAbstract setting, string path)
        {
            var item = setting.BasicItem.As<ConfigBasicSettingItem>();

            return Validate(item.IsUplodad, path);
        }

        public static string Validate(bool isupload, string path, string displayName = "")
        {
            string result = string.Empty;

            // An explicit displayName wins; otherwise the label follows the upload or download
            // direction.
            string data = displayName.IsNotEmpty() ? displayName : isupload ? @"アップロード元" : @"ダウンロード先";
            try
            {
                result = RequiredValiator.Validate(path, data);

                if (result.IsNotEmpty())
                {
                    return result;
                }

                var dir = new DirectoryInfo(path);
                if (!dir.Exists)
                {
                    // A missing folder is an error only for uploads. For downloads, result still
                    // holds the empty required-check result, so a missing destination passes and
                    // the later checks are skipped.
                    if (isupload)
                    {
                        result = string.Format("{0}に指定されたディレクトリが存在しないため、選択できません。", data);
                    }
                    return result;
                }

                if (Config.GetInstance().ContainsDisallowFolderNames(dir.Name))
                {
                    var msg = string.Format("{0}に指定されたフォルダは登録できないフォルダのため、選択できません。", data);
                    return msg;
                }

                if ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    var msg = string.Format("{0}に指定されたフォルダは隠しフォルダのため、選択できません。", data);
                    return msg;
                }

                // UAC、サンドボックス用
                dir.GetFiles();
            }
            catch (UnauthorizedAccessException)
            {
                // Access problems mostly surface here from the file listing at the end of the try
                // block, which makes them appear during validation rather than later when the
                // folder is used.
                return string.Format("{0}に指定されたフォルダはアクセス権が不足しているため、選択できません。", data);
            }
            catch (PathTooLongException)
            {
                // PathTooLongException is caught before the general handler so it gets its own
                // message; any other exception gets the generic one.
                return string.Format("{0}に指定されたフォルダはパスが長すぎるため、選択できません。", data);
            }
            catch (Exception)
            {
                return string.Format("{0}に指定されたフォルダのチェック中にエラーが発生しました。", data);
            }

            return result;
        }
    }
}
