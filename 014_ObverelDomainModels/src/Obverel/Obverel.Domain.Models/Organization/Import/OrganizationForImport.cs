/*
 * Describes one organization row for import. It has name, internal flag, address and contact text
 * columns, followed by user-defined text, date and list columns that are tagged
 * OptionalImportColumn.
 */
using Obverel.Domain.Models.Import;

namespace Obverel.Domain.Models.Organization.Import
{
    public class OrganizationForImport
    {
        public string Name { get; set; }
        public bool IsInternal { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string ContactPerson { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string WebAddress { get; set; }
        public string EmailDomain { get; set; }

        /// <summary>
        /// These columns are tagged OptionalImportColumn, unlike the columns above.
        /// </summary>
        [OptionalImportColumn] public string? UdfText1 { get; set; }
        [OptionalImportColumn] public string? UdfText2 { get; set; }
        [OptionalImportColumn] public string? UdfText3 { get; set; }
        [OptionalImportColumn] public string? UdfText4 { get; set; }
        [OptionalImportColumn] public string? UdfText5 { get; set; }

        /// <summary>
        /// Date columns are kept as raw strings rather than DateTime values.
        /// </summary>
        [OptionalImportColumn] public string? UdfDate1 { get; set; }
        [OptionalImportColumn] public string? UdfDate2 { get; set; }

        /// <summary>
        /// List columns are nullable ints, so a missing value stays null instead of becoming 0.
        /// </summary>
        [OptionalImportColumn] public int? UdfList1 { get; set; }

        [OptionalImportColumn] public int? UdfList2 { get; set; }

        [OptionalImportColumn] public int? UdfList3 { get; set; }

        [OptionalImportColumn] public int? UdfList4 { get; set; }

        [OptionalImportColumn] public int? UdfList5 { get; set; }
    }
}
