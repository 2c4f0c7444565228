/*
 * Checks an output folder path and creates the folder when it does not exist, returning error text
 * that is empty on success. PathValidator first checks the path without an existence test. The
 * folder is then created if needed and listed, so access problems show up as exceptions that are
 * mapped to messages.
 */
using System;
using System.IO;

namespace Calnonor.Validation
{
    public static class OutputBizCardDirectoryValidator
    {
        public static string Validate(string path, string displayName)
        {
            try
            {
                string result = PathValidator.Validate(path, displayName, PathValidator.ValidateType.FolderPath);

                if (result.IsNotEmpty())
                {
                    return result;
                }

                var dir = new DirectoryInfo(path);
                if (!dir.Exists)
                {
                    // The folder is created as a side effect of validation.
                    dir.Create();
                }

                dir.GetFiles();

                return string.Empty;
            }
            catch (UnauthorizedAccessException)
            {
                return string.Format("{0}に指定されたフォルダはアクセス権が不足しているため、選択できません。", displayName);
            }
            catch (PathTooLongException)
            {
                // PathTooLongException derives from IOException, so it is caught before the
                // IOException handler to get its own message.
                return string.Format("{0}に指定されたフォルダはパスが長すぎるため、選択できません。", displayName);
            }
            catch (IOException)
            {
                return string.Format("{0}に指定されたパスが不正です。", displayName);
            }
            catch (Exception)
            {
                return string.Format("{0}に指定されたフォルダのチェック中にエラーが発生しました。", displayName);
            }
        }
    }
}
