/*
 * Internal row shape for an asset location query, holding both Iid and Id plus creator and
 * modifier ids, Iids, names and dates. Both dates are nullable, while the Iids are not.
 */
using System;

namespace Obverel.Domain.DataAccess.Models.Assets
{
    internal class QueriedAssetLocation
    {
        public int Iid { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string ModifiedById { get; set; }
        public int ModifiedByIid { get; set; }
        public string ModifiedByName { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string CreatedById { get; set; }
        public int CreatedByIid { get; set; }
        public string CreatedByName { get; set; }
        public DateTime? CreatedDate { get; set; }
    }
}
