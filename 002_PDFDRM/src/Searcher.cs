using System.Text.RegularExpressions;

namespace StringSearcher
{
    /// <summary>Wildcard matching: '*' stands for any run of characters, '?' for one.</summary>
    public static class Searcher
    {
        public static bool IsTextLike(string text, string pattern)
        {
            return IsTextLike(text, pattern, false);
        }

        public static bool IsTextLike(string text, string pattern, bool matchCase)
        {
            // A null text or pattern never matches.
            if (text == null || pattern == null)
                return false;
            // Escape turns * into \* and ? into \?, which are then replaced by .* and .; every
            // other character matches literally. "a*.pdf" becomes ^a.*\.pdf$.
            var regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            // Singleline lets * and ? match newlines as well.
            var options = RegexOptions.Singleline | (matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            return Regex.IsMatch(text, regex, options);
        }
    }
}
