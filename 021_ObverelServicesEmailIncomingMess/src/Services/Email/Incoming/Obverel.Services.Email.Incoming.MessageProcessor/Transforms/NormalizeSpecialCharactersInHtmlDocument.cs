/*
 * Normalises special characters in every text node of a document. Each text node is found by
 * XPath, and its HTML is decoded. The text then goes through NormalizeSpecialCharactersInText and
 * is encoded again. A new node built from the result replaces the old one under the same parent. A
 * null XPath result goes through EmptyEnumerableIfNull before the loop.
 */
using HtmlAgilityPack;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Services.Email.Common.ExtensionMethods;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Transforms
{
    public static class NormalizeSpecialCharactersInHtmlDocument
    {
        public static HtmlDocument Transform(HtmlDocument htmlDocument)
        {
            ApplyTransformToTextNodes(htmlDocument);

            return htmlDocument;
        }

        private static void ApplyTransformToTextNodes(HtmlDocument htmlDocumentToTransform)
        {
            foreach (var htmlNode in (htmlDocumentToTransform.DocumentNode.SelectNodes("//text()")).EmptyEnumerableIfNull())
            {
                ApplyTransformToTextNode(htmlNode);
            }
        }

        private static void ApplyTransformToTextNode(HtmlNode htmlNode)
        {
            htmlNode.ParentNode.ReplaceChild(HtmlAgilityPackInteractor.CreateHtmlNode(NormalizeNodeText(htmlNode.InnerHtml)), htmlNode);
        }

        private static string NormalizeNodeText(string text)
        {
            // Decoding first lets characters that are written as entities be matched by the
            // normalisations.
            return StringAsHtml.Encode(NormalizeSpecialCharactersInText.Transform(StringAsHtml.Decode(text)));
        }
    }
}
