using System;
using System.Linq;
using System.Text.RegularExpressions;
using Obverel.Services.Email.Common.ExtensionMethods;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class EmailSubject : IEmailSubject
    {
        private static readonly Regex _matchConsecutiveDigitsAtStart = new Regex("^\\d+", RegexOptions.Compiled);

        private static readonly string[] _indicators = new[]
        {
            //region Submitter Indicators
            "RE:", // Reply
            "FW:", // Forward
            "FWD:", // Forward
            //endregion

            //region Responder Indicators
            "AW:", // German Reply
            "FS:", // German Forward
            "VS:", // Finish Reply
            "WG:", // German Forward
            "VB:", // Swedish Reply
            "VL:", // Swedish Forward
            "SV:", // Swedish and Norwegian Reply
            "ODP:", // Polish Reply
            "BETR:", // Polish Forward
            "CV:", // Portuguese Reply
            "회신:", // Korean Reply /the following headers were localized but the obverel expection for them all uses [?] regardless.
            "RES:", // French Reply, Italian Reply
            "Antw:", // Dutch Reply
            "Doorst:", // Danish Reply
            "REF:", // Catalan Reply
            "TR:", // Catalan Forward
            "Vá:", // Hungarian Reply
            "Továbbítás:", // Hungarian Forward
            "R:", // Italian Reply
            "RIF:", // Italian Forward
            "I:", // Esperanto Reply
            "BLS:", // Romanian Reply
            "TRS:", // Romanian Forward
            "RV:", // Romanian Alt Forward
            "ENC:", // Romanian Alt Forward
            "PD:", // Lithuanian Alt Forward
            "YNT:", // Lithuanian Alt Forward
            "ILT:", // Lithuanian Alt Reply
            "ATB:", // Maltese Alt Reply
            "YML:", // Maltese Alt Forward
            "??:", // Turkish Alt Reply
            "İLT:", // Turkish Reply
            "ΑΠ:", // Greek Reply
            "ΠΡΘ:", // Greek Forward
            "ΣΧΕΤ:", // Greek Alt Forward
            "הועבר:", // Hebrew Forward
            "השב:", // Hebrew Forward
            "إعادة توجيه:", // Arabic Forward
            "رد:", // Arabic Reply
            "பதில்:", // Tamil Reply
            "முன்னனுப்பு:", // Tamil Forward
            "回复:", // Simplified Chinese Reply
            "回覆:", // Traditional Chinese Reply
            "轉寄:", // Traditional Chinese Forward
            "转发:", // Simplified Chinese Forward
            //endregion
        };

        private readonly ILogger<EmailSubject> _logger;

        public EmailSubject(ILogger<EmailSubject> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _logger.LogExit();
        }

        public bool IsReply(string emailSubject)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new { emailSubject });
            var result = false;
            if (emailSubject != null)
            {
                var regexIndicators = string.Join("|", _indicators).Replace("?", "\\?");
                result = Regex.IsMatch(emailSubject, $"(^|[^\\w])({regexIndicators})", RegexOptions.IgnoreCase);
            }
            _logger.LogOutgoingValues(new { result });
            _logger.LogExit();
            return result;
        }

        /// <exception cref="ArgumentNullException">If issueLabel is <b>null</b>.</exception>
        /// <exception cref="ArgumentException">If issueLabel is an empty string.</exception>
        public int? GetIssueNumber(string emailSubject, string issueLabel)
        {
            int? result = null;
            _logger.LogEntry();
            _logger.LogIncomingValues(new { emailSubject, issueLabel });
            if (!string.IsNullOrWhiteSpace(emailSubject))
            {
                ValidateIssueLabelParameterValue(issueLabel);
                var issueNumberIndicator = $"{issueLabel} #";
                var parts = Regex.Split(emailSubject, issueNumberIndicator, RegexOptions.IgnoreCase);
                if (parts.Length >= 2)
                {
                    // Get the consecutive digits at the start of the second peart
                    var match = _matchConsecutiveDigitsAtStart.Match(parts[1].Trim());
                    if (match.Success)
                    {
                        result = int.TryParse(match.Value, out int junk) ? (int?)junk : null;
                    }
                }
            }
            _logger.LogOutgoingValues(new { result });
            _logger.LogExit();
            return result;
        }

        private static void ValidateIssueLabelParameterValue(string issueLabel)
        {
            if (issueLabel == null)
            {
                throw new ArgumentNullException(nameof(issueLabel));
            }
            if (string.IsNullOrWhiteSpace(issueLabel))
            {
                throw new ArgumentException(nameof(issueLabel));
            }
        }
    }
}
