/*
 * Entity for a per-user setting row, keyed by the string UserID, with a User navigation property
 * that is loaded only on request because lazy loading is off in DataContext.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Attributes;
using Obverel.API.Data.Models.Models.UserModels;

namespace Obverel.API.Data.Models.Models {
    public class ActiveDirectoryUserSetting : Entity {
        public virtual User User { get; set; }

        public string UserID { get; set; }
    }
}
