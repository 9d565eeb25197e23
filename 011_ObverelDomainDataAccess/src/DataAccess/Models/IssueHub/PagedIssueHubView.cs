/*
 * Existing issue hub view extended with the TotalItems count that IPagedSql requires and the
 * view's Restrictions.
 */
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.Models.IssueHubViews;

namespace Obverel.Domain.DataAccess.Models.IssueHub
{
    public class PagedIssueHubView : ExistingIssueHubView, IPagedSql
    {
        public int TotalItems { get; set; }
        public Restrictions Restrictions { get; set; }

        public PagedIssueHubView() : base()
        {
        }
    }
}
