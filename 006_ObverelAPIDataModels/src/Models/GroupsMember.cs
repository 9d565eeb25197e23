/*
 * Entity for one group-membership row: a string GroupID paired with a string UserID, under the
 * integer key GroupMemberID.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Attributes;

namespace Obverel.API.Data.Models.Models {
    public class GroupsMember : Entity {
        public int GroupMemberID { get; set; }

        public string GroupID { get; set; }

        public string UserID { get; set; }
    }
}
