/*
 * Turns an HTML string into plain text by walking the HtmlAgilityPack tree depth-first and joining
 * the text produced for each node. Text nodes are trimmed and their whitespace collapsed. Elements
 * add newlines, list markers, "[alt]" image text or "(href)" link targets around the text of their
 * children. A PrecedingDomTextInfo object carries whitespace and list-numbering state between
 * sibling and inline nodes. Each block element starts a fresh one. The instance flag
 * _isFirstTextOfDocWritten suppresses leading newlines until some text has been written.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Transforms
{
    public class HtmlToText
    {
        // Static data tables
        private static readonly IEnumerable<string> _nodesWithNewlineStartText = new[]
        {
            // Link https://dev.w3.org/html5/spec/single-page.html#sections
            // <address> was removed as there is no reason why we would ever want an address to become 2 lines
            "body", "section", "article", "aside", "h1", "h2", "h3", "h4",
            "h5", "h6", "header", "footer", "main", "div", "table", "p"
        };

        /// <summary>
        /// Block elements that end with "\r\n": every start-newline element plus "ul" and "ol".
        /// </summary>
        private static readonly IEnumerable<string> _nodesWithNewlineEndText = 
            new List<string>(_nodesWithNewlineStartText) { "ul", "ol" };

        /// <summary>
        /// Elements treated as blocks: they get fresh text state and drive the break-only and
        /// previous-sibling newline rules.
        /// </summary>
        private static readonly IEnumerable<string> _blockNode = new List<string>(_nodesWithNewlineEndText) { "li", "tr" };

        /// <summary>
        /// Set once the first non-blank text is written, so block elements at the top of the output
        /// add no leading blank line.
        /// </summary>
        private bool _isFirstTextOfDocWritten;

        public string ConvertHtml(string html)
        {
            // load html
            var doc = new HtmlDocument();
            doc.LoadHtml(html ?? string.Empty);

            return ConvertNode(doc.DocumentNode, new PrecedingDomTextInfo());
        }

        /// <summary>
        /// Only document, text and element nodes produce output; comments and any other node type
        /// become empty.
        /// </summary>
        private string ConvertNode(HtmlNode node, PrecedingDomTextInfo textInfo)
        {
            switch (node.NodeType)
            {
                case HtmlNodeType.Document:
                    return ConvertChildNodes(node, textInfo);

                case HtmlNodeType.Text:
                    return ConvertTextNode(node, textInfo);

                case HtmlNodeType.Element:
                    return ConvertElementNode(node, textInfo);
            }
            return string.Empty;
        }

        private string ConvertChildNodes(HtmlNode node, PrecedingDomTextInfo textInfo)
        {
            // Siblings share the same textInfo, so whitespace state from one sibling decides how
            // the next one is trimmed.
            return string.Join("", node.ChildNodes.Select(subNode => ConvertNode(subNode, textInfo)));
        }

        private string ConvertTextNode(HtmlNode node, PrecedingDomTextInfo textInfo)
        {
            string html = ((HtmlTextNode)node).Text;

            // Leading whitespace is dropped at the start of a block, after a break, or when the
            // previous output already ended in a space, and text that is only whitespace is
            // skipped. For example, after "Hello " the text "  world" becomes "world".
            if (!textInfo.ShouldWritePrecedingWhiteSpace || textInfo.WasLastCharWasSpace)
            {
                html = html.TrimStart();
                if (html.Length == 0) return "";
                textInfo.ShouldWritePrecedingWhiteSpace = true;
                _isFirstTextOfDocWritten = true;
            }

            // This reads the last character before the end is trimmed, so GetTextFromNode can
            // restore one trailing space.
            textInfo.WasLastCharWasSpace = char.IsWhiteSpace(html[html.Length - 1]);
            return GetTextFromNode(textInfo, html);
        }

        private static string GetTextFromNode(PrecedingDomTextInfo textInfo, string html)
        {
            // Runs of two or more whitespace characters collapse to one space before entities are
            // decoded, so decoded "&nbsp;" characters are not collapsed. For example, "a   b \n"
            // gives "a b ".
            return HtmlEntity.DeEntitize(Regex.Replace(html.TrimEnd(), @"\s{2,}", " ")) + (textInfo.WasLastCharWasSpace ? " " : "");
        }

        private string ConvertElementNode(HtmlNode node, PrecedingDomTextInfo textInfo)
        {
            // is it a break?
            if (node.Name == "br")
            {
                // After a break, the next text node has its leading whitespace trimmed.
                textInfo.ShouldWritePrecedingWhiteSpace = false;
            }

            // handle blocking html elements (p, h1, form, etc.) with only break tags in them. They usually come accross as always adding a new line when using the method below because other elements get there text messed up, as such /r/n is a hack to the method below showing empty html elements which isn't correct.
            if (IsBlockElementContainingOnlyBreakTagsOrEmpty(node))
            {  // if it is break and it is the last node in the collection of break return newline
                // Block elements that are empty or hold only breaks and blank text produce
                // newlines only, and their children are not converted.
                return PrintNewlineForAllButFirstBreakTag(node);
            }
            return GetStartText(node, textInfo) + GetFormattedChildNodes(node, textInfo) + GetEndElementString(node);
        }

        // Return a /r/n string which will equal the number of break tags there is minus 1
        private static string PrintNewlineForAllButFirstBreakTag(HtmlNode node)
        {
            // Get the number of /r/n need which is equal to the number of break tags
            int numberOfNewlineNeeded = GetCountOfNewlinesToPrint(node);
            // Repeats "\r\n" as many times as GetCountOfNewlinesToPrint returns.
            return string.Concat(Enumerable.Repeat("\r\n", numberOfNewlineNeeded));
        }

        private static int GetCountOfNewlinesToPrint(HtmlNode node)
        {
            var numNodes = node.ChildNodes.Count;
            // An empty block between two text nodes gives one newline ("a<p></p>b" gives
            // "a\r\nb"); in any other position it gives nothing.
            if (numNodes == 0) return AreBothSiblingsText(node) ? 1 : 0;
            // Only the direct siblings are checked, so whitespace text between elements makes this
            // false. When both neighbours are block nodes, one fewer newline is printed:
            // "<div><br><br></div>" between two "<p>" elements gives one.
            if (_blockNode.Contains(node.PreviousSibling?.Name) && _blockNode.Contains(node.NextSibling?.Name))
                return numNodes - 1;

            // Otherwise each break and each child whose raw text is not blank counts.
            // "<p><br><br></p>" gives two, and a literal "&nbsp;" child also counts.
            return node.ChildNodes.Count(n => n.Name == "br" || !string.IsNullOrWhiteSpace(n.InnerText));
        }

        private static bool AreBothSiblingsText(HtmlNode node)
        {
            if (node.PreviousSibling?.NodeType != HtmlNodeType.Text) return false;
            return node.NextSibling?.NodeType == HtmlNodeType.Text;
        }

        private static bool IsBlockElementContainingOnlyBreakTagsOrEmpty(HtmlNode node)
        {
            // Non-block elements are always false. A childless block is true. A block with
            // children is true only when every child is a break, blank text or "&nbsp;".
            return _blockNode.Contains(node.Name) && node.HasChildNodes
                ? node.ChildNodes.All(IsNodeBreakEmptyOrWhiteSpace)
                : _blockNode.Contains(node.Name);
        }

        // The node is a break, or a text node with whitespace or "&nbsp;" as text
        private static bool IsNodeBreakEmptyOrWhiteSpace(HtmlNode node)
        {
            if (node.Name == "br") return true;
            return node.NodeType == HtmlNodeType.Text && (string.IsNullOrWhiteSpace(node.InnerText) || node.InnerText == "&nbsp;");
        }

        /// <summary>
        /// "br" and "tr" always open with a newline, "li" opens with its list marker, and "img"
        /// with alt text opens with "[" followed by the alt value.
        /// </summary>
        private string GetStartText(HtmlNode node, PrecedingDomTextInfo textInfo)
        {
            // add a new line for <tr> because we use \r\n for td's end text
            if (ShouldPrintNewlineForStartText(node))
                return "\r\n";

            if (node.Name == "li")
                return AddListItemStart(textInfo);

            return node.Name == "img" ? GetImageTagStartText(node) : "";
        }

        private bool ShouldPrintNewlineForStartText(HtmlNode node)
        {
            if (node.Name == "br" || node.Name == "tr") return true;
            // Other start-newline elements get a newline only after text has been written.
            if (!_nodesWithNewlineStartText.Contains(node.Name) || !_isFirstTextOfDocWritten) return false;
            // They also get none when the previous non-blank sibling is a block node, which has
            // already written its own ending newline. "<p>a</p><p>b</p>" gives "a\r\nb".
            if (_blockNode.Contains(GetPreviousNonEmptyNode(node)?.Name)) return false;
            return true;
        }

        private static HtmlNode GetPreviousNonEmptyNode(HtmlNode current)
        {
            var previousSibling = current.PreviousSibling;
            while (IsNodeEmpty(previousSibling)) previousSibling = previousSibling.PreviousSibling;
            return previousSibling;
        }

        private static bool IsNodeEmpty(HtmlNode node)
        {
            return node != null && node.NodeType == HtmlNodeType.Text && string.IsNullOrWhiteSpace(node.InnerText);
        }

        private static string AddListItemStart(PrecedingDomTextInfo textInfo)
        {
            // A positive ListIndex gives a numbered marker and is then incremented, so sibling
            // "li" elements under an "ol" get "1.  ", "2.  ", and so on. Zero gives a "*  "
            // bullet.
            return "\r\n" + (textInfo.ListIndex > 0 ? $"{textInfo.ListIndex++}.  " : "*  ");
        }

        private static string GetImageTagStartText(HtmlNode node)
        {
            return node.Attributes.Contains("alt") ? "[" + node.Attributes["alt"].Value : "";
        }

        private string GetFormattedChildNodes(HtmlNode node, PrecedingDomTextInfo textInfo)
        {
            // Children of "br" are never converted.
            return node.Name != "br" && node.HasChildNodes ? ConvertChildNodes(node, GetTextInfo(node, textInfo)) : "";
        }

        private static PrecedingDomTextInfo GetTextInfo(HtmlNode node, PrecedingDomTextInfo textInfo)
        {
            // Inline elements share their parent's state. Block elements get fresh state, with
            // whitespace trimming on and numbering only for "ol", so a nested "ul" switches back
            // to bullets.
            return IsInlineNode(node.Name) ? textInfo : new PrecedingDomTextInfo { ListIndex = GetListIndex(node) };
        }

        private static bool IsInlineNode(string nodeName)
        {
            return !_blockNode.Contains(nodeName);
        }

        private static int GetListIndex(HtmlNode node)
        {
            return node.Name == "ol" ? 1 : 0;
        }

        private static string GetEndElementString(HtmlNode node)
        {
            // The "]" is added only when there is alt text, to close the "[" written by
            // GetImageTagStartText.
            if (node.Name == "img")
                return node.Attributes.Contains("alt") ? "]" : "";
            if (node.Name == "a")
                return GetAnchorTagEndText(node);

            return _nodesWithNewlineEndText.Contains(node.Name) ? "\r\n" : string.Empty;
        }

        private static string GetAnchorTagEndText(HtmlNode node)
        {
            if (!node.Attributes.Contains("href")) return string.Empty;
            var href = node.Attributes["href"].Value.Trim();
            if (node.InnerText.IndexOf(href, StringComparison.InvariantCultureIgnoreCase) == -1)
                return "(" + href + ")";

            return string.Empty;
        }

        /// <summary>
        /// Mutable state that is shared by reference across siblings and inline descendants, and
        /// replaced for each block element.
        /// </summary>
        private class PrecedingDomTextInfo
        {
            public bool ShouldWritePrecedingWhiteSpace { get; set; }
            public bool WasLastCharWasSpace { get; set; }
            public int ListIndex { get; set; }
        }
    }
}
