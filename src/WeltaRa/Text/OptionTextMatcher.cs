using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeltaRa.Text;

public static class OptionTextMatcher
{
    /// <summary>
    /// Returns true if the string contains at least one unescaped '*' wildcard.
    /// </summary>
    public static bool HasWildcard(string value)
    {
        // The quick Contains check skips building a matcher; a '*' that is only escaped ("\*")
        // still returns false.
        return value != null && value.Contains('*') && WildcardMatcher.Create(value.Trim()).HasWildcard;
    }

    /// <summary>
    /// Returns true if the value contains any wildcard/escape syntax ('*' or '\*') and must
    /// therefore be interpreted as a pattern rather than matched literally.
    /// </summary>
    public static bool IsPattern(string value)
    {
        if (value == null || (!value.Contains('*') && !value.Contains('\\')))
        {
            return false;
        }
        var matcher = WildcardMatcher.Create(value.Trim());
        // A backslash alone makes this a pattern only if it escapes something, e.g. "a\\*b"
        // unescapes to "a*b", which differs from the raw text.
        return matcher.HasWildcard || Unescape(matcher) != matcher.Pattern;
    }

    /// <summary>
    /// Matches actual visible text against an option pattern. Patterns without an active wildcard
    /// are an exact, case-insensitive match on either the unescaped or the raw pattern; patterns
    /// with a '*' wildcard use regex matching.
    /// </summary>
    public static bool MatchesText(string pattern, string text)
    {
        if (pattern == null || text == null)
        {
            return false;
        }
        // Both sides have non-breaking spaces and whitespace runs collapsed to one space, so "a
        // b" matches "a b".
        var actual = CollapseWhitespace(text);
        var matcher = WildcardMatcher.Create(CollapseWhitespace(pattern));
        if (matcher.HasWildcard)
        {
            return matcher.IsMatch(actual);
        }
        // Without a wildcard, the raw pattern is also accepted, so a label that literally contains
        // "\*" still matches.
        return string.Equals(actual, Unescape(matcher), global::System.StringComparison.OrdinalIgnoreCase)
            || string.Equals(actual, matcher.Pattern, global::System.StringComparison.OrdinalIgnoreCase);
    }

    private static string CollapseWhitespace(string text)
    {
        return global::System.Text.RegularExpressions.Regex.Replace(text.Replace('\u00A0', ' '), @"\s+", " ").Trim();
    }

    /// <summary>
    /// Removes backslash escapes, yielding the literal text (used when a pattern contains no
    /// active '*' wildcard and should be treated as exact literal text).
    /// </summary>
    public static string Unescape(string value)
    {
        return Unescape(WildcardMatcher.Create(value?.Trim()));
    }

    /// <summary>
    /// Finds the index of an option that matches the given selected value, applying wildcard matching rules:
    /// 1. First try exact literal match (on the full option label).
    /// 2. If not found and the value has no active wildcard, unescape it and try exact literal match again.
    /// 3. If the value contains an unescaped '*', use wildcard/regex matching against options.
    /// </summary>
    public static int FindIndex(IReadOnlyList<string> options, string selectedValue)
    {
        if (options == null || options.Count == 0)
        {
            return -1;
        }

        // A null value is treated as empty, and an empty value can match only an option whose
        // trimmed label is empty.
        var valueMatcher = WildcardMatcher.Create((selectedValue ?? string.Empty).Trim());

        // 1. Exact literal match first on the full option label
        int exactIndex = FindExactIndex(options, valueMatcher.Pattern);
        // Comparison uses the raw pattern with escapes intact, so an option that literally reads
        // "a*b" wins over wildcard matching.
        if (exactIndex >= 0)
        {
            return exactIndex;
        }

        if (!valueMatcher.HasWildcard)
        {
            string unescaped = Unescape(valueMatcher);
            // If unescaping changes nothing, the exact search above already failed, so it is not
            // repeated.
            if (unescaped != valueMatcher.Pattern)
            {
                return FindExactIndex(options, unescaped);
            }
            return -1;
        }

        // 3. If exact match fails and value contains '*', use wildcard/regex
        for (int i = 0; i < options.Count; i++)
        {
            var candidate = options[i];
            // Options are trimmed before matching and null options are skipped; the first match in
            // list order wins.
            if (candidate != null && valueMatcher.IsMatch(candidate.Trim()))
            {
                return i;
            }
        }

        return -1;
    }

    private static int FindExactIndex(IReadOnlyList<string> options, string target)
    {
        for (int i = 0; i < options.Count; i++)
        {
            // Options are trimmed but the target is not, so callers pass an already trimmed
            // target.
            if (string.Equals(options[i]?.Trim(), target, global::System.StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }
        return -1;
    }

    private static string Unescape(WildcardMatcher matcher)
    {
        // Joining the segments drops the escape backslashes and any active '*'.
        return string.Concat(matcher.Segments);
    }
}
