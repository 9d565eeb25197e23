/*
 * Defines the AutoMapper rules that convert between the `Issue` data model and its create, update
 * and read DTOs, in both directions for each DTO. The constructor runs six private helpers, and
 * each one registers a single source-to-destination type pair. In every map, a member is either
 * ignored, taken from a differently named member through `MapFrom`, or left to AutoMapper's match
 * on equal member names. The same renames recur in every map: `IssueNbr`/`IssueNumber`,
 * `InvItemID`/`AssetNumber`, `RespDeptID`/`DepartmentID`,
 * `NoEmail`/`ShouldNeverSendEmailForIssue`, `IssueDescription`/`Subject`,
 * `SpecFuncN`/`SpecialFunctionN` and `NextActionBy`/`NextActionTo`.
 */
using AutoMapper;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.IssueModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
    /// <summary>
    /// Deriving from `Profile` lets AutoMapper find this class and read the maps its constructor
    /// registers. Nothing happens here until an instance is constructed.
    /// </summary>
    public class IssueProfile: Profile
    {
        /// <summary>
        /// Builds the outgoing map from a stored `Issue` to the create DTO. DTO members with no
        /// source on `Issue` are ignored, so they keep their default values.
        /// </summary>
        private void CreateMappingFromIssueToCreateIssueDTO()
        {
            // Ignoring `Description`, `IsDescriptionRichText`, `Notes`, `UserDefinedFields`, the
            // email-suppression flag and `SeverityID` means none of them receives a value from
            // this map. Ignoring them also keeps AutoMapper's configuration validation from
            // reporting them as unmapped destination members. Each `MapFrom` here is the reverse
            // of a rename in the create-DTO-to-Issue map, so a value survives a round trip. For
            // example, `InvItemID` "A-17" becomes `AssetNumber` "A-17" and then maps back to
            // `InvItemID` "A-17".
            this.CreateMap<Issue, CreateIssueDTO>().ForMember(dto => dto.Description, issue => { issue.Ignore(); })
                .ForMember(dto => dto.IsDescriptionRichText, issue => { issue.Ignore(); })
                .ForMember(dto => dto.Notes, issue => { issue.Ignore(); })
                .ForMember(dto => dto.UserDefinedFields, issue => { issue.Ignore(); })
                .ForMember(dto => dto.ShouldSuppressEmailForCreateOperation, issue => { issue.Ignore(); })
                .ForMember(dto => dto.SeverityID, issue => { issue.Ignore(); })
                .ForMember(dto => dto.AssetNumber, issue => { issue.MapFrom(i => i.InvItemID); })
                .ForMember(dto => dto.DepartmentID, issue => { issue.MapFrom(i => i.RespDeptID); })
                .ForMember(dto => dto.PriorityID, issue => { issue.MapFrom(i => i.PriorityID); })
                .ForMember(dto => dto.Subject, issue => { issue.MapFrom(i => i.IssueDescription); })
                .ForMember(dto => dto.ShouldNeverSendEmailForIssue, issue => { issue.MapFrom(i => i.NoEmail); })
                .ForMember(dto => dto.SpecialFunction1, issue => { issue.MapFrom(i => i.SpecFunc1); })
                .ForMember(dto => dto.SpecialFunction2, issue => { issue.MapFrom(i => i.SpecFunc2); })
                .ForMember(dto => dto.SpecialFunction3, issue => { issue.MapFrom(i => i.SpecFunc3); })
                .ForMember(dto => dto.SpecialFunction4, issue => { issue.MapFrom(i => i.SpecFunc4); })
                .ForMember(dto => dto.SpecialFunction5, issue => { issue.MapFrom(i => i.SpecFunc5); })
                .ForMember(dto => dto.NextActionTo, issue => { issue.MapFrom(i => i.NextActionBy); });

        }

        /// <summary>
        /// Builds the map used when a client's create request is turned into an `Issue`. Any member
        /// the request must not supply is ignored, so the new `Issue` keeps its default value for
        /// that member.
        /// </summary>
        private void CreateMappingFromCreateIssueDTOToIssue()
        {
            // Ignoring `ID` and `IssueNbr` means a create request can never choose the key or the
            // issue number. Both stay at their defaults after mapping. The audit, date, status and
            // closing fields are ignored for the same reason, so the request cannot set them.
            // `ClassID` is named explicitly but uses the same name on both sides, so it behaves
            // like a by-name match. Any `Issue` member not listed is filled by name from the DTO
            // if the DTO has a member with that name.
            this.CreateMap<CreateIssueDTO, Issue>().ForMember(issue => issue.ID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.IssueNbr, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ObjectState, dto => { dto.Ignore(); })
                .ForMember(issue => issue.Hours, dto => { dto.Ignore(); })
                .ForMember(issue => issue.DatabaseID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.CIID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ActivityBy, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ActivityDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ReopenedBy, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ReopenedDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.EscalateDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.EnteredBy, dto => { dto.Ignore(); })
                .ForMember(issue => issue.EnteredDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.AssignedDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.NextActionByDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.RespParty, dto => { dto.Ignore(); })
                .ForMember(issue => issue.AutoAssignType, dto => { dto.Ignore(); })
                .ForMember(issue => issue.GlobalViewID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.IssueMethod, dto => { dto.Ignore(); })
                .ForMember(issue => issue.BypassGlobal, dto => { dto.Ignore(); })
                .ForMember(issue => issue.CopyTasks, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ExistingAccess, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ObjectState, dto => { dto.Ignore(); })
                .ForMember(issue => issue.Status, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ClosedBy, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ClosedDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.CauseID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.IssueSolution, dto => { dto.Ignore(); })
                .ForMember(issue => issue.PriorityID, dto => { dto.MapFrom(d => d.PriorityID); })
                .ForMember(issue => issue.InvItemID, dto => { dto.MapFrom(d => d.AssetNumber); })
                .ForMember(issue => issue.NoEmail, dto => { dto.MapFrom(d => d.ShouldNeverSendEmailForIssue); })
                .ForMember(issue => issue.RespDeptID, dto => { dto.MapFrom(d => d.DepartmentID); })
                .ForMember(issue => issue.ClassID, dto => { dto.MapFrom(d => d.ClassID); })
                .ForMember(issue => issue.IssueDescription, dto => { dto.MapFrom(d => d.Subject); })
                .ForMember(issue => issue.SpecFunc1, dto => { dto.MapFrom(i => i.SpecialFunction1); })
                .ForMember(issue => issue.SpecFunc2, dto => { dto.MapFrom(i => i.SpecialFunction2); })
                .ForMember(issue => issue.SpecFunc3, dto => { dto.MapFrom(i => i.SpecialFunction3); })
                .ForMember(issue => issue.SpecFunc4, dto => { dto.MapFrom(i => i.SpecialFunction4); })
                .ForMember(issue => issue.SpecFunc5, dto => { dto.MapFrom(i => i.SpecialFunction5); })
                .ForMember(issue => issue.NextActionBy, dto => { dto.MapFrom(i => i.NextActionTo); });

        }

        /// <summary>
        /// Builds the map from an update request onto an `Issue`. Unlike the create map, this map
        /// carries the issue number across, so the update can identify the issue it refers to.
        /// </summary>
        private void CreateMappingFromUpdateIssueDTOToIssue()
        {
            // Every member ignored here keeps its current value when the DTO is mapped onto an
            // existing `Issue`, or its default when a new `Issue` is created. That covers
            // `Status`, the closing fields, `CauseID`, `IssueSolution` and `SubmittedDate`, so an
            // update request cannot change them through this map. `IssueNbr` is taken from
            // `IssueNumber` rather than being ignored, as it is in the create map. For example, an
            // update with `IssueNumber` 42 yields an `Issue` with `IssueNbr` 42.
            this.CreateMap<UpdateIssueDTO, Issue>()
                .ForMember(issue => issue.ObjectState, dto => { dto.Ignore(); })
                .ForMember(issue => issue.Hours, dto => { dto.Ignore(); })
                .ForMember(issue => issue.DatabaseID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.CIID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ActivityBy, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ActivityDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ReopenedBy, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ReopenedDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.EscalateDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.EnteredBy, dto => { dto.Ignore(); })
                .ForMember(issue => issue.EnteredDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.AssignedDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.NextActionByDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.RespParty, dto => { dto.Ignore(); })
                .ForMember(issue => issue.AutoAssignType, dto => { dto.Ignore(); })
                .ForMember(issue => issue.GlobalViewID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.IssueMethod, dto => { dto.Ignore(); })
                .ForMember(issue => issue.BypassGlobal, dto => { dto.Ignore(); })
                .ForMember(issue => issue.CopyTasks, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ExistingAccess, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ObjectState, dto => { dto.Ignore(); })
                .ForMember(issue => issue.Status, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ClosedBy, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ClosedDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.CauseID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.IssueSolution, dto => { dto.Ignore(); })
                .ForMember(issue => issue.SubmittedDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.PriorityID, dto => { dto.MapFrom(d => d.PriorityID); })
                .ForMember(issue => issue.IssueNbr, dto => { dto.MapFrom(d => d.IssueNumber); })
                .ForMember(issue => issue.InvItemID, dto => { dto.MapFrom(d => d.AssetNumber); })
                .ForMember(issue => issue.NoEmail, dto => { dto.MapFrom(d => d.ShouldNeverSendEmailForIssue); })
                .ForMember(issue => issue.RespDeptID, dto => { dto.MapFrom(d => d.DepartmentID); })
                .ForMember(issue => issue.IssueDescription, dto => { dto.MapFrom(d => d.Subject); })
                .ForMember(issue => issue.SpecFunc1, dto => { dto.MapFrom(i => i.SpecialFunction1); })
                .ForMember(issue => issue.SpecFunc2, dto => { dto.MapFrom(i => i.SpecialFunction2); })
                .ForMember(issue => issue.SpecFunc3, dto => { dto.MapFrom(i => i.SpecialFunction3); })
                .ForMember(issue => issue.SpecFunc4, dto => { dto.MapFrom(i => i.SpecialFunction4); })
                .ForMember(issue => issue.SpecFunc5, dto => { dto.MapFrom(i => i.SpecialFunction5); })
                .ForMember(issue => issue.NextActionBy, dto => { dto.MapFrom(i => i.NextActionTo); });
        }

        /// <summary>
        /// Builds the map from an `Issue` back to the update DTO. It mirrors the renames in the
        /// update-DTO-to-Issue map, so that an issue can be projected into the shape clients send
        /// for updates.
        /// </summary>
        private void CreateMappingFromIssueToUpdateIssueDTO()
        {
            // `ResponseTime`, `IsFirstCallResolution`, `SeverityID` and the rich-text and
            // user-defined members have no source on `Issue`. They are ignored and stay at their
            // defaults. Unlike the create-DTO direction, `Notes` is not ignored here, so it is
            // left to by-name matching. `IssueNumber` is filled from `IssueNbr`, so an issue with
            // number 42 yields a DTO whose `IssueNumber` is 42.
            this.CreateMap<Issue, UpdateIssueDTO>()
                .ForMember(dto => dto.Description, issue => { issue.Ignore(); })
                .ForMember(dto => dto.IsDescriptionRichText, issue => { issue.Ignore(); })
                .ForMember(dto => dto.UserDefinedFields, issue => { issue.Ignore(); })
                .ForMember(dto => dto.ShouldSuppressEmailForUpdateOperation, issue => { issue.Ignore(); })
                .ForMember(dto => dto.SeverityID, issue => { issue.Ignore(); })
                .ForMember(dto => dto.ResponseTime, issue => { issue.Ignore(); })
                .ForMember(dto => dto.IsFirstCallResolution, issue => { issue.Ignore(); })
                .ForMember(dto => dto.IssueNumber, issue => { issue.MapFrom(i => i.IssueNbr); })
                .ForMember(dto => dto.AssetNumber, issue => { issue.MapFrom(i => i.InvItemID); })
                .ForMember(dto => dto.ShouldNeverSendEmailForIssue, issue => { issue.MapFrom(i => i.NoEmail); })
                .ForMember(dto => dto.DepartmentID, issue => { issue.MapFrom(i => i.RespDeptID); })
                .ForMember(dto => dto.PriorityID, issue => { issue.MapFrom(i => i.PriorityID); })
                .ForMember(dto => dto.Subject, issue => { issue.MapFrom(i => i.IssueDescription); })
                .ForMember(dto => dto.SpecialFunction1, issue => { issue.MapFrom(i => i.SpecFunc1); })
                .ForMember(dto => dto.SpecialFunction2, issue => { issue.MapFrom(i => i.SpecFunc2); })
                .ForMember(dto => dto.SpecialFunction3, issue => { issue.MapFrom(i => i.SpecFunc3); })
                .ForMember(dto => dto.SpecialFunction4, issue => { issue.MapFrom(i => i.SpecFunc4); })
                .ForMember(dto => dto.SpecialFunction5, issue => { issue.MapFrom(i => i.SpecFunc5); })
                .ForMember(dto => dto.NextActionTo, issue => { issue.MapFrom(i => i.NextActionBy); });
        }

        /// <summary>
        /// Builds the map from a read DTO back to an `Issue`. This map ignores fewer members than
        /// the create and update maps do.
        /// </summary>
        private void CreateMappingFromReadIssueDTOToIssue()
        {
            // `Status`, `ClosedBy`, `ClosedDate`, `CauseID`, `IssueSolution` and `ID` are not
            // ignored here, unlike in the create map. They are therefore filled by name from the
            // read DTO wherever it has members with matching names. The audit and assignment
            // fields are still ignored, so their values never come from the DTO. `IssueNbr` comes
            // from `IssueNumber` and `IssueDescription` from `Subject`, the reverse of the
            // Issue-to-read-DTO map.
            this.CreateMap<ReadIssueDTO, Issue>()
                .ForMember(issue => issue.Hours, dto => { dto.Ignore(); })
                .ForMember(issue => issue.DatabaseID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.CIID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ActivityBy, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ActivityDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ReopenedBy, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ReopenedDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.EscalateDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.EnteredBy, dto => { dto.Ignore(); })
                .ForMember(issue => issue.EnteredDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.AssignedDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.NextActionByDate, dto => { dto.Ignore(); })
                .ForMember(issue => issue.RespParty, dto => { dto.Ignore(); })
                .ForMember(issue => issue.AutoAssignType, dto => { dto.Ignore(); })
                .ForMember(issue => issue.GlobalViewID, dto => { dto.Ignore(); })
                .ForMember(issue => issue.IssueMethod, dto => { dto.Ignore(); })
                .ForMember(issue => issue.BypassGlobal, dto => { dto.Ignore(); })
                .ForMember(issue => issue.CopyTasks, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ExistingAccess, dto => { dto.Ignore(); })
                .ForMember(issue => issue.ObjectState, dto => { dto.Ignore(); })
                .ForMember(issue => issue.IssueNbr, dto => { dto.MapFrom(d => d.IssueNumber); })
                .ForMember(issue => issue.NoEmail, dto => { dto.MapFrom(d => d.ShouldNeverSendEmailForIssue); })
                .ForMember(issue => issue.RespDeptID, dto => { dto.MapFrom(d => d.DepartmentID); })
                .ForMember(issue => issue.PriorityID, dto => { dto.MapFrom(d => d.PriorityID); })
                .ForMember(issue => issue.InvItemID, dto => { dto.MapFrom(d => d.AssetNumber); })
                .ForMember(issue => issue.SpecFunc1, dto => { dto.MapFrom(i => i.SpecialFunction1); })
                .ForMember(issue => issue.SpecFunc2, dto => { dto.MapFrom(i => i.SpecialFunction2); })
                .ForMember(issue => issue.SpecFunc3, dto => { dto.MapFrom(i => i.SpecialFunction3); })
                .ForMember(issue => issue.SpecFunc4, dto => { dto.MapFrom(i => i.SpecialFunction4); })
                .ForMember(issue => issue.SpecFunc5, dto => { dto.MapFrom(i => i.SpecialFunction5); })
                .ForMember(issue => issue.IssueDescription, dto => { dto.MapFrom(d => d.Subject); })
                .ForMember(issue => issue.NextActionBy, dto => { dto.MapFrom(i => i.NextActionTo); });
        }

        /// <summary>
        /// Builds the map that produces the read DTO returned for a stored `Issue`. Members the
        /// read DTO carries but `Issue` does not are left at their defaults.
        /// </summary>
        private void CreateMappingFromIssueToReadIssueDTO()
        {
            // `ID`, `Metadata`, `ExtensionData`, `Slaid`, `SLAComplianceStatus`, `ResponseTime`
            // and the description fields are ignored. Whatever fills them has to do so after
            // mapping, because this map never sets them. The renamed members are then copied. For
            // example, `RespDeptID` 5 becomes `DepartmentID` 5 and `SpecFunc3` becomes
            // `SpecialFunction3`.
            this.CreateMap<Issue, ReadIssueDTO>()
                .ForMember(dto => dto.Description, issue => { issue.Ignore(); })
                .ForMember(dto => dto.IsDescriptionRichText, issue => { issue.Ignore(); })
                .ForMember(dto => dto.Notes, issue => { issue.Ignore(); })
                .ForMember(dto => dto.UserDefinedFields, issue => { issue.Ignore(); })
                .ForMember(dto => dto.ID, issue => { issue.Ignore(); })
                .ForMember(dto => dto.Metadata, issue => { issue.Ignore(); })
                .ForMember(dto => dto.ExtensionData, issue => { issue.Ignore(); })
                .ForMember(dto => dto.SeverityID, issue => { issue.Ignore(); })
                .ForMember(dto => dto.Slaid, issue => { issue.Ignore(); })
                .ForMember(dto => dto.ResponseTime, issue => { issue.Ignore(); })
                .ForMember(dto => dto.SLAComplianceStatus, issue => { issue.Ignore(); })
                .ForMember(dto => dto.IsFirstCallResolution, issue => { issue.Ignore(); })
                .ForMember(dto => dto.IssueNumber, issue => { issue.MapFrom(i => i.IssueNbr); })
                .ForMember(dto => dto.AssetNumber, issue => { issue.MapFrom(i => i.InvItemID); })
                .ForMember(dto => dto.DepartmentID, issue => { issue.MapFrom(i => i.RespDeptID); })
                .ForMember(dto => dto.ShouldNeverSendEmailForIssue, issue => { issue.MapFrom(i => i.NoEmail); })
                .ForMember(dto => dto.PriorityID, issue => { issue.MapFrom(i => i.PriorityID); })
                .ForMember(dto => dto.SpecialFunction1, issue => { issue.MapFrom(i => i.SpecFunc1); })
                .ForMember(dto => dto.SpecialFunction2, issue => { issue.MapFrom(i => i.SpecFunc2); })
                .ForMember(dto => dto.SpecialFunction3, issue => { issue.MapFrom(i => i.SpecFunc3); })
                .ForMember(dto => dto.SpecialFunction4, issue => { issue.MapFrom(i => i.SpecFunc4); })
                .ForMember(dto => dto.SpecialFunction5, issue => { issue.MapFrom(i => i.SpecFunc5); })
                .ForMember(dto => dto.Subject, issue => { issue.MapFrom(i => i.IssueDescription); })
                .ForMember(dto => dto.NextActionTo, issue => { issue.MapFrom(i => i.NextActionBy); });
        }

        /// <summary>
        /// Registers all six maps on the profile when AutoMapper constructs it. Each helper adds
        /// one distinct type pair, so no call overlaps another.
        /// </summary>
        public IssueProfile()
        {
            // Registers the request-to-entity map for create operations.
            CreateMappingFromCreateIssueDTOToIssue();
            // Registers the create-DTO map's reverse direction, from `Issue` back to
            // `CreateIssueDTO`.
            CreateMappingFromIssueToCreateIssueDTO();
            // Registers the update request onto `Issue`. This map keeps the issue number but
            // ignores the status and closing fields.
            CreateMappingFromUpdateIssueDTOToIssue();
            // Registers the projection from `Issue` to `UpdateIssueDTO`.
            CreateMappingFromIssueToUpdateIssueDTO();
            // Registers the outgoing read projection, which is the map whose ignored members stay
            // at their defaults in responses.
            CreateMappingFromIssueToReadIssueDTO();
            // Registers the read DTO back to `Issue`. This map relies on by-name matching for
            // members that the other inbound maps ignore.
            CreateMappingFromReadIssueDTOToIssue();
        }
    }
}
