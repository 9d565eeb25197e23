/*
 * Holds an Active Directory mapping whose raw value is a department id, which is parsed to an int
 * at construction.
 */
using System;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class DepartmentActiveDirectoryMapping : ActiveDirectoryMapping, IUsableWithCommonMappingResolvers
    {
        public int DepartmentId { get; }
        public string DepartmentName { get; }

        /// <summary>
        /// The base is always given MappingType.Department.
        /// </summary>
        public DepartmentActiveDirectoryMapping(
            int templateAdParameterId,
            int templateId,
            string templateGroup,
            string templateRawValue,
            string templateTextValue)
            : base(templateAdParameterId, templateId, MappingType.Department, templateGroup, templateRawValue)
        {
            // Whitespace-only text is rejected the same way as null, and both raise
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(templateTextValue))
                throw new ArgumentNullException(nameof(templateTextValue));

            // A raw value of "42" gives DepartmentId 42. A non-integer value such as "abc" throws
            // InvalidCastException, so the object is never built with a bad id.
            var organizationId = Utilities.TryParse<int>(templateRawValue, int.TryParse)
                ?? throw new InvalidCastException("The 'templateRawValue' cannot be converted to an integer OrganizationId.");
            DepartmentId = organizationId;
            DepartmentName = templateTextValue;
        }
    }
}
