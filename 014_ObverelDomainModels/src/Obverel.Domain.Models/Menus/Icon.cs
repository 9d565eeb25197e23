/*
 * Menu icons numbered implicitly 0 to 17; Custom is 0, the default, and appending keeps existing
 * numbers stable.
 */
namespace Obverel.Domain.Models.Menus
{
    public enum Icon
    {
        Custom,
        Home,
        Issues,
        New_Issue,
        Dashboard,
        Issue_Hub,
        Search_Issues,
        Unassigned_Issues,
        Calendar,
        Knowledge_Base,
        Projects,
        Reports,
        Scan_PC,
        Entities,
        Automation,
        Surveys,
        Billing,
        AssetManagement
    }
}
