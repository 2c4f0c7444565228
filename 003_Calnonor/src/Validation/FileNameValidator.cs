/*
 * Rejects a file name that contains characters the file system does not allow in names, or that
 * matches a disallowed name in Config. Both cases return the same invalid-name message; otherwise
 * an empty string is returned.
 */
using System.IO;
using Calnonor.Domain.Models.Configuration;

namespace Calnonor.Validation
{
    public static class FileNameValidator
    {
        private const string ErrorMessageTemplate = "{0}が不正です。";

        public static string Validate(string fileName, string displayName)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            if (fileName.IndexOfAny(invalidChars) >= 0)
            {
                return string.Format(ErrorMessageTemplate, displayName);
            }

            if (Config.GetInstance().ContainsDisallowFolderNames(fileName))
            {
                return string.Format(ErrorMessageTemplate, displayName);
            }

            return string.Empty;
        }
    }
}
