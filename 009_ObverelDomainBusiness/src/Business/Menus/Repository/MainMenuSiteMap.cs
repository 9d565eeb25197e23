/*
 * Builds the two fixed lists of link groups for the main menu. Each group pairs a header, an icon
 * name and the pages it leads to. IssueLinks returns four issue-related groups and FeatureLinks
 * returns nine feature groups. Each call builds new lists, so a caller that edits a result does
 * not change what later calls return. Some headers hold brace placeholders such as
 * "{custom.issue.label}", which are stored here exactly as written and are not replaced by this
 * class.
 */
using System.Collections.Generic;
using Obverel.Domain.Business.Menus.Repository.Interfaces;
using Obverel.Domain.Models.Menus;


namespace Obverel.Domain.Business.Menus.Repository
{
    /// <summary>
    /// Holds no state, so every call to either method gives the same groups in the same order.
    /// </summary>
    public class MainMenuSiteMap : IMainMenuSiteMap
    {
        /// <summary>
        /// Returns the issue groups in display order: Dashboard first, then the hub, search and
        /// unassigned views, each leading to a single page.
        /// </summary>
        public IEnumerable<LinkGroup> IssueLinks()
        {
            // issues
            var linkGroups = new List<LinkGroup>
            {
                new()
                {
                    // Plain headers like this one have no placeholder, while the next three embed
                    // the issue label token in singular or plural form.
                    Header = "Dashboard",
                    Icon = Icon.HouseOne.ToString(),
                    Pages = new List<PageId>
                    {
                        PageId.Dashboard
                    }
                },
                new()
                {
                    Header = "{custom.issue.label} Hub",
                    Icon = Icon.AppWindow.ToString(),
                    Pages = new List<PageId>
                    {
                        PageId.IssuesUserIssueList
                    }
                },
                new()
                {
                    Header = "Search {custom.issue.label.plural}",
                    Icon = Icon.Search.ToString(),
                    Pages = new List<PageId>
                    {
                        PageId.IssuesSearchIssues
                    }
                },
                new()
                {
                    Header = "Unassigned {custom.issue.label.plural}",
                    Icon = Icon.AccountCircle.ToString(),
                    Pages = new List<PageId>
                    {
                        PageId.IssuesUnassignedIssues
                    }
                }
            
                
            };

            // The list is returned typed as IEnumerable, but it is a fresh List built on this
            // call.
            return linkGroups;
        }

         /// <summary>
         /// Returns the feature groups in display order, and a single group here may lead to
         /// several pages.
         /// </summary>
         public IEnumerable<LinkGroup> FeatureLinks()
         {
             // Features
             var linkGroups = new List<LinkGroup>
             {

                 new LinkGroup
                 {
                     // Reporting groups four pages under one header, so a menu entry can cover all
                     // of them.
                     Header = "Reporting",
                     Icon = Icon.FileDoc.ToString(),
                     Pages = new List<PageId>
                     {
                         PageId.Reports,
                         PageId.ReportsHistory,
                         PageId.Dashboards,
                         PageId.ReportsListing
                     }
                 },
                 new()
                 {
                     Header = "{custom.knowledgeBase.label}",
                     Icon = Icon.BookTwo.ToString(),
                     Pages = new List<PageId>
                     {
                         PageId.KnowledgeBase
                     }
                 },
                 new()
                 {
                     Header = "{custom.projects.label.plural}",
                     Icon = Icon.FolderTreeTwo.ToString(),
                     Pages = new List<PageId>
                     {
                         PageId.Projects
                     }
                 },
                 new()
                 {
                     Header = "Events",
                     Icon = Icon.Forbid.ToString(),
                     Pages = new List<PageId>
                     {
                         PageId.Events

                     }
                 },
                 new()
                 {
                     Header = "Entities",
                     Icon = Icon.Setting.ToString(),
                     Pages = new List<PageId>
                     {
                         PageId.EntitiesSetup,
                         PageId.Gateways,
                         PageId.Units,
                         PageId.Locations,
                         PageId.LocationsRegions,
                         PageId.Organizations,
                         PageId.Departments
                     }
                 },
                 new()
                 {
                     Header = "Automation",
                     Icon = Icon.ChartLineData.ToString(),
                     Pages = new List<PageId>
                     {
                         PageId.AutomationFilters,
                         PageId.AutomationRules,
                         PageId.AutomationSchedule

                     }
                 },
                 new()
                 {
                     Header = "{custom.asset.label} Management",
                     Icon = Icon.Chip.ToString(),
                     Pages = new List<PageId>
                     {
                         PageId.AssetTableNoAction,
                         PageId.InventoryNoAction,
                         PageId.InventoryAdjustInventoryView,
                         PageId.PurchaseOrderTable,
                         PageId.PurchaseOrderReceiving,
                         PageId.Vendors,
                         PageId.Manufactures,
                         PageId.RecurrtingAssets,
                         PageId.SoftwarePurchaseTable,
                         PageId.ProductsTable
                     }
                 },
                 new()
                 {
                     Header = "Surveys",
                     Icon = Icon.SurveyForm.ToString(),
                     Pages = new List<PageId>
                     {
                         PageId.SurveyTableView
                     }
                 },
                 new()
                 {
                     Header = "{custom.billing.label}",
                     Icon = Icon.MoneyBag.ToString(),
                     Pages = new List<PageId>
                     {
                        PageId.Send_Encrypted_Data
                     }
                 },

             };

             // As with IssueLinks, a new list of new LinkGroup objects is returned on every call.
             return linkGroups;
         }
    }
}
