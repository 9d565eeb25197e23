/*
 * Extracts double-bracketed tokens from message text as name and value pairs. GetTokensFromString
 * runs one shared regex over the text and turns each match into a Token, keeping the order in
 * which the matches appear.
 */
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.MessageProcessor.Transforms;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obverel.Services.Email.Incoming.MessageProcessor.MessageToken
{
    public class TokenParser : ITokenParser
    {
        /// <summary>
        /// Matches [[name]] or [[name:value]]. The name stops at the first colon or closing
        /// bracket, and the value runs to the next closing bracket, so [[a:b:c]] gives name a and
        /// value b:c.
        /// </summary>
        private static readonly Regex _tokenSearchPattern =
            new Regex(@"\[\[(?<name>[^:\]]+)(:(?<value>[^\]]+))?\]\]", RegexOptions.None);

        private readonly ILogger<TokenParser> _logger;

        public TokenParser(ILogger<TokenParser> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            
            _logger.LogExit(); 
        }

        public IList<Token> GetTokensFromString(string message)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new
            {
              message = message
            });
            
            // Null input yields an empty list rather than an exception.
            var result = message == null ? 
              new List<Token>() 
              : _tokenSearchPattern.Matches(message)
                .Cast<Match>()
                .Select(ConvertMatchToToken)
                .ToList();
            
            _logger.LogOutgoingValues(new { result = result }); 
            _logger.LogExit(); 

            return result;
        }

        /// <summary>
        /// The value goes through HTML-to-text conversion before trimming, so [[Priority: High]]
        /// gives name Priority and value High. A token without a value passes an empty string to
        /// the converter.
        /// </summary>
        private static Token ConvertMatchToToken(Match foundToken)
        {
            return new Token(
                foundToken.Groups["name"].Value.Trim(),
                new HtmlToText().ConvertHtml(foundToken.Groups["value"].Value).Trim()
            );
        }
    }
}
