/*
 * Strips prefixes such as "o:" from element names, end-tag names and attribute names throughout
 * the document, recursing from the root and skipping text nodes. Only the part up to the first
 * colon is removed: "o:p" becomes "p" and "xmlns:o" becomes "o". End tags are renamed too, so that
 * they keep matching their start tags.
 */
using HtmlAgilityPack;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Transforms;

internal static class RemoveNamespacesFromHtml
{
    public static HtmlDocument Transform(HtmlDocument htmlDocument)
    {
        var htmlDocumentToBeTransformed = htmlDocument;

        RemoveNamespaceFromNodeAndChildren(htmlDocumentToBeTransformed.DocumentNode);

        return htmlDocumentToBeTransformed;
    }

    private static void RemoveNamespaceFromNodeAndChildren(HtmlNode node)
    {
        RemoveNamespaceFromNode(node);

        foreach (var childNode in node.ChildNodes)
        {
            RemoveNamespaceFromNodeAndChildren(childNode);
        }
    }

    private static void RemoveNamespaceFromNode(HtmlNode node)
    {
        if (node.Name == "#text")
        {
            return;
        }

        node.Name = RemoveNamespaceFromString(node.Name);

        if (node.EndNode != null) node.EndNode.Name = RemoveNamespaceFromString(node.EndNode.Name);

        foreach (var attribute in node.Attributes)
        {
            attribute.Name = RemoveNamespaceFromString(attribute.Name);
        }
    }

    private static string RemoveNamespaceFromString(string name)
    {
        var position = name.IndexOf(":", StringComparison.Ordinal);
        // A name with no colon, or with a colon at index 0, is returned unchanged.
        return position > 0 ? name.Substring(position + 1) : name;
    }
}
