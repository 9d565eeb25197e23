/*
 * An Error subtype detected by IsNotFound; any instance makes IsSuccess false.
 */
namespace Obverel.Domain.Models;

public class NotFound : Error
{
}
