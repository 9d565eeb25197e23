/*
 * Maps UserType to the UserTypes table in a chosen schema (dbo by default), with UserTypeID as an
 * integer key. UserTypeName is stored in a column named UserType, is required, and is capped at
 * 255 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;

namespace Obverel.API.Data.Models.Models {
    internal class UserTypeConfiguration : EntityTypeConfiguration<UserType> {
        public UserTypeConfiguration() : this("dbo") {}

        public UserTypeConfiguration(string schema = "dbo") {
            ToTable($"{schema}.UserTypes");

            //Primary Key
            this.HasKeyIntegerID(x => x.UserTypeID);

            //Common Fields
            Property(x => x.UserTypeName).HasColumnName("UserType").IsRequired().HasMaxLength(255);
        }
    }
}
