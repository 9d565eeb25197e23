/*
 * Holds a numeric Id and a Server string, both freely settable.
 */
namespace Obverel.Domain.DataAccess.Models;

public class ADParameters
{
    public int Id { get; set; }

    public string Server { get; set; }
}
