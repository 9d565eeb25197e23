using HtmlAgilityPack;
using Obverel.Services.Email.Common.ExtensionMethods;
using System.Collections.Generic;
using System.Linq;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Transforms
{
    internal static class HtmlAgilityPackInteractor
    {
        public static string GetTextBodyFromTextNodes(HtmlDocument htmlDocument)
        {
            // Joins the text of every text node in document order. SelectNodes returns null when
            // nothing matches, and that case is guarded here.
            return string.Concat(htmlDocument.DocumentNode.SelectNodes("//text()").EmptyEnumerableIfNull().Select(node => node.InnerText));
        }

        public static HtmlDocument GetHtmlDocumentFromText(string htmlText)
        {
            // A null input loads as an empty document instead of failing.
            htmlText = htmlText ?? string.Empty;

            //HtmlAgility pack was patterned after the Firefox behavior.
            //IE will accept elements wrapped in a pair of open/close tags where as FF will now accept null elements
            //Example: <br /> isn't valid.  Needs to be <br/>
            var doc = new HtmlDocument
            {
                OptionFixNestedTags = true,
                OptionWriteEmptyNodes = true
            };
            doc.LoadHtml(htmlText);

            return doc;
        }

        public static HtmlNode CreateHtmlNode(string htmlText)
        {
            return HtmlNode.CreateNode(htmlText);
        }

        /// <summary>
        /// Offsets are cumulative over the same concatenation GetTextBodyFromTextNodes builds. For
        /// example, texts "ab" and "cde" give (0,2) and (2,3).
        /// </summary>
        public static IList<NodePosition> GetTextNodePositionsFromHtmlDocument(HtmlDocument htmlDocument)
        {
            var currentPosition = 0;

            var list = new List<NodePosition>();

            var textNodes = htmlDocument.DocumentNode?.SelectNodes("//text()");
            if (textNodes != null)
            {
                foreach (HtmlTextNode node in textNodes)
                {
                    list.Add(new NodePosition(currentPosition, node.InnerText.Length, node, node.ParentNode));
                    currentPosition += node.InnerText.Length;
                }
            }

            return list;
        }
    }
}
