/*
 * Compiles a '*' wildcard pattern, in which '\*' and '\\' stand for a literal star or backslash.
 * Create does all the parsing once: it builds the literal segments between stars, picks the
 * longest segment as a hint, and builds an anchored, case-insensitive regex when a star is
 * present. IsMatch then tests candidates against that regex, or, without a wildcard, runs a
 * case-insensitive substring search for the joined segments.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace WeltaRa.Text;

public sealed class WildcardMatcher
{
    private readonly Regex _regex;
    private readonly string _literal;

    public string Pattern { get; }
    public bool HasWildcard { get; }
    public string SearchHint { get; }
    public IReadOnlyList<string> Segments { get; }

    private WildcardMatcher(string pattern, bool hasWildcard, string literal, string searchHint, Regex regex, IReadOnlyList<string> segments)
    {
        Pattern = pattern;
        Segments = segments;
        HasWildcard = hasWildcard;
        SearchHint = searchHint;
        _literal = literal;
        _regex = regex;
    }

    public static WildcardMatcher Create(string pattern)
    {
        if (pattern == null)
        {
            pattern = string.Empty;
        }

        var segments = new List<string>();
        var current = new StringBuilder();
        bool hasWildcard = false;

        for (int i = 0; i < pattern.Length; i++)
        {
            var ch = pattern[i];
            // A backslash escapes only a following '*' or '\'. Any other backslash, including a
            // trailing one, is kept as an ordinary character.
            if (ch == '\\' && i + 1 < pattern.Length && (pattern[i + 1] == '*' || pattern[i + 1] == '\\'))
            {
                current.Append(pattern[i + 1]);
                i++;
            }
            else if (ch == '*')
            {
                hasWildcard = true;
                segments.Add(current.ToString());
                current.Clear();
            }
            else
            {
                current.Append(ch);
            }
        }
        // The last segment is always added, so n unescaped stars give n+1 segments: "a*b*" yields
        // "a", "b" and "".
        segments.Add(current.ToString());

        // SearchHint is the longest segment. On ties the earlier segment wins, because only a
        // strictly longer one replaces it.
        string searchHint = string.Empty;
        foreach (var seg in segments)
        {
            if (seg.Length > searchHint.Length)
            {
                searchHint = seg;
            }
        }

        string literal = string.Concat(segments);
        Regex regex = null;
        if (hasWildcard)
        {
            var sb = new StringBuilder();
            sb.Append('^');
            // Segments are escaped and joined with ".*", so "foo*b.r" becomes ^foo.*b\.r$ and must
            // match the whole candidate.
            for (int i = 0; i < segments.Count; i++)
            {
                if (i > 0)
                {
                    // Allow any character — including line terminators so a value with embedded
                    // newlines still matches — with '*' standing in for zero or more characters.
                    sb.Append(".*");
                }
                sb.Append(Regex.Escape(segments[i]));
            }
            sb.Append('$');
            regex = new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        return new WildcardMatcher(pattern, hasWildcard, literal, searchHint, regex, segments);
    }

    public bool IsMatch(string candidate)
    {
        if (candidate == null)
        {
            return false;
        }
        if (_regex != null)
        {
            return _regex.IsMatch(candidate);
        }
        // Without a wildcard this is a containment test, not equality: a literal "ab" matches
        // "xaby".
        return candidate.IndexOf(_literal, global::System.StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
