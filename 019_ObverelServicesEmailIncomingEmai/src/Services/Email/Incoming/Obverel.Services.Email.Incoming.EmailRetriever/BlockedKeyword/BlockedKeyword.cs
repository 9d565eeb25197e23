/*
 * Holds one blocked keyword text and a flag choosing exact whole-value matching over substring
 * matching.
 */
namespace Obverel.Services.Email.Incoming.EmailRetriever.BlockedKeyword
{
    public class BlockedKeyword
    {
        public string Value;
        public bool IsExactMatch;

        public BlockedKeyword(string value, bool isExactMatch)
        {
            Value = value;
            IsExactMatch = isExactMatch;
        }
    }
}
