/*
 * Import row for one user: core profile, login, authentication, department, organization and time
 * zone columns, followed by seven user-defined field columns. The field columns match the seven
 * ids in UserUdfMapping: three text, one date and three list.
 */
using Obverel.Domain.Models.Import;

#nullable enable

namespace Obverel.Domain.Models.User.Import
{
    public class UserForImport
    {
        //Core User Properties
        public string UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
        public string Sms { get; set; }
        /// <summary>
        /// IsActive and CanLogin default to true, so a row that leaves them unset is active and can
        /// log in.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public bool CanLogin { get; set; } = true;
        public string LocationID { get; set; }
        public string Phone { get; set; }
        public string? AuthenticationSource { get; set; }
        /// <summary>
        /// Defaults to 1 rather than null, so a row that leaves it unset carries 1.
        /// </summary>
        public int? AuthenticationTypeId { get; set; } = 1;
        public string AuthenticationUserId { get; set; }
        public int DepartmentID { get; set; }
        public int PrimaryOrganizationID { get; set; }
        public int TimeZoneID { get; set; }
        public bool TimeZoneDlt { get; set; }

        /// <summary>
        /// Only the Udf columns carry OptionalImportColumn; the core columns above do not.
        /// </summary>
        [OptionalImportColumn]
        public string? UdfText1 { get; set; }

        [OptionalImportColumn]
        public string? UdfText2 { get; set; }

        [OptionalImportColumn]
        public string? UdfText3 { get; set; }

        /// <summary>
        /// Kept as a string, so the date text arrives unparsed.
        /// </summary>
        [OptionalImportColumn]
        public string? UdfDate1 { get; set; }

        /// <summary>
        /// List columns hold the selected option's int id, not its display text.
        /// </summary>
        [OptionalImportColumn]
        public int? UdfList1 { get; set; }

        [OptionalImportColumn]
        public int? UdfList2 { get; set; }

        [OptionalImportColumn]
        public int? UdfList3 { get; set; }
    }
}
