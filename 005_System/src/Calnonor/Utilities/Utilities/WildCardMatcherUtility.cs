/*
 * Compiles a file-style wildcard into a regular expression and tests strings against it without
 * regard to case. The Pattern setter lower-cases the text and collapses "*.*" to "*". It then maps
 * each character: "?" becomes ".", "*" becomes ".*", and anything else is escaped. IsMatch
 * lower-cases the input and anchors the pattern at both ends, so "*.TXT" becomes ".*\.txt" and
 * matches "Readme.txt".
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Calnonor.Utilities.Utilities
{
    public class WildCardMatcherUtility
    {
        String pattern;

        public WildCardMatcherUtility() { }

        public WildCardMatcherUtility(String pattern)
        {
            this.Pattern = pattern;
        }

        public String Pattern
        {
            get { return this.pattern; }
            set
            {
                if (value == null)
                {
                    // パターンがNULLの場合
                    throw (new ArgumentNullException());
                }
                value = value.ToLower();
                // Repeated because Replace works on non-overlapping matches: "*.*.*" becomes "*.*"
                // after one pass and "*" after the second.
                while (value.IndexOf("*.*") >= 0)
                {
                    // "*.*"と並んでいるときは、"*"に変換する
                    value = value.Replace("*.*", "*");
                }

                this.pattern = Regex.Replace(value, ".",
                    delegate (Match match)
                    {
                        String str = match.Value;
                        if (str.Equals("?"))
                        {
                            return ("."); // 任意の一文字
                        }
                        else if (str.Equals("*"))
                        {
                            return (".*"); // 任意の0文字以上の文字列
                        }
                        else
                        {
                            return (Regex.Escape(str));
                        }
                    });
            }
        }

        public bool IsMatch(String input)
        {
            // Null or empty input matches any pattern, because string is IEnumerable<char> and
            // IsEmpty treats both null and empty as empty.
            if (input.IsEmpty()) return true;
            input = input.ToLower();

            var regex = new Regex($"^{this.pattern}$");

            return regex.IsMatch(input);
        }
    }
}
