using System;

namespace Calnonor.Validation
{
    /// <summary>
    /// 一時フォルダUNCパス制限のチェック
    /// </summary>
    public static class UncLimitationValidator
    {
        /// <summary>
        /// When isUncOnly is false, a UNC path is an error; when it is true, a non-UNC path is an
        /// error. Otherwise the result is empty.
        /// </summary>
        public static string Validate(object value, string displayName, bool isUncOnly)
        {
            // The Uri constructor throws for strings it cannot parse, such as a relative path, so
            // no message is returned in that case.
            Uri uri = new Uri(value.ToSafeString());
            bool isUnc = uri.IsUnc;
            string errorMessage = string.Empty;
            if (!isUncOnly && isUnc)
            {
                errorMessage = string.Format(Domain.Properties.Resources.ErrorMessageUncNGTemplate, displayName);
            }
            else if (isUncOnly && !isUnc)
            {
                errorMessage = string.Format(Domain.Properties.Resources.ErrorMessageUncOnlyTemplate, displayName);
            }
            return errorMessage;
        }
    }
}
