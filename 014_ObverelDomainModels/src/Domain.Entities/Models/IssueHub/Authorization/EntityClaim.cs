using System.Text.Json.Serialization;

namespace Obverel.Domain.Models.Authorization
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum EntityClaim
    {
        Issue_View,
        Issue_Note_Add,
        Issue_Note_Edit,
        Issue_UserDefinedField_View,
        Billing_lineItems_Manage,
        Billing_WorkOrder_View,
        Billing_Invoices_View,
        Issue_ManageAttachments,
        Issue_Assign,
        Issue_NextAction,
        Issue_Edit,
        Issue_Distribution,
        Issue_Close,
        Issue_Delete,
        KnowledgeBase_Articles_AddFromIssue,
        KnowledgeBase_Articles_Archive,
        Calendar_Events_CreateFromIssue,
        RecurringIssue_CreateFromIssue,

        Issue_Clone,
        Issue_ViewChangeLog,
        Issue_LinkToGlobal,
        Issue_PromoteToGlobal,
        GlobalIssue_Settings_Manage,

        Users_User_Edit,
        Users_User_ApiV2_Tokens,
        Users_User_ChangePassword,
        Users_User_Clone,
        Users_User_Distribution,
        Users_User_View,
        Users_User_GetProfile,

        Organization_View,

        QuickNote_Edit,
        QuickNote_Delete,
        QuickNote_AddAttachments,
        QuickNoteShare_Edit,
        QuickNoteShare_Delete,

        QuickNote_View,
        QuickNoteAttachment_View,
        QuickNoteAttachment_Delete,
        QuickNoteAttachment_Edit_Visibility,
            
        SavedSearch_View,
        ScheduledIssue_View, 
        IssueTemplate_View,

        IssueAttachment_View,
        IssueAttachment_Delete,
        IssueAttachment_Edit_Visibility,
        Issue_Edit_ViewLocation,
        Issue_Edit_SetResponsibleDepartment,
        Issue_Edit_SetAsset,

    }
}
