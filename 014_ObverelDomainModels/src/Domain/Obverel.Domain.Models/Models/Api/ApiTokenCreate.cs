/*
 * Adds no members to ApiTokenBase, so it carries exactly the shared token fields.
 */
namespace Obverel.Domain.Models.Api;

public class ApiTokenCreate : ApiTokenBase
{
}
