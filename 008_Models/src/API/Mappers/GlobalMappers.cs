/*
 * AutoMapper profile that trims string-to-string mappings and converts DateTime and DateTimeOffset
 * in both directions through the shared DateTypeConverter.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Mappers.Helpers;
using System;

namespace Obverel.ApiV2.Site.Mappers
{
    public class GlobalMappers : Profile
    {
        public GlobalMappers(){

            // Null becomes empty, so "  ab " maps to "ab".
            CreateMap<string, string>().ConvertUsing(str => str  == null? string.Empty: str.Trim());
            CreateMap<DateTimeOffset, DateTime>().ConvertUsing<DateTypeConverter>();
            CreateMap<DateTime, DateTimeOffset>().ConvertUsing<DateTypeConverter>();
        }
    }
}
