/*
 * Turns a flat paged task row into the richer ViewIssueTask through an AutoMapper profile, which
 * AutoMapper runs once when the profile is added to its configuration. The row stores the task
 * type and response as text, and every related user, task group and sub status as three separate
 * columns: name, id and integer id. The profile parses the two text values into enums and folds
 * each column triple into one referenced object through ReferencedEntityHelper. Members not named
 * in a ForMember call keep AutoMapper's default mapping by matching property names, so a renamed
 * source column silently stops mapping.
 */
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.DataAccess.Infrastructure;
using Obverel.Domain.Models.Issue.Tasks;
using AutoMapper;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.DataAccess.Models.Issues.Tasks;

/// <summary>
/// Defines the data mapping used to create a <see cref="ViewIssueTask"/> from a <see cref="PagedQueriedViewIssueTask"/>.
/// </summary>
public class ViewIssueTaskMappingProfile : Profile
{
    /// <summary>Initializes a new instance of the <see cref="ViewIssueTaskMappingProfile" /> class.</summary>
    public ViewIssueTaskMappingProfile()
    {
        // When TryParse fails on the stored text, the task becomes TaskType.YesNo and the response
        // becomes TaskResponse.None, so a bad value never stops the map. Each helper call takes
        // its arguments as name, id, integer id. For example, AssignedToUserName, AssignedToUserId
        // and AssignedToUserIid together form AssignedToUser. The user ids are strings, while the
        // task group and sub status ids are integers. Swapping a column between the Yes, No and NA
        // calls would attach the wrong group or sub status to that answer.
        CreateMap<PagedQueriedViewIssueTask, ViewIssueTask>()
            // map the task type
            .ForMember(dest => dest.TaskType, opt => opt.MapFrom(
                (src, dest) => EnumWithDescriptionParser<TaskType>.TryParse(src.TaskType, out var taskType)
                    ? taskType
                    : TaskType.YesNo)
            )
            // map the stored task response
            .ForMember(dest => dest.Response, opt => opt.MapFrom(
                (src, dest) =>
                    EnumWithDescriptionParser<TaskResponse>.TryParse(src.Response, out var taskResponse)
                        ? taskResponse
                        : TaskResponse.None)
            )
            #region user
            // map the assigned to user
            .ForMember(dest => dest.AssignedToUser,
                opt => opt.MapFrom(src =>
                    ReferencedEntityHelper.BuildReferencedUser(src.AssignedToUserName, src.AssignedToUserId,
                        src.AssignedToUserIid)))
            // map the assigned by user
            .ForMember(dest => dest.AssignedByUser,
                opt => opt.MapFrom(src =>
                    ReferencedEntityHelper.BuildReferencedUser(src.AssignedByUserName, src.AssignedByUserId,
                        src.AssignedByUserIid)))
            // map the completed by user    
            .ForMember(dest => dest.CompletedByUser,
                opt => opt.MapFrom(src =>
                    ReferencedEntityHelper.BuildReferencedUser(src.CompletedByUserName, src.CompletedByUserId,
                        src.CompletedByUserIid)))
            #endregion

            #region task groups and sub statuses

            .ForMember(dest => dest.TaskGroupOnYes,
                opt => opt.MapFrom(
                    src =>
                        ReferencedEntityHelper.BuildReferencedTaskGroup(src.TaskGroupOnYesName, src.TaskGroupOnYesId,
                            src.TaskGroupOnYesIid)))

            .ForMember(dest => dest.TaskGroupOnNo,
                opt => opt.MapFrom(
                    src =>
                        ReferencedEntityHelper.BuildReferencedTaskGroup(src.TaskGroupOnNoName, src.TaskGroupOnNoId,
                            src.TaskGroupOnNoIid)))

            .ForMember(dest => dest.TaskGroupOnNA,
                opt => opt.MapFrom(
                    src =>
                        ReferencedEntityHelper.BuildReferencedTaskGroup(src.TaskGroupOnNAName, src.TaskGroupOnNAId,
                            src.TaskGroupOnNAIid)))

            .ForMember(dest => dest.SubStatusOnYes,
                opt => opt.MapFrom(
                    src =>
                        ReferencedEntityHelper.BuildReferencedSubStatus(src.SubStatusOnYesName, src.SubStatusOnYesId,
                            src.SubStatusOnYesIid)))

            .ForMember(dest => dest.SubStatusOnNo,
                opt => opt.MapFrom(
                    src =>
                        ReferencedEntityHelper.BuildReferencedSubStatus(src.SubStatusOnNoName, src.SubStatusOnNoId,
                            src.SubStatusOnNoIid)))

            .ForMember(dest => dest.SubStatusOnNA,
                opt => opt.MapFrom(
                    src => ReferencedEntityHelper.BuildReferencedSubStatus(src.SubStatusOnNAName, src.SubStatusOnNAId,
                        src.SubStatusOnNAIid)));
        #endregion
    }
}
