/*
 * Declares an asynchronous token search that returns one page of results for an internal filter.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Tokens;

namespace Obverel.Domain.DataAccess.Repository.Tokens.Interfaces;

public interface IIssueTokenRepository
{
    Task<Paged<Token>> Search(TokenInternalFilter filter, string? initiatingUserId);
}
