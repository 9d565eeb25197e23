/*
 * Generic pair of an id and a value, typed by TId and TValue.
 */
namespace Obverel.Domain.DataAccess.Models;

public class ComboOption<TId, TValue>
{
    public TId ComboId { get; set; }

    public TValue ComboValue { get; set; }
}
