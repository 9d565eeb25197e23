using AutoMapper;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;

namespace Obverel.Domain.Business.ActiveDirectory.MappingProfiles
{
	/// <summary>
	/// Provides configuration and setup for object mapping between Active Directory Mapping and most of the "*AdMapping" tables, who all share the same structure.
	/// </summary>
	class ActiveDirectoryMappingUserPropertiesProfile : Profile
	{
		public ActiveDirectoryMappingUserPropertiesProfile()
		{
			CreateMap<UserPropertiesActiveDirectoryMapping, HomePageActiveDirectoryMapping>();
			CreateMap<UserPropertiesActiveDirectoryMapping, RedirectToUrlActiveDirectoryMapping>();
			CreateMap<UserPropertiesActiveDirectoryMapping, ListFormatActiveDirectoryMapping>();
		}
	}
}
