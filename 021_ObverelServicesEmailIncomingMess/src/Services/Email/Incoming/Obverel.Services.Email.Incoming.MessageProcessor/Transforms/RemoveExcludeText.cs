/*
 * Removes configured exclusion phrases from the text of an HTML document, even when a phrase spans
 * several text nodes. Transform loads the phrases from the repository and HTML-encodes each one.
 * Each becomes a case-insensitive regex that ignores whitespace differences, and the regex is
 * matched against the text body of all text nodes. Every node span that overlaps a match is cut,
 * and the node is replaced by a new node built from what remains. Node positions are computed once
 * per phrase and reused for all of that phrase's matches.
 */
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Transforms
{
    public class RemoveExcludeText : IRemoveExcludeText
    {
        /// <summary>
        /// Turns each whitespace run in the phrase into optional whitespace, so "thank you" also
        /// matches "thank\nyou" and "thankyou".
        /// </summary>
        private static readonly Regex _replaceWhiteSpaceRegex = new("[\\s\\r\\n]+", RegexOptions.Compiled);

        /// <summary>
        /// Prefixes each regex metacharacter with a backslash so that the phrase is matched
        /// literally.
        /// </summary>
        private static readonly Regex _replaceRegexQuantifiers =
            new(@"([.^$*+?()[{\\|])", RegexOptions.Compiled);

        private readonly IIemExcludeTextRepository _excludeTextRepository;

        public RemoveExcludeText(IIemExcludeTextRepository excludeTextRepository)
        {
            _excludeTextRepository = excludeTextRepository;
        }

        public async Task<HtmlDocument> Transform(HtmlDocument document)
        {
            var excludeValues = await _excludeTextRepository.GetIemExcludeTextItems();
            return PerformExcludeTextRemovalProcess(excludeValues, document);
        }

        /// <summary>
        /// Escaping runs first so that the inserted character class is not escaped itself. Example:
        /// "a.b  c" becomes a\.b[\s\r\n]*c.
        /// </summary>
        private static string GenerateWhitespaceLenientSafeRegexFromSearchText(string textValue)
        {
            var replaceRegexQuantifierEscapedValue = _replaceRegexQuantifiers.Replace(textValue, @"\$1");
            return _replaceWhiteSpaceRegex.Replace(replaceRegexQuantifierEscapedValue, "[\\s\\r\\n]*");
        }

        /// <summary>
        /// Overlap test on inclusive ranges: either end of the node lies in the match, or the match
        /// lies wholly inside the node. Example: node 5-9 and match 8-12 overlap because 9 lies in
        /// 8-12.
        /// </summary>
        private static bool DoesNodeContainAnyTextToBeRemoved(NodePosition documentNode, NodePosition excludeTextMatch)
        {
            return IsNumberBetweenRange(documentNode.StartPosition, excludeTextMatch.StartPosition, excludeTextMatch.EndingPosition)
                   || IsNumberBetweenRange(documentNode.EndingPosition, excludeTextMatch.StartPosition, excludeTextMatch.EndingPosition)
                   || (IsNumberBetweenRange(excludeTextMatch.StartPosition, documentNode.StartPosition, documentNode.EndingPosition)
                       && IsNumberBetweenRange(excludeTextMatch.EndingPosition, documentNode.StartPosition, documentNode.EndingPosition));
        }

        private static bool IsNumberBetweenRange(int numberToCheck, int startRange, int endRange)
        {
            return numberToCheck.IsBetweenInclusive(startRange, endRange);
        }

        private static IEnumerable<NodePosition> GetNodePositionsForTextNodesContainingAnyTextToBeRemoved(IList<NodePosition> textNodePositions, NodePosition htmlDocumentExcludeTextMatch)
        {
            return textNodePositions
                .Where(innerNode => DoesNodeContainAnyTextToBeRemoved(innerNode, htmlDocumentExcludeTextMatch));
        }

        private static void ReplaceWorkingNodeWithAlteredNode(string nodeContents, NodePosition nodePosition)
        {
            // ReSharper disable once InconsistentNaming
            var parentNode = nodePosition.ParentNode;
            var workingNode = nodePosition.WorkingNode;

            // Leaves things unchanged when the working node has already been replaced, for example
            // by an earlier match of the same phrase in this node.
            if (!parentNode.ChildNodes.Contains(workingNode))
            {
                return;
            }

            var nodeToReplace = HtmlAgilityPackInteractor.CreateHtmlNode(nodeContents);

            parentNode.ReplaceChild(nodeToReplace, workingNode);
        }

        private static string RemoveExcludedTextFromHtmlNode(string excludedText, NodePosition node)
        {
            // Removes every occurrence of the phrase in this node, not only the matched one, using
            // the same lenient, case-insensitive pattern.
            return Regex.Replace(node.WorkingNode.InnerHtml,
                GenerateWhitespaceLenientSafeRegexFromSearchText(excludedText),
                string.Empty,
                RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Chooses what the node keeps from where the match starts. If the match starts before the
        /// node, the text after the match is kept. If it starts at the same point, the match is cut
        /// out when it ends inside the node; otherwise the node is emptied. If it starts later, the
        /// match is cut out when it fits inside the node; otherwise only the text before it is
        /// kept.
        /// </summary>
        private static void RemoveExcludeTextFromDocumentNodes(NodePosition htmlDocumentExcludeTextMatch, NodePosition node, string excludedText)
        {
            var replacedInnerHtml = string.Empty;

            if (DoesExcludeTextStartBeforeNodeStartPosition(htmlDocumentExcludeTextMatch, node))
            {
                // This is the offset of the match's last character in the node. Example: a node at
                // 10 with length 8 and a match over 5-12 give offset 2, so characters from index 3
                // remain, which are positions 13-17. A match ending at 17 or later empties the
                // node.
                var startPositionOfNonMatchedText = htmlDocumentExcludeTextMatch.EndingPosition - node.StartPosition;
                replacedInnerHtml = startPositionOfNonMatchedText < node.TotalLength ? node.WorkingNode.InnerHtml.Substring(startPositionOfNonMatchedText + 1) : string.Empty;
            }
            else if (IsExcludeTextStartPositionSameAsNodeStartPosition(htmlDocumentExcludeTextMatch, node))
            {
                replacedInnerHtml = IsExcludeTextMatchCompletelyWithinNode(htmlDocumentExcludeTextMatch, node)
                    ? RemoveExcludedTextFromHtmlNode(excludedText, node)
                    : string.Empty;
            }
            else if (DoesExcludeTextStartAfterNodeStartPosition(htmlDocumentExcludeTextMatch, node))
            {
                // Example: a node at 10 with length 8 and a match at 14 with length 6 give offset
                // 4. Since 6 < 4 is false, the node keeps its first 4 characters, positions 10-13.
                replacedInnerHtml = IsExcludeTextMatchCompletelyWithinNode(htmlDocumentExcludeTextMatch, node)
                    ? RemoveExcludedTextFromHtmlNode(excludedText, node)
                    : node.WorkingNode.InnerHtml.Substring(0, GetOffsetOfMatchStartPositionWithinNode(htmlDocumentExcludeTextMatch, node));
            }

            ReplaceWorkingNodeWithAlteredNode(replacedInnerHtml, node);
        }

        private static int GetOffsetOfMatchStartPositionWithinNode(NodePosition htmlDocumentExcludeTextMatch, NodePosition node)
        {
            return htmlDocumentExcludeTextMatch.StartPosition - node.StartPosition;
        }

        private static bool IsExcludeTextMatchCompletelyWithinNode(NodePosition htmlDocumentExcludeTextMatch, NodePosition node)
        {
            // True only when the match ends before the node's last character. Example: a node at
            // 10 with length 8 and a match at 12 with length 5 give 5 < 6.
            return htmlDocumentExcludeTextMatch.TotalLength < node.TotalLength - GetOffsetOfMatchStartPositionWithinNode(htmlDocumentExcludeTextMatch, node);
        }

        private static bool DoesExcludeTextStartAfterNodeStartPosition(NodePosition htmlDocumentExcludeTextMatch, NodePosition node)
        {
            return htmlDocumentExcludeTextMatch.StartPosition > node.StartPosition;
        }

        private static bool IsExcludeTextStartPositionSameAsNodeStartPosition(NodePosition htmlDocumentExcludeTextMatch, NodePosition node)
        {
            return htmlDocumentExcludeTextMatch.StartPosition == node.StartPosition;
        }

        private static bool DoesExcludeTextStartBeforeNodeStartPosition(NodePosition htmlDocumentExcludeTextMatch, NodePosition node)
        {
            return htmlDocumentExcludeTextMatch.StartPosition < node.StartPosition;
        }

        private static HtmlDocument PerformExcludeTextRemovalProcess(IList<string> excludedTextValues, HtmlDocument htmlDocument)
        {
            foreach (var excludedTextValue in excludedTextValues)
            {
                // Encoded so that the phrase is compared in the same HTML form that InnerHtml
                // gives when nodes are cut.
                RemoveExcludedTextFromHtmlDocument(StringAsHtml.Encode(excludedTextValue), htmlDocument);
            }

            return htmlDocument;
        }

        private static void RemoveExcludedTextFromHtmlDocument(string excludedText, HtmlDocument htmlDocument)
        {
            var allHtmlDocumentExcludeTextMatches = GetMatchedTextPositions(excludedText, HtmlAgilityPackInteractor.GetTextBodyFromTextNodes(htmlDocument));
            var documentNodes = HtmlAgilityPackInteractor.GetTextNodePositionsFromHtmlDocument(htmlDocument);

            RemoveExcludeTextMatchesFromTextNodes(allHtmlDocumentExcludeTextMatches, documentNodes, excludedText);
        }

        private static void RemoveExcludeTextMatchesFromTextNodes(IEnumerable<NodePosition> htmlDocumentExcludeTextMatches, IList<NodePosition> textNodePositions, string excludedText)
        {
            foreach (var htmlDocumentExcludeTextMatch in htmlDocumentExcludeTextMatches)
            {
                RemoveExcludeTextMatchFromTextNodes(textNodePositions, htmlDocumentExcludeTextMatch, excludedText);
            }
        }

        private static void RemoveExcludeTextMatchFromTextNodes(IList<NodePosition> textNodePositions, NodePosition htmlDocumentExcludeTextMatch, string excludedText)
        {
            // Filters the node spans lazily and cuts each overlapping node on its own. A match
            // over three nodes trims the end of the first, empties the middle one and trims the
            // start of the last.
            var textNodePositionsToBeUpdated = GetNodePositionsForTextNodesContainingAnyTextToBeRemoved(textNodePositions, htmlDocumentExcludeTextMatch);

            foreach (var node in textNodePositionsToBeUpdated)
            {
                RemoveExcludeTextFromDocumentNodes(htmlDocumentExcludeTextMatch, node, excludedText);
            }
        }

        private static IEnumerable<NodePosition> GetMatchedTextPositions(string textToBeFound, string textToBeSearched)
        {
            var regex = new Regex(GenerateWhitespaceLenientSafeRegexFromSearchText(textToBeFound), RegexOptions.IgnoreCase);

            return regex.Matches(textToBeSearched)
                .Select(match => new NodePosition(match.Index, match.Length))
                .ToList();
        }
    }
}
