/*
 * An Error subtype; its presence sets IsConflict and clears IsSuccess.
 */
namespace Obverel.Domain.Models;

public class Conflict : Error
{
}
