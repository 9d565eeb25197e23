/*
 * An Error subtype detected by IsAuthorizationError; its presence clears IsSuccess.
 */
namespace Obverel.Domain.Models;

public class Unauthorized : Error
{
}
