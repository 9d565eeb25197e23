/*
 * Derives from Error, so even a warning makes IsSuccess false.
 */
namespace Obverel.Domain.Models;

public class Warning : Error
{
}
