/*
 * Checks a path or name against the disallowed folder names in Config, walking every folder up to
 * the root, and can also check that the file or folder exists. Empty input passes. The string
 * overload returns error text that is empty on success, and the bool overload wraps it.
 */
using System.IO;
using Calnonor.Domain.Models.Configuration;

namespace Calnonor.Validation
{
    public static class PathValidator
    {
        public enum ValidateType
        {
            FileName,
            FilePath,
            FolderName,
            FolderPath
        }

        private static string errorMessageNotExistsPath = @"パス[{0}]は存在しません。";
        private static string errorMessageContainsInvalidCharInPath = @"{0}はパスとして不正な文字が含まれています。";

        public static bool Validate(string value, string displayName, PathValidator.ValidateType type, ref string message, bool needExistsCheck = false)
        {
            message = Validate(value, displayName, type, needExistsCheck);
            // Returns true when message is non-empty, which means true signals that the value
            // failed.
            return message.IsNotEmpty();
        }

        public static string Validate(string value, string displayName, PathValidator.ValidateType type, bool needExistsCheck = false)
        {
            if (value.IsEmpty())
            {
                return string.Empty;
            }

            if (!ChkPath(value, type))
            {
                return string.Format(errorMessageContainsInvalidCharInPath, displayName);
            }

            // The existence test applies only to FilePath and FolderPath; for the name types the
            // switch does nothing.
            if (needExistsCheck)
            {
                switch (type)
                {
                    case ValidateType.FilePath:
                        if (!File.Exists(value))
                        {
                            return string.Format(errorMessageNotExistsPath, displayName);
                        }
                        break;
                    case ValidateType.FolderPath:
                        if (!Directory.Exists(value))
                        {
                            return string.Format(errorMessageNotExistsPath, displayName);
                        }
                        break;
                }
            }
            return string.Empty;
        }

        private static bool ChkPath(string value, PathValidator.ValidateType type)
        {
            var target = string.Empty;

            switch (type)
            {
                case ValidateType.FileName:
                case ValidateType.FolderName:
                    // A name is checked as a single item, with no walk up through parent folders.
                    return !Config.GetInstance().ContainsDisallowFolderNames(value);
                case ValidateType.FilePath:
                    // For a file path, only the containing folders are checked, not the file name
                    // itself. A bare file name or a root has no folder to check.
                    target = Path.GetDirectoryName(value);
                    if (string.IsNullOrEmpty(target)) { return true; }
                    break;
                case ValidateType.FolderPath:
                    target = value;
                    break;
            }

            // DirectoryInfo resolves a relative path against the current directory, so the walk
            // also checks the current directory's parents.
            var folder = new DirectoryInfo(target);
            if (Config.GetInstance().ContainsDisallowFolderNames(folder.Name)) { return false; }

            // Recursion stops at the root. For example, "C:\a\b" checks "b", then "C:\a" checks
            // "a", then "C:\" checks the root's name and returns true.
            if (folder.Root.FullName == folder.FullName) { return true; }

            // Each step moves one level up as FolderPath, so every ancestor's name is checked.
            return ChkPath(folder.Parent.FullName, ValidateType.FolderPath);
        }
    }
}
