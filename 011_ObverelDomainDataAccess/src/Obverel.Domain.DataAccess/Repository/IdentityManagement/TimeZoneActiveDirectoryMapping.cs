/*
 * Holds an Active Directory mapping of type TimeZone with an optional time zone id and
 * daylight-saving flag.
 */
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class TimeZoneActiveDirectoryMapping : ActiveDirectoryMapping, IUsableWithCommonMappingResolvers
    {
        public int? TimeZoneId { get; }
        public bool? DoesTimeZoneHonorDaylightSavingTime { get; }

        public TimeZoneActiveDirectoryMapping(
            int templateAdParameterId,
            int templateId,
            string templateGroup,
            string templateRawValue,
            int? timeZoneId,
            bool? doesTimeZoneHonorDaylightSavingTime)
            : base(templateAdParameterId, templateId, MappingType.TimeZone, templateGroup, templateRawValue)
        {
            // Both values may be null, and neither is validated.
            TimeZoneId = timeZoneId;
            DoesTimeZoneHonorDaylightSavingTime = doesTimeZoneHonorDaylightSavingTime;
        }
    }
}
