/*
 * Pins down the wildcard matching behind the include and exclude patterns, and the conditional
 * StringBuilder append.
 */
using System;
using Calnonor.Utilities.Utilities;
using Xunit;

namespace Calnonor.Tests
{
    /// <summary>
    /// 005: 対象・除外パターンの照合(CopyRepository が /CF /XF に使う)
    /// </summary>
    public class SystemUtilityTests
    {
        /// <summary>
        /// The cases show that matching ignores case and must cover the whole name, "?" takes
        /// exactly one character, "." is literal, and "*.*" still matches a name without a dot.
        /// </summary>
        [Theory]
        [InlineData("*.txt", "Memo.TXT", true)]
        [InlineData("*.txt", "memo.txt.bak", false)]
        [InlineData("*.*", "README", true)]
        [InlineData("a?c.log", "abc.log", true)]
        [InlineData("a?c.log", "ac.log", false)]
        [InlineData("a.c", "abc", false)]
        public void WildCardPatternMatchesFileNames(string pattern, string name, bool expected)
        {
            Assert.Equal(expected, new WildCardMatcherUtility(pattern).IsMatch(name));
        }

        [Fact]
        public void AppendLineIfJoinsTheValuesOnOneLine()
        {
            // Both values of the true call end up on one line with a single newline, and the false
            // call adds nothing.
            var text = new System.Text.StringBuilder().AppendLineIf(true, "a", "b").AppendLineIf(false, "c").ToString();
            Assert.Equal("ab" + Environment.NewLine, text);
        }
    }
}
