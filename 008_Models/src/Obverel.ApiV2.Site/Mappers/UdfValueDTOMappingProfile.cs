/*
 * Maps stored user defined field values to their DTOs, renaming Id to Iid for text, date and list
 * values.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.ApiV2.Site.Mappers;

/// <summary>
/// The user defined field values (users, organizations, locations) as the UDF value DTOs give them.
/// </summary>
public class UdfValueDTOMappingProfile : Profile
{
    public UdfValueDTOMappingProfile()
    {
        CreateMap<TextUserDefinedFieldValue, TextUdfValueDTO>()
            .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Id));
        // The time part is dropped. A null date becomes DateOnly's minimum value rather than null,
        // so a missing date and the minimum date look the same.
        CreateMap<DateUserDefinedFieldValue, DateUdfValueDTO>()
            .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.Value, opt => opt.MapFrom(src => DateOnly.FromDateTime(src.Value ?? DateTime.MinValue)));
        CreateMap<ListUserDefinedFieldValue, ListUdfValueDTO>()
            .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Id));
    }
}
