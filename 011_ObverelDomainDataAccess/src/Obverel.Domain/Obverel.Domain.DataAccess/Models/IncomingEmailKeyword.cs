/*
 * Holds an incoming email keyword's numeric Id and Keyword text.
 */
namespace Obverel.Domain.DataAccess.Models;

public class IncomingEmailKeyword
{
    public int Id { get; set; }

    public string Keyword { get; set; }
}
