/*
 * Defines two-way AutoMapper mappings between the TimeZone entity and ReadTimeZoneDTO, pairing the
 * entity's TimeZone_ member with the DTO's TimeZone explicitly and leaving same-named members to
 * convention.
 */
using AutoMapper;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.TimeZoneModels;
using Obverel.DataModels.DTOs;
using ObveRel.Common;
using System;

namespace Obverel.DataModels
{
   internal class TimeZoneProfile : Profile
    {
        /// <summary>
        /// Mapping to the DTO leaves its ID, ExtensionData and Metadata unset, and mapping back
        /// never fills the entity's ObjectState from a DTO.
        /// </summary>
        public TimeZoneProfile()
        {
            //SOURCE => TARGET
            CreateMap<TimeZone, ReadTimeZoneDTO>()

            .ForMember(dto => dto.ID, timeZone => { timeZone.Ignore(); })
            .ForMember(dto => dto.ExtensionData, timeZone => { timeZone.Ignore(); })
            .ForMember(dto => dto.Metadata, timeZone => { timeZone.Ignore(); })
            .ForMember(dto => dto.TimeZone, timeZone => { timeZone.MapFrom(x => x.TimeZone_); })
            ;

            //SOURCE => TARGET
            CreateMap<ReadTimeZoneDTO, TimeZone>()

              .ForMember(timeZone => timeZone.ObjectState, dto => { dto.Ignore(); })
            .ForMember(timeZone => timeZone.TimeZone_, dto => { dto.MapFrom(x => x.TimeZone); })

            ;

        }
    }
}
