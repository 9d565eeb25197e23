/*
 * Issues and checks single-use password reset tokens, keeping at most one stored token per user.
 * Creating a token makes a random Guid, deletes every token already stored for that user and
 * inserts the new one; any failure is traced and turns into a null result. A lookup finds the
 * stored token and loads all of that user's tokens newest first. It deletes all but the newest,
 * and returns the newest only when it is unexpired and equals the token supplied. The expiry age
 * is read from an application parameter on every check and capped by the constant limit.
 */
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models.User;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Authentication.Passwords
{
    public class ResetTokenManager : IResetTokenManager
    {
        /// <summary>
        /// 7 days in hours
        /// </summary>
        private const int _maxResetTokenAgeUpperLimitInHours = 168;
        private readonly IUserResetTokenRepository _tokenRepository;
        private readonly IParametersRepository _parameterRepository;
        private readonly ITracingInteractor _tracingInteractor;

        public ResetTokenManager(
            IUserResetTokenRepository tokenRepository,
            IParametersRepository parameterRepository,
            ITracingInteractor tracingInteractor)
        {
            _tokenRepository = tokenRepository;
            _parameterRepository = parameterRepository;
            _tracingInteractor = tracingInteractor;
        }

        private static Guid GenerateSecureToken()
        {
            // The Guid(byte[]) constructor needs exactly 16 bytes, and they are filled from the
            // cryptographic random generator.
            byte[] randomBytes = new byte[16];
            using (var randomNumberGenerator = RandomNumberGenerator.Create())
            {
                randomNumberGenerator.GetBytes(randomBytes);
                return new Guid(randomBytes);
            }
        }

        private static async Task<List<ViewUserResetToken>> RetrieveResetTokensForUser(int userNbr,
            IUserResetTokenRepository tokenRepository)
        {
            // Newest first, so index 0 is the token the rest of the class treats as current and
            // Skip(1) yields only older ones.
            return (await tokenRepository.GetByUserNbr(userNbr))
                .OrderByDescending(t => t.CreatedDate)
                .ToList();
        }

        private static async Task CleanupOldResetTokens(IReadOnlyCollection<ViewUserResetToken> tokens,
            IUserResetTokenRepository tokenRepository)
        {
            // With zero or one token there is nothing older to remove.
            if (tokens.Count > 1)
            {
                await DeleteTokensInList(tokenRepository, tokens.Skip(1));
            }
        }

        private static Task DeleteTokensInList(IUserResetTokenRepository tokenRepository, params ViewUserResetToken[] tokens)
            => DeleteTokensInList(tokenRepository, (IEnumerable<ViewUserResetToken>)tokens);

        private static async Task DeleteTokensInList(IUserResetTokenRepository tokenRepository, IEnumerable<ViewUserResetToken> tokens)
        {
            foreach (var token in tokens)
            {
                // Deletes run one after another, each awaited before the next starts.
                await tokenRepository.Delete(token);
            }
        }

        private static ViewUserResetToken GenerateToken(int userNbr, ResetTokenContext context)
        {
            return new ViewUserResetToken()
            {
                UserNbr = userNbr,
                Token = GenerateSecureToken(),
                CreatedDate = DateTime.UtcNow,
                Context = (int)context
            };
        }

        private async Task<bool> TrySaveToken(ViewUserResetToken token)
        {
            try
            {
                // Removing every existing token first means only the newly inserted one can pass
                // validation afterwards.
                var otherTokens = await RetrieveResetTokensForUser(token.UserNbr, _tokenRepository);
                await DeleteTokensInList(_tokenRepository, otherTokens);
                await _tokenRepository.Insert(token);
                return true;
            }
            catch (Exception ex)
            {
                // A failure in the load, delete or insert is traced and reported as false instead
                // of propagating; deletions already made stay made.
                _tracingInteractor.WriteExceptionEvent(ex);
            }

            return false;
        }

        private async Task<ViewUserResetToken> GetLatestValidResetTokenForUser(Guid resetToken)
        {
            var storedToken = await _tokenRepository.GetByToken(resetToken);
            if (storedToken is null)
            {
                return null;
            }

            // The list includes the token just looked up; the cleanup removes all but tokens[0]
            // from storage, while the in-memory list keeps every entry.
            var tokens = await RetrieveResetTokensForUser(storedToken.UserNbr, _tokenRepository);
            await CleanupOldResetTokens(tokens, _tokenRepository);

            var tokenReceived = tokens.FirstOrDefault();
            // A null tokenReceived never counts as expired, because HasTokenExpired then measures
            // from DateTime.MaxValue and gets a negative span; it then fails the equality test and
            // null is returned.
            if (await HasTokenExpired(tokenReceived))
            {
                await DeleteTokensInList(_tokenRepository, tokenReceived);
            }
            else if (tokenReceived?.Token == resetToken)
            {
                return tokenReceived;
            }

            return null;
        }

        private async Task<TimeSpan> GetMaxResetTokenAge()
        {
            var maxResetTokenAgeSetting = await _parameterRepository.GetParameterValueAsString(Globals.ApplicationParameter.MaxResetTokenAgeInHours);

            // A missing or non-numeric parameter falls back to 1 hour; for example "abc" gives 1
            // and "24" gives 24.
            int maxResetTokenAge = int.TryParse(maxResetTokenAgeSetting, out int parsedMaxResetTokenAge) ? parsedMaxResetTokenAge : 1;
            maxResetTokenAge = maxResetTokenAge > _maxResetTokenAgeUpperLimitInHours ? _maxResetTokenAgeUpperLimitInHours : maxResetTokenAge;

            return TimeSpan.FromHours(maxResetTokenAge);
        }

        private async Task<bool> HasTokenExpired(ViewUserResetToken resetToken)
        {
            // Holds the time elapsed since creation; for a token created 3 hours ago with a 1 hour
            // limit, 3h > 1h, so it has expired.
            var remainingTime = DateTime.UtcNow - (resetToken?.CreatedDate ?? DateTime.MaxValue);
            var maxResetTokenAge = await GetMaxResetTokenAge();

            return remainingTime > maxResetTokenAge;
        }

        public async Task<ViewUserResetToken> GetLatestValidResetTokenOrDefaultAsync(Guid resetToken)
        {
            return await GetLatestValidResetTokenForUser(resetToken);
        }

        public async Task ClearTokenAsync(ViewUserResetToken token)
        {
            // Deletes every token stored for the token's user, not just the one passed in.
            var otherTokens = await RetrieveResetTokensForUser(token.UserNbr, _tokenRepository);
            await DeleteTokensInList(_tokenRepository, otherTokens);
        }

        public async Task<ViewUserResetToken> CreatePasswordResetTokenForUser(
            int userNbr, ResetTokenContext context)
        {
            var token = GenerateToken(userNbr, context);
            // Null signals that the save failed and the exception was traced.
            return await TrySaveToken(token) ? token : null;
        }
    }
}
