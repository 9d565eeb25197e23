/*
 * Raw cause row that ViewCauseMappingProfile turns into a ViewCause, decoding Name along the way.
 * Every field except Id is nullable.
 */
using System;

namespace Obverel.Domain.DataAccess.Models.Causes
{
    public class QueriedCause
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public double? DisplayOrder { get; set; }
        public string CreatedBy { get; set; }
        public int? CreatedByUserIid { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public int? ModifiedByUserIid { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
