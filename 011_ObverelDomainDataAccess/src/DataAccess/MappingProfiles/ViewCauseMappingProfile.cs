/*
 * Registers an AutoMapper conversion from a stored cause row to a ViewCause, built entirely by
 * ConstructCause.
 */
using AutoMapper;
using Obverel.Domain.DataAccess.Models.Causes;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models.Causes;

namespace Obverel.Domain.DataAccess.MappingProfiles
{
    public class ViewCauseMappingProfile : Profile
    {
        /// <summary>
        /// Name is the only field passed through a decoder; every other field is copied unchanged,
        /// nulls included.
        /// </summary>
        private static ViewCause ConstructCause(QueriedCause src) =>
            new ViewCause
            {
                Id = src.Id,
                Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(src.Name),
                DisplayOrder = src.DisplayOrder,
                CreatedBy = src.CreatedBy,
                CreatedByUserIid = src.CreatedByUserIid,
                CreatedDate = src.CreatedDate,
                ModifiedBy = src.ModifiedBy,
                ModifiedByUserIid = src.ModifiedByUserIid,
                ModifiedDate = src.ModifiedDate,
            };
        
        public ViewCauseMappingProfile()
        {
            // ConvertUsing replaces AutoMapper's member-by-member mapping, so a field added to
            // ViewCause stays at its default unless ConstructCause sets it.
            CreateMap<QueriedCause, ViewCause>()
                .ConvertUsing(dto => ConstructCause(dto));
        }
    }
}
