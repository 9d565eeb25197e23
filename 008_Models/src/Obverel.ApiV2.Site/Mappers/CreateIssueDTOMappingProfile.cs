/*
 * Registers AutoMapper maps that turn the API's issue-creation request DTOs into domain create
 * models, including one map per typed user-defined-field value. Date members are converted with
 * ToNullableDateTime. The three user references on an issue are built by a nested resolver that
 * turns a numeric Iid into a ReferencedUser through IUserIdsFactory. Destination members marked
 * Ignore, such as RequestingUser, ReferenceIid and UdfType, are left unset by these maps.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Extensions;
using Obverel.ApiV2.Site.Models.DTO.Issues;
using Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.ApiV2.Site.Mappers;

public class CreateIssueDTOMappingProfile : Profile
{
    public CreateIssueDTOMappingProfile()
    {
        // The three user members pass a null Iid to the resolver as 0. The resolver then returns
        // an empty ReferencedUser without calling the factory, so an omitted AssignedToIid gives
        // new ReferencedUser().
        CreateMap<CreateIssueDTO, CreateIssue>()
            .ForMember(dest => dest.RequestingUser, opt => opt.Ignore())
            .ForMember(dest => dest.AssignedDate, opt => opt.Ignore())
            .ForMember(dest => dest.NextActionedToDate, opt => opt.Ignore())
            .ForMember(dest => dest.AutoAssignType, opt => opt.Ignore())
            .ForMember(dest => dest.TargetDate, opt => opt.MapFrom(src => src.TargetDate.ToNullableDateTime()))
            .ForMember(dest => dest.RequiredByDate, opt => opt.MapFrom(src => src.RequiredByDate.ToNullableDateTime()))
            .ForMember(dest => dest.AssignedTo, opt => opt.MapFrom<CreateIssueUserResolver, int>(src => src.AssignedToIid ?? 0))
            .ForMember(dest => dest.NextActionedTo, opt => opt.MapFrom<CreateIssueUserResolver, int>(src => src.NextActionedToIid ?? 0))
            .ForMember(dest => dest.SubmittedBy, opt => opt.MapFrom<CreateIssueUserResolver, int>(src => src.SubmittedByIid ?? 0));

        // CalculatedDays and TotalHours are not mapped, so they keep whatever value a new
        // LaborTime starts with.
        CreateMap<LaborTimeDTO, LaborTime>()
            .ForMember(dest => dest.CalculatedDays, opt => opt.Ignore())
            .ForMember(dest => dest.TotalHours, opt => opt.Ignore());

        CreateMap<CreateUdfIssueDataDTO, CreateUdfIssueData>()
            .ForMember(dest => dest.RequestingUser, opt => opt.Ignore());

        // Each typed UDF map below ignores ReferenceIid and UdfType, and copies all other members
        // by matching name.
        CreateMap<CreateTextUdfIssueDataDTO, CreateTextUdfIssueData>()
            .ForMember(dest => dest.ReferenceIid, opt => opt.Ignore())
            .ForMember(dest => dest.UdfType, opt => opt.Ignore());

        CreateMap<CreateDecimalUdfIssueDataDTO, CreateDecimalUdfIssueData>()
            .ForMember(dest => dest.ReferenceIid, opt => opt.Ignore())
            .ForMember(dest => dest.UdfType, opt => opt.Ignore());

        CreateMap<CreateNumberUdfIssueDataDTO, CreateNumberUdfIssueData>()
            .ForMember(dest => dest.ReferenceIid, opt => opt.Ignore())
            .ForMember(dest => dest.UdfType, opt => opt.Ignore());

        CreateMap<CreateYesNoUdfIssueDataDTO, CreateYesNoUdfIssueData>()
            .ForMember(dest => dest.ReferenceIid, opt => opt.Ignore())
            .ForMember(dest => dest.UdfType, opt => opt.Ignore());

        CreateMap<CreateHyperlinkUdfIssueDataDTO, CreateHyperlinkUdfIssueData>()
            .ForMember(dest => dest.ReferenceIid, opt => opt.Ignore())
            .ForMember(dest => dest.UdfType, opt => opt.Ignore());

        CreateMap<CreateLargeTextUdfIssueDataDTO, CreateLargeTextUdfIssueData>()
            .ForMember(dest => dest.ReferenceIid, opt => opt.Ignore())
            .ForMember(dest => dest.UdfType, opt => opt.Ignore());

        CreateMap<CreateListUdfIssueDataDTO, CreateListUdfIssueData>()
            .ForMember(dest => dest.ReferenceIid, opt => opt.Ignore())
            .ForMember(dest => dest.UdfType, opt => opt.Ignore());

        // The date value goes through the same ToNullableDateTime conversion that is used for
        // TargetDate and RequiredByDate on the issue.
        CreateMap<CreateDateUdfIssueDataDTO, CreateDateUdfIssueData>()
            .ForMember(dest => dest.ReferenceIid, opt => opt.Ignore())
            .ForMember(dest => dest.UdfType, opt => opt.Ignore())
            .ForMember(dest => dest.Value, opt => opt.MapFrom(src => src.Value.ToNullableDateTime()));

        // The associated-issue map and the multi-select map also leave IssueNbr unmapped.
        CreateMap<CreateAssociatedIssueDataDTO, CreateAssociatedIssueUdfData>()
            .ForMember(dest => dest.ReferenceIid, opt => opt.Ignore())
            .ForMember(dest => dest.UdfType, opt => opt.Ignore())
            .ForMember(dest => dest.IssueNbr, opt => opt.Ignore());

        CreateMap<CreateMultiSelectIssueDataDTO, CreateMultiSelectUdfIssueData>()
            .ForMember(dest => dest.ReferenceIid, opt => opt.Ignore())
            .ForMember(dest => dest.UdfType, opt => opt.Ignore())
            .ForMember(dest => dest.IssueNbr, opt => opt.Ignore());
    }

    /// <summary>
    /// The constructor requires an IUserIdsFactory, so AutoMapper must be configured with a service
    /// constructor that can supply one when it builds this resolver.
    /// </summary>
    private class CreateIssueUserResolver : IMemberValueResolver<CreateIssueDTO, CreateIssue, int, ReferencedUser>
    {
        private readonly IUserIdsFactory _userIdsFactory;

        public CreateIssueUserResolver(IUserIdsFactory userIdsFactory)
        {
            _userIdsFactory = userIdsFactory;
        }

        public ReferencedUser Resolve(CreateIssueDTO source, CreateIssue destination, int srcMember, ReferencedUser destMember, ResolutionContext context)
        {
            // Zero or negative values give an empty ReferencedUser, and this also covers a null
            // Iid that was turned into 0. For example, SubmittedByIid = -3 yields a default user
            // and no factory lookup.
            if (srcMember <= 0)
            {
                return new ReferencedUser();
            }

            // For a positive Iid the factory result supplies both Id and Iid, and a new
            // ReferencedUser is returned whatever destMember already held.
            var userIds = _userIdsFactory.Create(srcMember);

            return new ReferencedUser
            {
                Id = userIds.Id,
                Iid = userIds.Iid
            };
        }
    }
}
