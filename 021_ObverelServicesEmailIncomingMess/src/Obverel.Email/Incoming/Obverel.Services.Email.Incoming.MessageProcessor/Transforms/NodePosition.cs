/*
 * Describes a span by its start index and length, and optionally by the text node and parent it
 * came from. EndingPosition is inclusive: start 10 with length 4 gives 13. Spans for regex matches
 * carry no node.
 */
using HtmlAgilityPack;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Transforms
{
    public class NodePosition
    {
        public int StartPosition { get; }
        public int TotalLength { get; }
        public int EndingPosition => StartPosition + (TotalLength - 1);
        public HtmlTextNode WorkingNode { get; }
        // ReSharper disable once InconsistentNaming
        public HtmlNode ParentNode { get; }

        public NodePosition(int startingPosition, int totalLength)
        {
            StartPosition = startingPosition;
            TotalLength = totalLength;
        }

        public NodePosition(int startingPosition, int totalLength, HtmlTextNode workingNode, HtmlNode parentNode)
            : this(startingPosition, totalLength)
        {
            WorkingNode = workingNode;
            ParentNode = parentNode;
        }
    }
}
