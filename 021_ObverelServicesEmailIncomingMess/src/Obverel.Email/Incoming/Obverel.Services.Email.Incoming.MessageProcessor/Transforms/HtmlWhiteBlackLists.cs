/*
 * Sanitises an HtmlAgilityPack document in place by rebuilding it depth-first from the root.
 * Script, style and comment nodes are dropped along with their content. Attributes are filtered
 * and then rewritten. Each node's children are cleaned before the node itself is kept, unwrapped
 * or turned into text. Elements not on the whitelist are replaced by their already-cleaned
 * children, and images become text built from their alt or title and URL.
 */
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Transforms;

internal static class HtmlWhiteBlackLists
{
    private static readonly IEnumerable<string> _attributeWhiteList = ["style", "src", "href", "color", "size", "alt", "title", "colspan", "rowspan", "width", "border", "cellspacing", "cellpadding"];

    /// <summary>
    /// Runs in this order on every attribute that survives removal. Each scrubber checks the
    /// attribute name itself.
    /// </summary>
    private static readonly IEnumerable<Action<HtmlAttribute>> _attributeWhiteListScrubbers = new List<Action<HtmlAttribute>>
    {
        HrefAndSrcAttributeScrubber,
        StyleNegativeTextIndentScrubber
    };

    /// <summary>
    /// Nodes with these names are deleted together with all their descendants, not unwrapped.
    /// </summary>
    private static readonly IEnumerable<string> _tagAndContentBlacklist = ["script", "#comment", "style"];

    /// <summary>
    /// An element outside this list is unwrapped: the element goes, but its cleaned children stay
    /// in its place. The #text entry keeps plain text nodes.
    /// </summary>
    private static readonly IEnumerable<string> _htmlWhitelist =
    [
        "a", "b", "hr", "br", "i", "ol", "ul", "li", "#text", "table", "tr", "td", "th", "strong", "p", "div", "section", "article", "aside", "h1", "h2", "h3", "h4", "h5", "h6", "header", "footer", "main", "img", "colgroup", "tbody", "col"
    ];

    public static HtmlDocument Transform(HtmlDocument htmlDocument)
    {
        RemoveBlockedHtmlFromNode(htmlDocument.DocumentNode);

        return htmlDocument;
    }

    /// <summary>
    /// Picks what replaces a cleaned node in its parent: its children, a text description for img,
    /// or the node itself. Example: a span holding "hi" gives back the "hi" text node.
    /// </summary>
    private static IEnumerable<HtmlNode> GetWhitelistedNodes(HtmlNode node)
    {
        if (!_htmlWhitelist.Contains(node.Name))
        {
            return node.ChildNodes;
        }

        if (node.Name == "img")
        {
            return GenerateTextDescribingImageNode(node);
        }

        return [node];
    }

    /// <summary>
    /// An image with no src, or with a src already scrubbed to "#", becomes a single space.
    /// Example: src U with alt Logo gives " [Logo](U) ". With no alt and no title it gives " (U) ".
    /// Both values are HTML-encoded.
    /// </summary>
    private static IEnumerable<HtmlNode> GenerateTextDescribingImageNode(HtmlNode node)
    {
        const string defaultLink = "#";

        string imageUrl = node.GetAttributeValue("src", defaultLink);

        if (imageUrl == defaultLink)
        {
            return [HtmlNode.CreateNode(" ")];
        }

        string imageAlt = "";

        // A non-empty alt wins; otherwise title is used, and it may also be empty.
        if (node.GetAttributeValue("alt", "") != "")
        {
            imageAlt = node.GetAttributeValue("alt", "");
        }
        else
        {
            imageAlt = node.GetAttributeValue("title", "");
        }

        // return text: [imageAlt](imageLink)

        string encodedImageUrl = HtmlDocument.HtmlEncode(imageUrl);

        if (imageAlt != "")
        {
            return [HtmlNode.CreateNode($" [{HtmlDocument.HtmlEncode(imageAlt)}]({encodedImageUrl}) ")];
        }

        return [HtmlNode.CreateNode(" (" + encodedImageUrl + ") ")];
    }

    private static void AddChildrenToNode(HtmlNode parent, IEnumerable<HtmlNode> children)
    {
        foreach (var child in children)
        {
            parent.AppendChild(child);
        }
    }

    /// <summary>
    /// Returns the nodes that take this node's place, and an empty result deletes it. Attributes
    /// are handled before children, and children before the whitelist check, so unwrapped children
    /// are already clean.
    /// </summary>
    private static IEnumerable<HtmlNode> RemoveBlockedHtmlFromNode(HtmlNode node)
    {
        if (_tagAndContentBlacklist.Contains(node.Name))
        {
            return [];
        }

        RemoveBlockedAttributes(node);

        ScrubAttributes(node);

        RemoveBlockedHtmlFromChildren(node);

        return GetWhitelistedNodes(node);
    }

    private static void RemoveBlockedHtmlFromChildren(HtmlNode node)
    {
        // The children are copied and detached first because the loop appends their replacements
        // back onto this same node. Appending each child's results in turn keeps the original
        // order.
        var childList = node.ChildNodes.ToList();

        node.RemoveAllChildren();

        foreach (var child in childList)
        {
            AddChildrenToNode(node, RemoveBlockedHtmlFromNode(child));
        }
    }

    private static void RemoveBlockedAttributes(HtmlNode node)
    {
        // An attribute is removed if it is unlisted, if it is a style containing "expression", or
        // if it is a width on anything other than col. The list is built first so that removing
        // attributes does not change the collection being queried.
        var attributesToRemove = node.Attributes.Where(a => !_attributeWhiteList.Contains(a.Name) || IsStyleAttributeContainingTheWordExpression(a) || IsWidthAttributeNotOnColNode(a)).ToList();

        foreach (var attr in attributesToRemove)
        {
            node.Attributes.Remove(attr.Name);
        }
    }

    private static void ScrubAttributes(HtmlNode node)
    {
        foreach (var attribute in node.Attributes)
        {
            foreach (var scrubber in _attributeWhiteListScrubbers)
            {
                scrubber(attribute);
            }
        }
    }

    /// <summary>
    /// A src must start with http, and an href must start with http or mailto:, both checked
    /// case-insensitively. Anything else becomes "#", which later collapses an img to a space.
    /// </summary>
    private static void HrefAndSrcAttributeScrubber(HtmlAttribute attribute)
    {
        if (attribute.Name == "src" || attribute.Name == "href")
        {
            if (!IsAttributeValueAllowedForLink(attribute))
            {
                attribute.Value = "#";
            }
        }
    }

    /// <summary>
    /// Example: "color:red; text-indent:-5px;" splits into "color:red" and "text-indent:-5px". The
    /// second is dropped, leaving "color:red". Survivors are joined with "; ".
    /// </summary>
    private static void StyleNegativeTextIndentScrubber(HtmlAttribute attribute)
    {
        if (attribute.Name == "style")
        {
            var cleanStyles = attribute.Value.Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(style => style.Trim())
                .Where(style => !IsNegativeTextIndent(style));

            attribute.Value = string.Join("; ", cleanStyles);
        }
    }

    /// <summary>
    /// Only a declaration with exactly one colon counts. The first run of digits, dots and minus
    /// signs in its value is parsed, so -2em or -0.5px matches, while 0 or a value with no number
    /// does not.
    /// </summary>
    private static bool IsNegativeTextIndent(string style)
    {
        var parts = style.Split(':', StringSplitOptions.RemoveEmptyEntries);

        return parts.Length == 2 &&
            parts[0].ToLowerInvariant() == "text-indent" &&
            float.TryParse(Regex.Match(parts[1], @"[\d\.-]+").Value, out float value) &&
            value < 0;
    }

    private static bool IsAttributeValueAllowedForLink(HtmlAttribute attribute)
    {
        return attribute.Value.ToLowerInvariant().StartsWith("http")
            || (attribute.Name == "href" && attribute.Value.ToLowerInvariant().StartsWith("mailto:"));
    }

    private static bool IsStyleAttributeContainingTheWordExpression(HtmlAttribute htmlAttribute)
    {
        return htmlAttribute.Name == "style" && htmlAttribute.Value.Contains("expression", StringComparison.InvariantCultureIgnoreCase);
    }

    private static bool IsWidthAttributeNotOnColNode(HtmlAttribute htmlAttribute)
    {
        return htmlAttribute.OwnerNode.Name != "col" && htmlAttribute.Name == "width";
    }
}
