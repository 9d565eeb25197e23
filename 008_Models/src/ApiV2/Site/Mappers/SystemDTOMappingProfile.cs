/*
 * Defines how AutoMapper turns application feature state into the settings DTO.
 */
using Obverel.ApiV2.Site.Models.DTO.System;
using Obverel.Domain.Models;

using AutoMapper;

namespace Obverel.ApiV2.Site.Mappers
{
	public class SystemDTOMappingProfile : Profile
	{
		public SystemDTOMappingProfile()
		{
			// Same-named members map by convention; IsIdentityManagementEnabled takes its value
			// from IsActiveDirectoryEnabled because the names differ.
			CreateMap<ApplicationFeatureState, SettingsDTO>()
				.ForMember(dest => dest.IsIdentityManagementEnabled, opt => opt.MapFrom(src => src.IsActiveDirectoryEnabled));
		}
	}
}
