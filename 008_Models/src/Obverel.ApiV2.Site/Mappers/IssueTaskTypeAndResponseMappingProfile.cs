/*
 * Maps API task type and task response values to their domain types through
 * IssueTaskMappingHelper.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Mappers.Helpers;
using Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;

namespace Obverel.ApiV2.Site.Mappers;

public class IssueTaskTypeAndResponseMappingProfile : Profile
{
    public IssueTaskTypeAndResponseMappingProfile()
    {
        // ConvertUsing hands each whole value to the helper, so AutoMapper does no member matching
        // for these types.
        CreateMap<TaskType?, Domain.Models.Tasks.TaskType?>()
            .ConvertUsing(value => IssueTaskMappingHelper.MapTaskType(value));
            
        CreateMap<TaskResponse, Domain.Models.Tasks.TaskResponse>()
            .ConvertUsing(value => IssueTaskMappingHelper.MapTaskResponse(value));
    }
}
