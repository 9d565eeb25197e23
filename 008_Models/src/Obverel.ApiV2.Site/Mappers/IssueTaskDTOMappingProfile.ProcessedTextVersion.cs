/*
 * Declares the AutoMapper type maps between issue-task domain objects and their API transfer
 * shapes. One map turns a task view read from the domain into the outbound task DTO. The other
 * turns an inbound task filter DTO into the domain filter object. The two maps share no state and
 * are independent of each other. AutoMapper reads them when its configuration is built from this
 * profile, so a member added to either side of a pair needs a ForMember line here unless its name
 * already lines up for convention mapping.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues;
using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Tasks;

namespace Obverel.ApiV2.Site.Mappers;

/// <summary>
/// Holds configuration only. It has no fields or methods besides its constructor, and the CreateMap
/// calls there register both maps on the base Profile. In the outbound map, the DTO's Text and
/// CommaSeparatedDependencies come from the view's processed values, ProcessedText and
/// ProcessedCommaDependencies, rather than from members with the same names. TaskType and Response
/// are turned into strings with ToString. When the source member is an enum, the client therefore
/// receives the value's name rather than its number. Every other listed DTO member is copied
/// unchanged from the view member of the same name.
/// </summary>
public class IssueTaskDTOMappingProfile : Profile
{
    /// <summary>
    /// The filter map uses the generic MapFrom overload, which names the criteria DTO type of each
    /// source member. AutoMapper then converts that DTO to the destination member's filter type
    /// through the type map registered for that pair. So each criteria DTO used here needs such a
    /// map in the configuration: int, string, date-time, float, boolean, enum, and the user,
    /// task-group and sub-status entity criteria. The enum criteria are closed over TaskType and
    /// TaskResponse, so incoming filter values are typed to those enums, while the outbound map
    /// sends the same fields as strings. DependencyOrder is filtered with float criteria, and the
    /// user and task-group fields are filtered as whole entities rather than by separate id and
    /// name members.
    /// </summary>
    public IssueTaskDTOMappingProfile()
    {
        // Mapping for ViewIssueTask to IssueTaskDTO
        CreateMap<ViewIssueTask, IssueTaskDTO>()
            .ForMember(dest => dest.Text, opt => opt.MapFrom(src => src.ProcessedText))
            .ForMember(dest => dest.CommaSeparatedDependencies, opt => opt.MapFrom(src => src.ProcessedCommaDependencies))
            .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))
            .ForMember(dest => dest.IncidentIid, opt => opt.MapFrom(src => src.IncidentIid))
            .ForMember(dest => dest.TaskOrder, opt => opt.MapFrom(src => src.TaskOrder))
            .ForMember(dest => dest.Text, opt => opt.MapFrom(src => src.ProcessedText))
            .ForMember(dest => dest.TaskType, opt => opt.MapFrom(src => src.TaskType.ToString()))
            .ForMember(dest => dest.AssignedByUserIid, opt => opt.MapFrom(src => src.AssignedByUserIid))
            .ForMember(dest => dest.AssignedByUserUsername, opt => opt.MapFrom(src => src.AssignedByUserUsername))
            .ForMember(dest => dest.AssignedToUserIid, opt => opt.MapFrom(src => src.AssignedToUserIid))
            .ForMember(dest => dest.AssignedToUserUsername, opt => opt.MapFrom(src => src.AssignedToUserUsername))
            .ForMember(dest => dest.PredefinedTaskIid, opt => opt.MapFrom(src => src.PredefinedTaskIid))
            .ForMember(dest => dest.PredefinedTaskText, opt => opt.MapFrom(src => src.PredefinedTaskText))
            .ForMember(dest => dest.AssignedDate, opt => opt.MapFrom(src => src.AssignedDate))
            .ForMember(dest => dest.CompletedByUserIid, opt => opt.MapFrom(src => src.CompletedByUserIid))
            .ForMember(dest => dest.CompletedByUserUsername, opt => opt.MapFrom(src => src.CompletedByUserUsername))
            .ForMember(dest => dest.CompletedDate, opt => opt.MapFrom(src => src.CompletedDate))
            .ForMember(dest => dest.Note, opt => opt.MapFrom(src => src.Note))
            .ForMember(dest => dest.DueDate, opt => opt.MapFrom(src => src.DueDate))
            .ForMember(dest => dest.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder))
            .ForMember(dest => dest.DependencyOrder, opt => opt.MapFrom(src => src.DependencyOrder))
            .ForMember(dest => dest.TimeNoteIid, opt => opt.MapFrom(src => src.TimeNoteIid))
            .ForMember(dest => dest.TimeNoteText, opt => opt.MapFrom(src => src.TimeNoteText))
            .ForMember(dest => dest.Response, opt => opt.MapFrom(src => src.Response.ToString()))
            .ForMember(dest => dest.CancelOnYes, opt => opt.MapFrom(src => src.CancelOnYes))
            .ForMember(dest => dest.CancelOnNo, opt => opt.MapFrom(src => src.CancelOnNo))
            .ForMember(dest => dest.CancelOnNA, opt => opt.MapFrom(src => src.CancelOnNA))
            .ForMember(dest => dest.TaskGroupOnYesIid, opt => opt.MapFrom(src => src.TaskGroupOnYesIid))
            .ForMember(dest => dest.TaskGroupOnYesName, opt => opt.MapFrom(src => src.TaskGroupOnYesName))
            .ForMember(dest => dest.TaskGroupOnNoIid, opt => opt.MapFrom(src => src.TaskGroupOnNoIid))
            .ForMember(dest => dest.TaskGroupOnNoName, opt => opt.MapFrom(src => src.TaskGroupOnNoName))
            .ForMember(dest => dest.TaskGroupOnNAIid, opt => opt.MapFrom(src => src.TaskGroupOnNAIid))
            .ForMember(dest => dest.TaskGroupOnNAName, opt => opt.MapFrom(src => src.TaskGroupOnNAName))
            .ForMember(dest => dest.CloseOnYes, opt => opt.MapFrom(src => src.CloseOnYes))
            .ForMember(dest => dest.CloseOnNo, opt => opt.MapFrom(src => src.CloseOnNo))
            .ForMember(dest => dest.CloseOnNA, opt => opt.MapFrom(src => src.CloseOnNA))
            .ForMember(dest => dest.SubStatusOnYesIid, opt => opt.MapFrom(src => src.SubStatusOnYesIid))
            .ForMember(dest => dest.SubStatusOnYesName, opt => opt.MapFrom(src => src.SubStatusOnYesName))
            .ForMember(dest => dest.AssignedByUserFullName, opt => opt.MapFrom(src => src.AssignedByUserFullName))
            .ForMember(dest => dest.AssignedToUserFullName, opt => opt.MapFrom(src => src.AssignedToUserFullName));

        // Mapping for IssueTasksFilterDTO to IssueTaskFilter (FieldFilter equivalents)
        CreateMap<IssueTasksFilterDTO, IssueTaskFilter>()
            .ForMember(dest => dest.Iid, opt => opt.MapFrom<IntCriteriaDTO>(src => src.Iid))
            .ForMember(dest => dest.IssueNumber, opt => opt.MapFrom<IntCriteriaDTO>(src => src.IssueNumber))
            .ForMember(dest => dest.PredefinedTaskIid, opt => opt.MapFrom<IntCriteriaDTO>(src => src.PredefinedTaskIid))
            .ForMember(dest => dest.AssignedByUser, opt => opt.MapFrom<UserEntityCriteriaDTO>(src => src.AssignedByUser))
            .ForMember(dest => dest.AssignedToUser, opt => opt.MapFrom<UserEntityCriteriaDTO>(src => src.AssignedToUser))
            .ForMember(dest => dest.AssignedDate, opt => opt.MapFrom<DateTimeCriteriaDTO>(src => src.AssignedDate))
            .ForMember(dest => dest.CompletedByUser, opt => opt.MapFrom<UserEntityCriteriaDTO>(src => src.CompletedByUser))
            .ForMember(dest => dest.CompletedDate, opt => opt.MapFrom<DateTimeCriteriaDTO>(src => src.CompletedDate))
            .ForMember(dest => dest.Text, opt => opt.MapFrom<StringCriteriaDTO>(src => src.Text))
            .ForMember(dest => dest.Note, opt => opt.MapFrom<StringCriteriaDTO>(src => src.Note))
            .ForMember(dest => dest.DueDate, opt => opt.MapFrom<DateTimeCriteriaDTO>(src => src.DueDate))
            .ForMember(dest => dest.DisplayOrder, opt => opt.MapFrom<IntCriteriaDTO>(src => src.DisplayOrder))
            .ForMember(dest => dest.DependencyOrder, opt => opt.MapFrom<FloatCriteriaDTO>(src => src.DependencyOrder))
            .ForMember(dest => dest.TimeNoteIid, opt => opt.MapFrom<IntCriteriaDTO>(src => src.TimeNoteIid))
            .ForMember(dest => dest.TimeNoteText, opt => opt.MapFrom<StringCriteriaDTO>(src => src.TimeNoteText))
            .ForMember(dest => dest.TaskType, opt => opt.MapFrom<EnumCriteriaDTO<TaskType>>(src => src.TaskType))
            .ForMember(dest => dest.Response, opt => opt.MapFrom<EnumCriteriaDTO<TaskResponse>>(src => src.Response))
            .ForMember(dest => dest.CancelOnYes, opt => opt.MapFrom<BooleanCriteriaDTO>(src => src.CancelOnYes))
            .ForMember(dest => dest.CancelOnNo, opt => opt.MapFrom<BooleanCriteriaDTO>(src => src.CancelOnNo))
            .ForMember(dest => dest.CancelOnNA, opt => opt.MapFrom<BooleanCriteriaDTO>(src => src.CancelOnNA))
            .ForMember(dest => dest.TaskGroupOnYes, opt => opt.MapFrom<TaskGroupEntityCriteriaDTO>(src => src.TaskGroupOnYes))
            .ForMember(dest => dest.TaskGroupOnNo, opt => opt.MapFrom<TaskGroupEntityCriteriaDTO>(src => src.TaskGroupOnNo))
            .ForMember(dest => dest.TaskGroupOnNA, opt => opt.MapFrom<TaskGroupEntityCriteriaDTO>(src => src.TaskGroupOnNA))
            .ForMember(dest => dest.CloseOnYes, opt => opt.MapFrom<BooleanCriteriaDTO>(src => src.CloseOnYes))
            .ForMember(dest => dest.CloseOnNo, opt => opt.MapFrom<BooleanCriteriaDTO>(src => src.CloseOnNo))
            .ForMember(dest => dest.CloseOnNA, opt => opt.MapFrom<BooleanCriteriaDTO>(src => src.CloseOnNA))
            .ForMember(dest => dest.SubStatusOnYes, opt => opt.MapFrom<SubStatusEntityCriteriaDTO>(src => src.SubStatusOnYes));
    }
}
