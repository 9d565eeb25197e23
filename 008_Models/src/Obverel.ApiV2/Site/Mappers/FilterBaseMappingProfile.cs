/*
 * Translates the API's filter DTOs and their match-type enums into the domain filter types, as an
 * AutoMapper profile. The constructor registers every map. Each enum pair gets a ConvertUsing
 * converter that routes to one of the private static switch functions below, and each of these
 * maps values it does not list to a fixed fallback. The criteria maps rely on AutoMapper matching
 * same-named members, so their match-type members reach those converters by type. Three criteria
 * types keep domain enums and reduce them to int or string values, so that they can be stored in
 * the generic IntFilter or StringFilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Obverel.ApiV2.Site.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using DTOs = Obverel.ApiV2.Site.Models.DTO;

namespace Obverel.ApiV2.Site.Mappers
{
    public class FilterBaseMappingProfile:Profile
    { 
        public FilterBaseMappingProfile() {

            // ---- COMMON ----

            CreateMap<string, StringFilter>()
            .ForMember(dest => dest.Values, opt => opt.MapFrom(src => new List<string> { src }))
            .ForMember(dest => dest.Type, opt => opt.MapFrom(src => StringMatchType.MatchAny));

            // Any value other than Asc or Desc becomes Ascending, so a malformed sort direction
            // never fails the mapping.
            CreateMap<DTOs.SortDirectionDTO, SortDirection>()
            .ConvertUsing(value => MapSortDirection(value));

            // ===========================================================
            // StringCriteriaDTO
            // ===========================================================

            CreateMap<DTOs.FieldFilters.StringCriteriaDTO, StringFilter>();
            // The StringCriteriaDTO map above has no member rules, so its match type is converted
            // here; any unlisted value falls back to MatchAny.
            CreateMap<DTOs.FieldFilters.StringMatchTypeDTO, StringMatchType>()
                .ConvertUsing(value => MapStringMatchType(value));

            // ===========================================================
            // DateTimeCriteriaDTO
            // ===========================================================
            CreateMap<DTOs.FieldFilters.DateTimeCriteriaDTO, DateFilter>();
            // DateTimeCriteriaDTO and DateOnlyCriteriaDTO both produce DateFilter. Each has its
            // own enum converter, which the compiler binds to the matching MapDateMatchType
            // overload by parameter type.
            CreateMap<DTOs.FieldFilters.DateTimeMatchTypeDTO, DateMatchType>()
                .ConvertUsing(value => MapDateMatchType(value));


            // ===========================================================
            // DateOnlyCriteriaDTO
            // ===========================================================
            CreateMap<DTOs.FieldFilters.DateOnlyCriteriaDTO, DateFilter>()
                // Convert List<DateOnly> → List<DateTime> at midnight
                .ForMember(dest => dest.Values,
                    opt => opt.MapFrom(src =>
                        src.Values.Select(v => v.ToDateTime(TimeOnly.MinValue))
                    )
                );

            // The DateOnly criteria map above converts each date to a DateTime at 00:00:00 through
            // TimeOnly.MinValue. DateOnly.ToDateTime gives DateTimeKind.Unspecified, so the values
            // carry no time zone.
            CreateMap<DTOs.FieldFilters.DateOnlyMatchTypeDTO, DateMatchType>()
                .ConvertUsing(value => MapDateMatchType(value));

            // ===========================================================
            // IntCriteriaDTO
            // ===========================================================
            CreateMap<DTOs.FieldFilters.IntCriteriaDTO, IntFilter>();
            // Like the float, string and date converters, this one maps any value it does not list
            // to MatchAny.
            CreateMap<DTOs.FieldFilters.IntMatchTypeDTO, IntMatchType>()
                .ConvertUsing(value => MapIntMatchType(value));


            // ===========================================================
            // FloatCriteriaDTO
            // ===========================================================
            CreateMap<DTOs.FieldFilters.FloatCriteriaDTO, FloatFilter>();
            // The criteria map on the line above copies members by name, and its match type is
            // converted here.
            CreateMap<DTOs.FieldFilters.FloatMatchTypeDTO, FloatMatchType>()
                .ConvertUsing(value => MapFloatMatchType(value));

            // This is the only domain-to-DTO direction registered in the profile. It has no custom
            // converter, so AutoMapper's default enum conversion applies.
            CreateMap<FloatMatchType, DTOs.FieldFilters.FloatMatchTypeDTO>();

            // ===========================================================
            // GuidCriteriaDTO
            // ===========================================================
            CreateMap<DTOs.FieldFilters.GuidCriteriaDTO, GuidFilter>();
            // Only MatchAny and HasValue are translated, and anything else becomes MatchAny.
            CreateMap<DTOs.FieldFilters.GuidMatchTypeDTO, GuidMatchType>()
                .ConvertUsing(value => MapGuidMatchType(value));


            // ===========================================================
            // BooleanCriteriaDTO
            // ===========================================================
            CreateMap<DTOs.FieldFilters.BooleanCriteriaDTO, BooleanFilter>()
                .ForMember(dest => dest.Values, opt => opt.Ignore());

            // The BooleanCriteriaDTO map above ignores Values, so the resulting BooleanFilter
            // carries its condition only through this match type.
            CreateMap<DTOs.FieldFilters.BooleanMatchTypeDTO, BooleanMatchType>()
                .ConvertUsing(value => MapBoolMatchType(value));

            // ===========================================================
            // EnumCriteriaDTO<TEnum> → rendered as int or string
            // ===========================================================

            CreateMap<DTOs.FieldFilters.EnumMatchTypeDTO, IntMatchType>()
                .ConvertUsing(value => MapEnumToIntMatchType(value));

            // EnumMatchTypeDTO is registered twice, for int and string targets. AutoMapper picks
            // one by the destination member's type. Both converters return MatchAny for every
            // input.
            CreateMap<DTOs.FieldFilters.EnumMatchTypeDTO, StringMatchType>()
                .ConvertUsing(value => MapEnumMatchType(value));


			// timezone

			CreateMap<TimeZoneCriteria, IntFilter>()
				.ForMember(dest => dest.Values, opt => opt.MapFrom(src =>
					src.Values.Select(t => (int)t)
				))
				.ForMember(dest => dest.Type,
					opt => opt.MapFrom(src => Enum.Parse<DTOs.FieldFilters.IntMatchTypeDTO>(src.Type.ToString())));

			//Home Page
			CreateMap<HomePageCriteria, IntFilter>()
				.ForMember(dest => dest.Values, opt => opt.MapFrom(src =>
					src.Values.Select(t => (int)t)
				))
				.ForMember(dest => dest.Type,
					opt => opt.MapFrom(src => Enum.Parse<DTOs.FieldFilters.IntMatchTypeDTO>(src.Type.ToString())));

			// RedirectAfterIssueSubmit
			CreateMap<RedirectAfterIssueSubmitCriteria, StringFilter>()
			.ForMember(dest => dest.Values, opt => opt.MapFrom(src =>
				src.Values.Select(t => GetStringValueOfRedirectLink(t))
			))
			.ForMember(dest => dest.Type,
				opt => opt.MapFrom(src => Enum.Parse<StringMatchType>(src.Type.ToString())));

		}

		// =================================================
		// ENUM MAPPING FUNCTIONS
		// =================================================

		private static SortDirection MapSortDirection(DTOs.SortDirectionDTO value)
		{
			// A switch statement is used here. The other converters use switch expressions, but
			// the mapping style is the same.
			switch (value)
			{
				case DTOs.SortDirectionDTO.Asc:
					return SortDirection.Ascending;
				case DTOs.SortDirectionDTO.Desc:
					return SortDirection.Descending;
				// This covers integers cast to SortDirectionDTO that match no named member.
				default:
					return SortDirection.Ascending;
			}
		}
		/// <summary>
		/// Only MatchAny and Contains are translated, and every other value collapses to MatchAny.
		/// </summary>
		private static StringMatchType MapStringMatchType(DTOs.FieldFilters.StringMatchTypeDTO value)
        {
            // The discard arm keeps the switch expression total, so an undefined enum value never
            // throws SwitchExpressionException.
            return value switch
            {
                DTOs.FieldFilters.StringMatchTypeDTO.MatchAny => StringMatchType.MatchAny,
                DTOs.FieldFilters.StringMatchTypeDTO.Contains => StringMatchType.Contains,
                _ => StringMatchType.MatchAny
            };
        }

        /// <summary>
        /// This is the DateTimeMatchTypeDTO overload. Each named member maps to the DateMatchType
        /// of the same name, and an undefined value gives MatchAny.
        /// </summary>
        private static DateMatchType MapDateMatchType(DTOs.FieldFilters.DateTimeMatchTypeDTO value)
        {
            return value switch
            {
                DTOs.FieldFilters.DateTimeMatchTypeDTO.MatchAny => DateMatchType.MatchAny,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.HasValue => DateMatchType.HasValue,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.IsEmpty => DateMatchType.IsEmpty,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.CustomRange => DateMatchType.CustomRange,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.Today => DateMatchType.Today,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.Yesterday => DateMatchType.Yesterday,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.Tomorrow => DateMatchType.Tomorrow,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.ThisWeek => DateMatchType.ThisWeek,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.LastWeek => DateMatchType.LastWeek,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.NextWeek => DateMatchType.NextWeek,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.ThisMonth => DateMatchType.ThisMonth,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.LastMonth => DateMatchType.LastMonth,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.NextMonth => DateMatchType.NextMonth,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.ThisYear => DateMatchType.ThisYear,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.LastYear => DateMatchType.LastYear,
                DTOs.FieldFilters.DateTimeMatchTypeDTO.NextYear => DateMatchType.NextYear,
                _ => DateMatchType.MatchAny
            };
        }
        /// <summary>
        /// This is the DateOnlyMatchTypeDTO overload, with the same member-for-member table as the
        /// DateTime one. Adding a member to either DTO enum needs an arm here, or it silently
        /// becomes MatchAny.
        /// </summary>
        private static DateMatchType MapDateMatchType(DTOs.FieldFilters.DateOnlyMatchTypeDTO value)
        {
            return value switch
            {
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.MatchAny => DateMatchType.MatchAny,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.HasValue => DateMatchType.HasValue,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.IsEmpty => DateMatchType.IsEmpty,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.CustomRange => DateMatchType.CustomRange,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.Today => DateMatchType.Today,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.Yesterday => DateMatchType.Yesterday,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.Tomorrow => DateMatchType.Tomorrow,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.ThisWeek => DateMatchType.ThisWeek,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.LastWeek => DateMatchType.LastWeek,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.NextWeek => DateMatchType.NextWeek,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.ThisMonth => DateMatchType.ThisMonth,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.LastMonth => DateMatchType.LastMonth,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.NextMonth => DateMatchType.NextMonth,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.ThisYear => DateMatchType.ThisYear,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.LastYear => DateMatchType.LastYear,
                DTOs.FieldFilters.DateOnlyMatchTypeDTO.NextYear => DateMatchType.NextYear,
                _ => DateMatchType.MatchAny
            };
        }

        /// <summary>
        /// The comparison members pass through one to one. A cast value outside the enum becomes
        /// MatchAny, which may widen a filter rather than reject it.
        /// </summary>
        private static IntMatchType MapIntMatchType(DTOs.FieldFilters.IntMatchTypeDTO value)
        {
            return value switch
            {
                DTOs.FieldFilters.IntMatchTypeDTO.MatchAny => IntMatchType.MatchAny,
                DTOs.FieldFilters.IntMatchTypeDTO.RangeInclusive => IntMatchType.RangeInclusive,
                DTOs.FieldFilters.IntMatchTypeDTO.LessThan => IntMatchType.LessThan,
                DTOs.FieldFilters.IntMatchTypeDTO.GreaterThan => IntMatchType.GreaterThan,
                DTOs.FieldFilters.IntMatchTypeDTO.LessThanOrEqual => IntMatchType.LessThanOrEqual,
                DTOs.FieldFilters.IntMatchTypeDTO.GreaterThanOrEqual => IntMatchType.GreaterThanOrEqual,
                _ => IntMatchType.MatchAny
            };
        }

        /// <summary>
        /// This uses the same table as MapIntMatchType, for FloatMatchType. The reverse direction,
        /// registered in the constructor, does not use this function.
        /// </summary>
        private static FloatMatchType MapFloatMatchType(DTOs.FieldFilters.FloatMatchTypeDTO value)
        {
            return value switch
            {
                DTOs.FieldFilters.FloatMatchTypeDTO.MatchAny => FloatMatchType.MatchAny,
                DTOs.FieldFilters.FloatMatchTypeDTO.RangeInclusive => FloatMatchType.RangeInclusive,
                DTOs.FieldFilters.FloatMatchTypeDTO.LessThan => FloatMatchType.LessThan,
                DTOs.FieldFilters.FloatMatchTypeDTO.GreaterThan => FloatMatchType.GreaterThan,
                DTOs.FieldFilters.FloatMatchTypeDTO.LessThanOrEqual => FloatMatchType.LessThanOrEqual,
                DTOs.FieldFilters.FloatMatchTypeDTO.GreaterThanOrEqual => FloatMatchType.GreaterThanOrEqual,
                _ => FloatMatchType.MatchAny
            };
        }

        /// <summary>
        /// Only two members are translated, and any other value gives MatchAny.
        /// </summary>
        private static GuidMatchType MapGuidMatchType(DTOs.FieldFilters.GuidMatchTypeDTO value)
        {
            return value switch
            {
                DTOs.FieldFilters.GuidMatchTypeDTO.MatchAny => GuidMatchType.MatchAny,
                DTOs.FieldFilters.GuidMatchTypeDTO.HasValue => GuidMatchType.HasValue,
                _ => GuidMatchType.MatchAny
            };
        }

        /// <summary>
        /// The fallback here is IsTrue, not a match-all value, so an undefined BooleanMatchTypeDTO
        /// turns into a concrete true condition.
        /// </summary>
        private static BooleanMatchType MapBoolMatchType(DTOs.FieldFilters.BooleanMatchTypeDTO value)
        {
            return value switch
            {
                DTOs.FieldFilters.BooleanMatchTypeDTO.IsTrue => BooleanMatchType.IsTrue,
                DTOs.FieldFilters.BooleanMatchTypeDTO.IsFalse => BooleanMatchType.IsFalse,
                _ => BooleanMatchType.IsTrue
            };
        }

        /// <summary>
        /// Both arms return MatchAny. Every EnumMatchTypeDTO input therefore yields
        /// IntMatchType.MatchAny, whatever its value.
        /// </summary>
        private static IntMatchType MapEnumToIntMatchType(DTOs.FieldFilters.EnumMatchTypeDTO value)
        {
            return value switch
            {
                DTOs.FieldFilters.EnumMatchTypeDTO.MatchAny => IntMatchType.MatchAny,
                _ => IntMatchType.MatchAny
            };
        }

        /// <summary>
        /// This is the string-target twin of MapEnumToIntMatchType. It also returns MatchAny for
        /// every input.
        /// </summary>
        private static StringMatchType MapEnumMatchType(DTOs.FieldFilters.EnumMatchTypeDTO value)
        {
            return value switch
            {
                DTOs.FieldFilters.EnumMatchTypeDTO.MatchAny => StringMatchType.MatchAny,
                _ => StringMatchType.MatchAny
            };
        }
		/// <summary>
		/// This is used by the RedirectAfterIssueSubmitCriteria map to turn each enum value into a
		/// page file name, giving a StringFilter. That map sets the filter's Type with
		/// Enum.Parse&lt;StringMatchType&gt; on the criteria type's name. It throws
		/// ArgumentException if that name has no StringMatchType member. The TimeZone and HomePage
		/// maps parse into IntMatchTypeDTO by name in the same way.
		/// </summary>
		private static string GetStringValueOfRedirectLink(DTOs.Users.Enums.RedirectAfterIssueSubmitDTO redirect)
		{
			// Each named member maps to one fixed page name. For example, IssueHub gives
			// "TrakHome.asp".
			switch (redirect)
			{
				case DTOs.Users.Enums.RedirectAfterIssueSubmitDTO.Dashboard:
					return "Dashboard.asp";
				case DTOs.Users.Enums.RedirectAfterIssueSubmitDTO.IssueHub:
					return "TrakHome.asp";
				case DTOs.Users.Enums.RedirectAfterIssueSubmitDTO.IssueView:
					return "CSIssue_View.asp";
				case DTOs.Users.Enums.RedirectAfterIssueSubmitDTO.IssueSubmit:
					return "CSIssue_Submit.asp";
				// A value with no case returns an empty string rather than throwing. The resulting
				// StringFilter then holds an empty entry in its Values.
				default:
					return "";
			}
		}
	}
}
