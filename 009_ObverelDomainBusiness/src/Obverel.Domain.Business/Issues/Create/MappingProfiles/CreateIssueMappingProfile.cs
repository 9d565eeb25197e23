/*
 * Configures AutoMapper to turn a CreateIssue request into the two shapes used for assignment
 * checks: a routing check and auto-assignment parameters. Most members are copied one-to-one, with
 * source Iid properties renamed to destination ID properties.
 */
using AutoMapper;
using Obverel.Domain.Models.Automation.AutoAssignment;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Issues.Create.MappingProfiles;

public class CreateIssueMappingProfile : Profile
{
    public CreateIssueMappingProfile()
    {
        CreateMap<CreateIssue, CheckIssueAssignmentRouting>()
            .ForMember(dest => dest.AssignedTo, opt =>
            {
                opt.MapFrom(src => src.AssignedTo);
            })
            .ForMember(dest => dest.FieldsToCheck, opt =>
            {
                // The whole CreateIssue is used as the source here, so AutoMapper needs a map from
                // CreateIssue to the FieldsToCheck member type to fill this member.
                opt.MapFrom(src => src);
            });

        // ID members are matched by hand because the names differ, such as OrganizationIid to
        // OrganizationID, and convention-based matching would not link them.
        CreateMap<CreateIssue, AutoAssignmentsChkParams>()
            .ForMember(dest => dest.OrganizationID, opt =>
            {
                opt.MapFrom(src => src.OrganizationIid);
            })
            .ForMember(dest => dest.ClassID, opt =>
            {
                opt.MapFrom(src => src.ClassIid);
            })
            .ForMember(dest => dest.LocationIid, opt =>
            {
                opt.MapFrom(src => src.LocationIid);
            })
            .ForMember(dest => dest.IssueTypeID, opt =>
            {
                opt.MapFrom(src => src.IssueTypeIid);
            })
            .ForMember(dest => dest.SubTypeID1, opt =>
            {
                opt.MapFrom(src => src.SubType1Iid);
            })
            .ForMember(dest => dest.SubTypeID2, opt =>
            {
                opt.MapFrom(src => src.SubType2Iid);
            })
            .ForMember(dest => dest.SubTypeID3, opt =>
            {
                opt.MapFrom(src => src.SubType3Iid);
            })
            .ForMember(dest => dest.SubTypeID4, opt =>
            {
                opt.MapFrom(src => src.SubType4Iid);
            })
            .ForMember(dest => dest.PriorityID, opt =>
            {
                opt.MapFrom(src => src.PriorityIid);
            })
            .ForMember(dest => dest.ProjectID, opt =>
            {
                opt.MapFrom(src => src.ProjectIid);
            })
            .ForMember(dest => dest.SubmittedDate, opt =>
            {
                opt.MapFrom(src => src.SubmittedDate);
            })
            .ForMember(dest => dest.DepartmentID, opt =>
            {
                // DepartmentID and UseCalendar are ignored so that AutoMapper configuration
                // validation does not report them as unmapped. They keep the destination's default
                // values.
                opt.Ignore();
            })
            .ForMember(dest => dest.UseCalendar, opt =>
            {
                opt.Ignore();
            });
    }
}
