/*
 * Maps ActiveDirectoryUserSetting to the ADUserSettings table in a chosen schema (dbo by default),
 * with UserID as a string key. DataContext registers this mapping through its assembly scan.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;

namespace Obverel.API.Data.Models.Models {
    internal class ActiveDirectoryUserSettingConfiguration : EntityTypeConfiguration<ActiveDirectoryUserSetting> {
        /// <summary>
        /// Reflection-based creation needs a truly parameterless constructor. A constructor whose
        /// only parameter is optional does not qualify.
        /// </summary>
        public ActiveDirectoryUserSettingConfiguration() : this("dbo") {}

        public ActiveDirectoryUserSettingConfiguration(string schema = "dbo") {
            ToTable($"{schema}.ADUserSettings");

            this.HasKeyUniqueIDAsString(x => x.UserID);
        }
    }
}
