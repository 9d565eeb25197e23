/*
 * Has the same fields as CreateLocation except Phone2 and Fax, and places OrganizationId last. All
 * text values are kept as plain strings, and RegionId and OrganizationId are nullable, so a row
 * can leave either of them out.
 */
namespace Obverel.Domain.Models.Location.Import
{
    /// <summary>
    /// A row of a location import file.
    /// </summary>
    public class LocationForImport
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string ContactPerson { get; set; }
        public int? RegionId { get; set; }
        public string Udf1 { get; set; }
        public string Udf2 { get; set; }
        public string Udf3 { get; set; }
        public int? OrganizationId { get; set; }
    }
}
