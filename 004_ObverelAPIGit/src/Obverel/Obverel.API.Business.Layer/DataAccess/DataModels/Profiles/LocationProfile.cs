/*
 * AutoMapper configuration between the Location entity and its DTOs, where the entity's columns
 * carry a Location prefix or UserDef naming that the DTOs drop. Reading maps the entity to
 * ReadLocationDTO. Writing maps from the DTO base shared by the create and update DTOs; those two
 * are included so they inherit its member rules and add only the key. Members marked Ignore are
 * never set by the map in that direction.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.LocationModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
	internal class LocationProfile : Profile
	{
		/// <summary>
		/// AutoMapper profiles declare their maps in the constructor; the maps take effect once the
		/// profile is added to a mapper configuration.
		/// </summary>
		public LocationProfile()
		{
			// Read direction: each DTO member takes the matching entity column, e.g. LocationCity
			// goes to City and UserDef1 to UserDefined1. IsActive, ExtensionData and Metadata are
			// skipped, so they keep whatever the DTO's own initialization gives them.
			CreateMap<Location, ReadLocationDTO>()
				.ForMember(dto => dto.Address1     , entity => entity.MapFrom(x => x.LocationAddress1))
				.ForMember(dto => dto.Address2     , entity => entity.MapFrom(x => x.LocationAddress2))
				.ForMember(dto => dto.City         , entity => entity.MapFrom(x => x.LocationCity    ))
				.ForMember(dto => dto.State        , entity => entity.MapFrom(x => x.LocationState   ))
				.ForMember(dto => dto.Zip          , entity => entity.MapFrom(x => x.LocationZip     ))
				.ForMember(dto => dto.Country      , entity => entity.MapFrom(x => x.LocationCountry ))
				.ForMember(dto => dto.Phone        , entity => entity.MapFrom(x => x.LocationPhone   ))
				.ForMember(dto => dto.Phone2       , entity => entity.MapFrom(x => x.LocationPhone2  ))
				.ForMember(dto => dto.Fax          , entity => entity.MapFrom(x => x.LocationFax     ))
				.ForMember(dto => dto.Email        , entity => entity.MapFrom(x => x.LocationEmail   ))
				.ForMember(dto => dto.ContactPerson, entity => entity.MapFrom(x => x.LocationContactPerson))
				.ForMember(dto => dto.UserDefined1 , entity => entity.MapFrom(x => x.UserDef1        ))
				.ForMember(dto => dto.UserDefined2 , entity => entity.MapFrom(x => x.UserDef2        ))
				.ForMember(dto => dto.UserDefined3 , entity => entity.MapFrom(x => x.UserDef3        ))
				.ForMember(dto => dto.IsActive     , entity => entity.Ignore()                        )
				.ForMember(dto => dto.ExtensionData, entity => entity.Ignore()                        )
				.ForMember(dto => dto.Metadata     , entity => entity.Ignore()                        );

			// Write direction from the shared DTO base. The key, the audit fields and ObjectState
			// are ignored, so mapping onto an existing entity leaves them untouched. The Include
			// calls make mapping a create or update DTO apply these member rules as well as its
			// own.
			CreateMap<LocationDTOPropertiesBase, Location>()
				.ForMember(entity => entity.LocationAddress1     , dto => dto.MapFrom(x => x.Address1     ))
				.ForMember(entity => entity.LocationAddress2     , dto => dto.MapFrom(x => x.Address2     ))
				.ForMember(entity => entity.LocationCity         , dto => dto.MapFrom(x => x.City         ))
				.ForMember(entity => entity.LocationState        , dto => dto.MapFrom(x => x.State        ))
				.ForMember(entity => entity.LocationZip          , dto => dto.MapFrom(x => x.Zip          ))
				.ForMember(entity => entity.LocationCountry      , dto => dto.MapFrom(x => x.Country      ))
				.ForMember(entity => entity.LocationPhone        , dto => dto.MapFrom(x => x.Phone        ))
				.ForMember(entity => entity.LocationPhone2       , dto => dto.MapFrom(x => x.Phone2       ))
				.ForMember(entity => entity.LocationFax          , dto => dto.MapFrom(x => x.Fax          ))
				.ForMember(entity => entity.LocationEmail        , dto => dto.MapFrom(x => x.Email        ))
				.ForMember(entity => entity.LocationContactPerson, dto => dto.MapFrom(x => x.ContactPerson))
				.ForMember(entity => entity.UserDef1             , dto => dto.MapFrom(x => x.UserDefined1 ))
				.ForMember(entity => entity.UserDef2             , dto => dto.MapFrom(x => x.UserDefined2 ))
				.ForMember(entity => entity.UserDef3             , dto => dto.MapFrom(x => x.UserDefined3 ))
				.ForMember(entity => entity.LocationID           , dto => dto.Ignore()                     )
				.ForMember(entity => entity.CreatedBy            , dto => dto.Ignore()                     )
				.ForMember(entity => entity.CreatedDate          , dto => dto.Ignore()                     )
				.ForMember(entity => entity.ModifiedBy           , dto => dto.Ignore()                     )
				.ForMember(entity => entity.ModifiedDate         , dto => dto.Ignore()                     )
				.ForMember(entity => entity.ObjectState          , dto => dto.Ignore()                     )
				.Include<CreateLocationDTO, Location>()
				.Include<UpdateLocationDTO, Location>();

			// The create DTO carries the key itself, so its map sets LocationID, which the base
			// map ignores; every other member comes from the included base rules.
			CreateMap<CreateLocationDTO, Location>()
				.ForMember(entity => entity.LocationID, dto => dto.MapFrom(x => x.LocationID));

			// The same holds for updates: LocationID comes from the DTO, and all other members
			// follow the base rules.
			CreateMap<UpdateLocationDTO, Location>()
				.ForMember(entity => entity.LocationID, dto => dto.MapFrom(x => x.LocationID));
		}
	}
}
