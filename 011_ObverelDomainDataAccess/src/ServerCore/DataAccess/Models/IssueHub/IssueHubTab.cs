/*
 * Issue hub tab records. IssueHubTab holds a tab's name, order, system and active flags and last
 * edit, along with fixed Guids for the built-in tabs. IssueHubTabForAdministrationView adds to a
 * tab whether it can be toggled and a tooltip.
 */
using System;

namespace Obverel.Domain.DataAccess.Models.IssueHub
{
    public class IssueHubTabForAdministrationView : IssueHubTab
    {
        public bool CanBeToggled { get; set; }
        public string Tooltip { get; set; }

        /// <summary>
        /// Parameterless constructors on both classes allow object initializers and deserializers
        /// that set properties afterwards.
        /// </summary>
        public IssueHubTabForAdministrationView()
        {
        }

        /// <summary>
        /// Copies every IssueHubTab property from tab through the base constructor, so tab must not
        /// be null, and a property added to IssueHubTab has to be added to this call too.
        /// </summary>
        public IssueHubTabForAdministrationView(IssueHubTab tab, bool canBeToggled, string tooltip)
            : base(tab.Id, tab.DisplayName, tab.DisplayOrder, tab.IsSystem, tab.ModifiedBy, tab.ModifiedDate, tab.IsActive)
        {
            CanBeToggled = canBeToggled;
            Tooltip = tooltip;
        }
    }

    public class IssueHubTab
    {
        /// <summary>
        /// Fixed ids of the built-in tabs. Id is nullable, so == against these lifts to Guid?; for
        /// example, tab.Id == IssueHubTab.SummaryId is false when Id is null. Being static readonly
        /// rather than const, these values can't serve as switch case labels.
        /// </summary>
        public static readonly Guid RemindersId = new Guid("d060e078-3567-48fb-a6d1-9aea8ac78bb4");
        public static readonly Guid GlobalIssuesId = new Guid("1ab9e7c3-74ec-4eb8-a48a-eb0e40c834ef");
        public static readonly Guid EntererId = new Guid("f25d4207-ea26-4885-9a69-c7aefd54c353");
        public static readonly Guid SummaryId = new Guid("28754330-2a5f-40e5-8bba-e139320b28c1");
        public static readonly Guid AllOpenId = new Guid("95d253b2-5560-4377-856f-f4a04c502de8");
        public static readonly Guid SubmitterId = new Guid("f02f0031-8f28-4eca-837a-721bb012daaf");
        public static readonly Guid AssigneeId = new Guid("af768acb-07f5-4c52-9751-a12a163dadf7");
        public static readonly Guid AssigneeNextActionId = new Guid("3e96caf1-94e5-4655-bd83-9a31451c8010");
        public static readonly Guid NextActionId = new Guid("b116622f-17ff-4b2a-9ec2-5211e1681f07");
        public static readonly Guid UnAssignedId = new Guid("cd874980-969b-4cb4-963e-749b36cc46d3");
        public static readonly Guid TaskAssigneeId = new Guid("7b9683a2-0159-42fb-8c58-684288c89b14");
        public static readonly Guid TaskAvailableId = new Guid("7022e281-e8a9-47cf-ac42-5259794e518f");
        public static readonly Guid ReportsId = new Guid("368aafbb-3d9a-4aa4-98d1-cb88b057a749");

        public Guid? Id { get; set; }
        public string DisplayName { get; set; }
        public double DisplayOrder { get; set; }
        public bool IsSystem { get; set; }
        public string ModifiedBy { get; set; }
        public bool IsActive { get; set; }
        public DateTime ModifiedDate { get; set; }

        public IssueHubTab()
        {
        }

        /// <summary>
        /// Arguments go in the order id, name, order, system flag, modifier, date, active, which is
        /// the order the administration view passes them; the last parameter sets IsActive.
        /// </summary>
        public IssueHubTab(Guid? id, string displayName, double displayOrder, bool isSystem, string modifiedBy, DateTime modifiedDate, bool active)
        {
            Id = id;
            DisplayName = displayName;
            DisplayOrder = displayOrder;
            IsSystem = isSystem;
            ModifiedBy = modifiedBy;
            ModifiedDate = modifiedDate;
            IsActive = active;
        }
    }
}
