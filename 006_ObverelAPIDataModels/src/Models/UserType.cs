/*
 * Entity for a user type: an integer key and a name. It is mapped by UserTypeConfiguration.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Attributes;
using Obverel.API.Data.Models.Models.UserModels;

namespace Obverel.API.Data.Models.Models {
    public class UserType : Entity {
        public int UserTypeID {get; set;}

        public string UserTypeName {get; set;}
    }
}
