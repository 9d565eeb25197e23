/*
 * Defines AutoMapper conversions between stored project records and the project DTO: a two-way map
 * between Project and ReadProjectDTO, and a one-way map from ViewProject to the DTO. Members whose
 * names differ on each side are paired explicitly. Work time is held in days on the source types
 * and in hours on the DTO, so each direction scales by 24. The maps are only registered when this
 * profile is added to an AutoMapper configuration.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.ProjectModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Models.Projects;

namespace Obverel.DataModels
{
    /// <summary>
    /// Holds no state. All of its behaviour is the map definitions that the constructor registers
    /// with the Profile base class.
    /// </summary>
    class ProjectProfile : Profile
    {
        /// <summary>
        /// On the entity-to-DTO side, ID, ExtensionData and Metadata are ignored, and so are the
        /// entity's audit fields and ObjectState on the way back. Mapping a DTO onto an existing
        /// Project therefore leaves those values untouched. A null ActualHours on Project or on the
        /// DTO becomes 0 through GetValueOrDefault. For example, 1.5 days becomes 36 hours, and 36
        /// hours maps back to 1.5 days. For ViewProject, Status is "Open" when IsOpen is true and
        /// "Closed" otherwise, and ProjectManager takes Manager.Id.
        /// </summary>
        public ProjectProfile()
        {
            // source --> target
            CreateMap<Project, ReadProjectDTO>()
                .ForMember(dto => dto.ProjectNumber, entity => entity.MapFrom(x => x.ProjectCode))
                .ForMember(dto => dto.Title, entity => entity.MapFrom(x => x.ProjectTitle))
                .ForMember(dto => dto.Description, entity => entity.MapFrom(x => x.Project_))
                .ForMember(dto => dto.IsExclusive, entity => entity.MapFrom(x => x.Exclusive))
                .ForMember(dto => dto.CategoryID, entity => entity.MapFrom(x => x.ProjectCategoryID))
                .ForMember(dto => dto.SubStatusID, entity => entity.MapFrom(x => x.ProjSubstatusID))
                .ForMember(dto => dto.ID, entity => entity.Ignore())
                .ForMember(dto => dto.ExtensionData, entity => entity.Ignore())
                .ForMember(dto => dto.Metadata, entity => entity.Ignore())
                .ForMember(dto => dto.ActualHours, entity => entity.MapFrom(x => x.ActualHours.GetValueOrDefault(0) * 24)) // convert whole day to hour
                ;

            // source --> target
            CreateMap<ReadProjectDTO, Project>()
                .ForMember(entity => entity.ProjectCode, dto => dto.MapFrom(x => x.ProjectNumber))
                .ForMember(entity => entity.ProjectTitle, dto => dto.MapFrom(x => x.Title))
                .ForMember(entity => entity.Project_, dto => dto.MapFrom(x => x.Description))
                .ForMember(entity => entity.Exclusive, dto => dto.MapFrom(x => x.IsExclusive))
                .ForMember(entity => entity.ProjectCategoryID, dto => dto.MapFrom(x => x.CategoryID))
                .ForMember(entity => entity.ProjSubstatusID, dto => dto.MapFrom(x => x.SubStatusID))
                .ForMember(entity => entity.CreatedBy, dto => dto.Ignore())
                .ForMember(entity => entity.CreatedDate, dto => dto.Ignore())
                .ForMember(entity => entity.ModifiedBy, dto => dto.Ignore())
                .ForMember(entity => entity.ModifiedDate, dto => dto.Ignore())
                .ForMember(entity => entity.ActualHours, dto => dto.MapFrom(x => x.ActualHours.GetValueOrDefault(0) / 24)) // convert hours to day
                .ForMember(entity => entity.ObjectState, dto => dto.Ignore())
                ;

            // source --> target
            CreateMap<ViewProject, ReadProjectDTO>()
                .ForMember(dto => dto.OrganizationID, entity => entity.MapFrom(x => x.OrganizationIid))
                .ForMember(dto => dto.LocationID, entity => entity.MapFrom(x => x.LocationIid))
                .ForMember(dto => dto.ProjectNumber, entity => entity.MapFrom(x => x.Code))
                .ForMember(dto => dto.Title, entity => entity.MapFrom(x => x.Title))
                .ForMember(dto => dto.Description, entity => entity.MapFrom(x => x.Description))
                .ForMember(dto => dto.IsExclusive, entity => entity.MapFrom(x => x.IsExclusiveToProjectMembers))
                .ForMember(dto => dto.CategoryID, entity => entity.MapFrom(x => x.CategoryIid))
                .ForMember(dto => dto.SubStatusID, entity => entity.MapFrom(x => x.SubstatusIid))
                .ForMember(dto => dto.ID, entity => entity.Ignore())
                .ForMember(dto => dto.ExtensionData, entity => entity.Ignore())
                .ForMember(dto => dto.Metadata, entity => entity.Ignore())
                .ForMember(dto => dto.ActualHours, entity => entity.MapFrom(x => x.ActualHours * 24)) // convert whole day to hour
                .ForMember(dto => dto.ProjectManager, entity => entity.MapFrom(x => x.Manager.Id))
                .ForMember(dto => dto.ProjectID, entity => entity.MapFrom(x => x.Id))
                .ForMember(dto => dto.Status, entity => entity.MapFrom(x => x.IsOpen ? "Open" : "Closed"))
                ;
        }
    }
}
