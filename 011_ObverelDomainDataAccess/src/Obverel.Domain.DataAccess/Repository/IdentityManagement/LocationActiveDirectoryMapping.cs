/*
 * Holds an Active Directory mapping for a location, keeping the raw value as the location id and
 * the text as its name.
 */
using System;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class LocationActiveDirectoryMapping : ActiveDirectoryMapping, IUsableWithCommonMappingResolvers
    {
        public string LocationId { get; }
        public string LocationName { get; }

        public LocationActiveDirectoryMapping(
            int templateAdParameterId,
            int templateId,
            string templateGroup,
            string templateRawValue,
            string templateTextValue)
            : base(templateAdParameterId, templateId, MappingType.Location, templateGroup, templateRawValue)
        {
            // The raw value is kept as a string with no parsing.
            LocationId = templateRawValue;
            // Only null is rejected, so an empty or whitespace name is accepted, unlike in the
            // department and organization mappings.
            LocationName = templateTextValue ?? throw new ArgumentNullException(nameof(templateTextValue));
        }
    }
}
