/*
 * An informational message that is not an Error, so it leaves IsSuccess true.
 */
namespace Obverel.Domain.Models;

public class Notice : Information
{
}
