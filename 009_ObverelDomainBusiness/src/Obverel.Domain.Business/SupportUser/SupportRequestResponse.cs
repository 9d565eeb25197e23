/*
 * Empty class with no members, so instances carry no data.
 */
namespace Obverel.Domain.Business.SupportUser;

public class SupportRequestResponse
{
}
