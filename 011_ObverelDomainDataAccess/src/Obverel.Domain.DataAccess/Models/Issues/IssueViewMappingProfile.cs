/*
 * Converts a flat, paged issue row (PagedIssueView) into the ViewIssue model through AutoMapper.
 * Free-text fields pass through the legacy doubled-apostrophe HTML decoder on the way in. Each
 * related entity is stored on the row as a name, Id and Iid column trio, and a
 * ReferencedEntityHelper builder folds that trio into one referenced object on the result. Several
 * members are deliberately skipped so that other code can fill them after mapping. The map takes
 * effect only once this profile is added to a MapperConfiguration, for example by assembly
 * scanning, and is then applied through IMapper.Map.
 */
using AutoMapper;
using Obverel.Domain.DataAccess.Infrastructure;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.DataAccess.Models.Issues;

/// <summary>
/// The class holds no state of its own: everything it contributes is registered in the constructor,
/// so a configuration built without this profile has no PagedIssueView to ViewIssue map at all. Any
/// change to the row's column set or to ViewIssue's members should be mirrored here, since a member
/// added only on one side silently maps by convention or stays at its default.
/// </summary>
public class IssueViewMappingProfile : Profile
{
    /// <summary>
    /// AutoMapper runs this constructor once while it builds the configuration, not on every
    /// mapping. The lambdas are therefore stored as rules and evaluated later, for each source row
    /// that is mapped.
    /// </summary>
    public IssueViewMappingProfile()
    {
        // Members not named here (identifiers, dates and similar) still map by AutoMapper's
        // convention of matching property names. For example, a row whose AssignedToUserName,
        // AssignedToUserId and AssignedToUserIid columns are filled yields AssignedToUser =
        // BuildReferencedUser(name, id, iid); what it returns for empty columns is decided by the
        // helper. Where a member is configured twice, the later ForMember call replaces the
        // earlier rule for that member. The Ignore calls at the end leave Udfs, Assets,
        // TotalTimeOpen, AdjustedTimeOpen and Description as the ViewIssue constructor set them.
        // Because they are ignored, configuration validation does not report them as unmapped.
        CreateMap<PagedIssueView, ViewIssue>()
            .ForMember(dest => dest.Subject, opt => opt.MapFrom(src => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(src.Subject)))
            .ForMember(dest => dest.Solution, opt => opt.MapFrom(src => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(src.Solution)))
            .ForMember(dest => dest.CustomRecordField1, opt => opt.MapFrom(src => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(src.CustomRecordField1)))
            .ForMember(dest => dest.CustomRecordField2, opt => opt.MapFrom(src => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(src.CustomRecordField2)))
            .ForMember(dest => dest.CustomRecordField3, opt => opt.MapFrom(src => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(src.CustomRecordField3)))
            .ForMember(dest => dest.CustomRecordField4, opt => opt.MapFrom(src => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(src.CustomRecordField4)))
            .ForMember(dest => dest.CustomRecordField5, opt => opt.MapFrom(src => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(src.CustomRecordField5)))
            .ForMember(dest => dest.IsOpen, opt => opt.MapFrom(src => src.IsOpen))
            .ForMember(dest => dest.AssignedToUser, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedUser(src.AssignedToUserName, src.AssignedToUserId, src.AssignedToUserIid)))
            .ForMember(dest => dest.EnteredByUser, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedUser(src.EnteredByUserName, src.EnteredByUserId, src.EnteredByUserIid)))
            .ForMember(dest => dest.SubmittedByUser, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedUser(src.SubmittedByUserName, src.SubmittedByUserId, src.SubmittedByUserIid)))
            .ForMember(dest => dest.NextActionUser, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedUser(src.NextActionUserName, src.NextActionUserId, src.NextActionUserIid)))
            .ForMember(dest => dest.ClosedByUser, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedUser(src.ClosedByUserName, src.ClosedByUserId, src.ClosedByUserIid)))
            .ForMember(dest => dest.ReopenedByUser, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedUser(src.ReopenedByUserName, src.ReopenedByUserId, src.ReopenedByUserIid)))
            .ForMember(dest => dest.LastActivityByUser, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedUser(src.LastActivityByUserName, src.LastActivityByUserId, src.LastActivityByUserIid)))
            .ForMember(dest => dest.Cause, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedCause(src.CauseName, src.CauseId, src.CauseIid)))
            .ForMember(dest => dest.Class, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedClass(src.ClassName, src.ClassId, src.ClassIid)))
            .ForMember(dest => dest.ConfigItem, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedConfigItem(src.ConfigItemName, src.ConfigItemId, src.ConfigItemIid)))
            .ForMember(dest => dest.IssueType, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedIssueType(src.IssueTypeName, src.IssueTypeId, src.IssueTypeIid)))
            .ForMember(dest => dest.IssueForm, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedIssueForm(src.IssueFormName, src.IssueFormId, src.IssueFormIid)))
            .ForMember(dest => dest.Location, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedLocation(src.LocationName, src.LocationId, src.LocationIid)))
            .ForMember(dest => dest.Organization, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedOrganization(src.OrganizationName, src.OrganizationId, src.OrganizationIid)))
            .ForMember(dest => dest.Priority, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedPriority(src.PriorityName, src.PriorityId, src.PriorityIid)))
            .ForMember(dest => dest.Project, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedProject(src.ProjectName, src.ProjectId, src.ProjectIid)))
            .ForMember(dest => dest.IssueTemplate, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedIssueTemplate(src.IssueTemplateName, src.IssueTemplateId, src.IssueTemplateIid)))
            .ForMember(dest => dest.ResponsibleDepartment, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedDepartment(src.ResponsibleDepartmentName, src.ResponsibleDepartmentId, src.ResponsibleDepartmentIid)))
            .ForMember(dest => dest.Severity, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedSeverity(src.SeverityName, src.SeverityId, src.SeverityIid)))
            .ForMember(dest => dest.ServiceLevel, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedServiceLevel(src.ServiceLevelName, src.ServiceLevelId, src.ServiceLevelIid)))
            .ForMember(dest => dest.SubStatus, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedSubStatus(src.SubStatusName, src.SubStatusId, src.SubStatusIid)))
            .ForMember(dest => dest.SubType1, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedIssueSubType(src.SubType1Name, src.SubType1Id, src.SubType1Iid)))
            .ForMember(dest => dest.SubType2, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedIssueSubType(src.SubType2Name, src.SubType2Id, src.SubType2Iid)))
            .ForMember(dest => dest.SubType3, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedIssueSubType(src.SubType3Name, src.SubType3Id, src.SubType3Iid)))
            .ForMember(dest => dest.SubType4, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedIssueSubType(src.SubType4Name, src.SubType4Id, src.SubType4Iid)))
            .ForMember(dest => dest.ParentIssue, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedIssueSubType(src.ParentIssueName, src.ParentIssueId, src.ParentIssueIid)))
            .ForMember(dest => dest.EnteredByUser, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedUser(src.EnteredByUserName, src.EnteredByUserId, src.EnteredByUserIid)))
            .ForMember(dest => dest.SubmittedByUser, opt => opt.MapFrom(src => ReferencedEntityHelper.BuildReferencedUser(src.SubmittedByUserName, src.SubmittedByUserId, src.SubmittedByUserIid)))
            .ForMember(dest => dest.Udfs, opt => opt.Ignore())
            .ForMember(dest => dest.Assets, opt => opt.Ignore())
            .ForMember(dest => dest.TotalTimeOpen, opt => opt.Ignore())
            .ForMember(dest => dest.AdjustedTimeOpen, opt => opt.Ignore())
            .ForMember(dest => dest.Description, opt => opt.Ignore());
    }
}
