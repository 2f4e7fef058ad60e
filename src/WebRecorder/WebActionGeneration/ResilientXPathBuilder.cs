using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using PlayerLogic.WebPlayer.WebSelectors;

namespace WebRecorder.WebActionGeneration;

/// <summary>
/// Builds several candidate XPaths for one element, most stable first, so it
/// survives dynamic DOM ids and reordered siblings. Every candidate is
/// validated to match exactly one element in the snapshot before use.
/// </summary>
public static class ResilientXPathBuilder
{
    /// <summary>
    /// Checked in this order after id. Test-specific attributes come first, so they rank above
    /// generic labels.
    /// </summary>
    private static readonly string[] IdentifyingAttributes = new[]
    {
        "data-testid", "data-test-id", "data-test", "data-automation-id",
        "data-qa", "name", "aria-label", "title", "placeholder", "alt", "role"
    };

    // Values that look generated (hashed ids like WD0a1b2c3d, AJAX ids with
    // long digit runs) are not stable across sessions and are skipped.
    private static readonly Regex GeneratedValue = new(
        @"^__|\d{3,}|[0-9a-f]{8}-[0-9a-f]{4}|^(ext-|ember|ui-id-|jqx|mui-|react-select-|:r)|^WD[0-9a-f]{3,}",
        RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// The cap applies to a text label after trimming. A longer label, or a label with a newline
    /// inside, is not used.
    /// </summary>
    private const int MaxTextLength = 50;
    private const int MaxValueLength = 80;

    // Markers injected while recording are excluded, so locators match the
    // DOM the event came from.
    private static readonly HashSet<string> CaptureMarkers = new(StringComparer.OrdinalIgnoreCase)
    {
        "highlight", "clicked-spy", "cyvovel-event"
    };
    /// <summary>
    /// Any value with this prefix is treated as a recording marker, whatever its case.
    /// </summary>
    private const string CaptureMarkerPrefix = "cyvovel-";

    /// <summary>
    /// Candidate locators, most stable first. Each one is kept only if it
    /// matches this node alone in the document.
    /// </summary>
    public static List<string> Build(HtmlNode node, HtmlDocument document)
    {
        var candidates = new List<string>();
        // Returns an empty list for null input. The node.XPath fallback also needs the node to be
        // in this document.
        if (node == null || document == null) return candidates;

        var tag = node.Name;

        var id = node.GetAttributeValue("id", null);
        if (IsStable(id))
            AddIfUnique(candidates, $"//{tag}[@id={XPathLiteral.Of(id)}]", node, document);

        foreach (var attr in IdentifyingAttributes)
        {
            var value = node.GetAttributeValue(attr, null);
            if (IsStable(value))
                AddIfUnique(candidates, $"//{tag}[@{attr}={XPathLiteral.Of(value)}]", node, document);
        }

        // Only the node's direct text children count here, so text inside child elements does not
        // change this label.
        var ownText = ShortText(string.Concat(node.ChildNodes
            .Where(n => n.NodeType == HtmlNodeType.Text)
            .Select(n => n.InnerText)));
        if (ownText != null)
            AddIfUnique(candidates,
                $"//{tag}[text()[normalize-space(.)={XPathLiteral.Of(ownText)}]]", node, document);

        // The whole inner text of the element, normalized, as a further label match.
        var innerText = ShortText(node.InnerText);
        if (innerText != null)
            AddIfUnique(candidates,
                $"//{tag}[normalize-space(.)={XPathLiteral.Of(innerText)}]", node, document);

        var stableClasses = StableClasses(node).ToList();
        foreach (var cls in stableClasses)
            AddIfUnique(candidates, $"//{tag}[{ClassTest(cls)}]", node, document);

        // Class pairs are tried only after every single class, so a single class that is unique
        // ranks higher. At most 6 classes give 15 pairs.
        for (var i = 0; i < stableClasses.Count; i++)
            for (var j = i + 1; j < stableClasses.Count; j++)
                AddIfUnique(candidates,
                    $"//{tag}[{ClassTest(stableClasses[i])} and {ClassTest(stableClasses[j])}]",
                    node, document);

        var fromStableAncestor = PathFromStableAncestor(node);
        if (fromStableAncestor != null)
            AddIfUnique(candidates, fromStableAncestor, node, document);

        // The absolute positional path is the last resort. It still has to match this exact node,
        // or it is dropped.
        AddIfUnique(candidates, node.XPath, node, document);
        return candidates;
    }

    /// <summary>A compact, single-line text label within the length cap, or null.</summary>
    private static string ShortText(string raw)
    {
        var text = HtmlAgilityPack.HtmlEntity.DeEntitize(raw ?? string.Empty).Trim();
        if (text.Length == 0 || text.Length > MaxTextLength || text.Contains('\n')) return null;
        return Regex.Replace(text, @"\s+", " ");
    }

    /// <summary>
    /// Walks up until an ancestor with a stable id and anchors there, keeping
    /// the positional predicates only in the short tail between them.
    /// </summary>
    private static string PathFromStableAncestor(HtmlNode node)
    {
        var segments = new List<string>();
        // A loop that ends at the root without finding a stable id returns null, so no rootless
        // path is built.
        for (var current = node; current?.ParentNode != null && current.NodeType == HtmlNodeType.Element; current = current.ParentNode)
        {
            segments.Insert(0, Segment(current));

            var ancestor = current.ParentNode;
            var ancestorId = ancestor.GetAttributeValue("id", null);
            if (ancestor.NodeType == HtmlNodeType.Element && IsStable(ancestorId))
                return $"//{ancestor.Name}[@id={XPathLiteral.Of(ancestorId)}]/{string.Join("/", segments)}";
        }

        return null;
    }

    private static string Segment(HtmlNode node)
    {
        var siblings = node.ParentNode.ChildNodes
            .Where(n => n.NodeType == HtmlNodeType.Element && n.Name == node.Name)
            .ToList();

        // The index is added only when siblings share the tag. For example, the second of three
        // divs gives "div[2]", and the only span gives "span".
        return siblings.Count > 1
            ? $"{node.Name}[{siblings.IndexOf(node) + 1}]"
            : node.Name;
    }

    private static IEnumerable<string> StableClasses(HtmlNode node)
    {
        var classAttr = node.GetAttributeValue("class", string.Empty) ?? string.Empty;
        return classAttr
            .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Where(c => !CaptureMarkers.Contains(c) && IsStable(c))
            .Distinct()
            .Take(6);
    }

    private static string ClassTest(string cls)
        => "contains(concat(' ',normalize-space(@class),' ')," + XPathLiteral.Of(" " + cls + " ") + ")";

    private static bool IsStable(string value)
        => !string.IsNullOrWhiteSpace(value)
           && value.Length <= MaxValueLength
           && !CaptureMarkers.Contains(value)
           && !value.StartsWith(CaptureMarkerPrefix, StringComparison.OrdinalIgnoreCase)
           && !GeneratedValue.IsMatch(value);

    /// <summary>
    /// A candidate is kept only when it matches exactly one element in the
    /// snapshot, and that element is this exact node. Otherwise it is dropped.
    /// </summary>
    private static void AddIfUnique(List<string> candidates, string xpath, HtmlNode node, HtmlDocument document)
    {
        // Duplicates are skipped, so the order in which candidates are first added is the final
        // ranking.
        if (string.IsNullOrEmpty(xpath) || candidates.Contains(xpath)) return;

        try
        {
            var matches = document.DocumentNode.SelectNodes(xpath);
            // A path that matches one node is still dropped when that node is a different element.
            if (matches?.Count == 1 && ReferenceEquals(matches[0], node))
                candidates.Add(xpath);
        }
        catch (Exception)
        {
            // Invalid XPath value (odd characters) - skip this candidate.
        }
    }
}
