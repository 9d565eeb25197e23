/*
 * An informational message that is not an Error, so IsSuccess stays true.
 */
namespace Obverel.Domain.Models;

public class Success : Information
{
}
