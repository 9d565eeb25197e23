/*
 * Combo option with an added IsSelected flag that stays false until set.
 */
namespace Obverel.Domain.DataAccess.Models;

public class SelectableComboOption<TId, TValue> : ComboOption<TId, TValue>
{
    public bool IsSelected { get; set; }
}
