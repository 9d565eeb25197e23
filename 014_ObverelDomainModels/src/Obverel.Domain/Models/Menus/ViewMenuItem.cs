/*
 * Pairs one menu record id with its menu id, name and page.
 */
namespace Obverel.Domain.Models.Menus
{
    public class ViewMenuItem
    {
        public int RecordID { get; set; }
        public int MenuID { get; set; }
        public string MenuName { get; set; }
        public string MenuPage { get; set; }
    }
}
