/*
 * Maps a time zone entity to the TimeZones table with the Entity Framework 6 fluent API, with
 * "dbo" as the default schema. Besides the key, it maps names, display strings and abbreviations,
 * three offset values, and two parallel groups of transition fields, one for daylight time and one
 * for standard time. Each transition is split into separate year, month, day-of-week count,
 * day-of-week, hour, minute, second and millisecond columns. Every column except the key is
 * optional.
 */
using System;
using System.Data.Entity.ModelConfiguration;

namespace Obverel.API.Data.Models.Models.TimeZoneModels
{
    /// <summary>
    /// A TimeZone type declared in this namespace would be chosen over System.TimeZone from the
    /// using directive. The class has no access modifier, so it is internal to this assembly.
    /// </summary>
    class TimeZoneConfiguration : EntityTypeConfiguration<TimeZone>    {
        public TimeZoneConfiguration() : this("dbo") { }
        public TimeZoneConfiguration(string schema = "dbo")
        {
            ToTable(schema + ".TimeZones");
            HasKey(x => x.TimeZoneID);

            // The key is database-generated, so inserts must not depend on a TimeZoneID chosen in
            // code.
            Property(x => x.TimeZoneID).HasColumnName(@"TimeZoneID").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.TimeZone_).HasColumnName(@"TimeZone").IsOptional().HasMaxLength(50);
            Property(x => x.Display).HasColumnName(@"Display").IsOptional().HasMaxLength(100);
            Property(x => x.DaylightDisplay).HasColumnName(@"DaylightDisplay").IsOptional().HasMaxLength(50);
            // Both abbreviation columns allow at most 10 characters, while the daylight and
            // standard display names allow 50.
            Property(x => x.DaylightAbbreviation).HasColumnName(@"DaylightAbbreviation").IsOptional().HasMaxLength(10);
            Property(x => x.StandardDisplay).HasColumnName(@"StandardDisplay").IsOptional().HasMaxLength(50);
            Property(x => x.StandardAbbreviation).HasColumnName(@"StandardAbbreviation").IsOptional().HasMaxLength(10);
            // The three offset columns are optional, so code that reads them must handle a missing
            // value in any of them.
            Property(x => x.Bias).HasColumnName(@"Bias").IsOptional();
            Property(x => x.DaylightBias).HasColumnName(@"DaylightBias").IsOptional();
            Property(x => x.StandardBias).HasColumnName(@"StandardBias").IsOptional();
            Property(x => x.DaylightYear).HasColumnName(@"DaylightYear").IsOptional();
            // Because each date part is nullable on its own, a row may hold an incomplete daylight
            // transition, and readers must check every part before building a date from them.
            Property(x => x.DaylightMonth).HasColumnName(@"DaylightMonth").IsOptional();
            Property(x => x.DaylightDOWCount).HasColumnName(@"DaylightDOWCount").IsOptional();
            Property(x => x.DaylightDayOfWeek).HasColumnName(@"DaylightDayOfWeek").IsOptional();
            Property(x => x.DaylightHour).HasColumnName(@"DaylightHour").IsOptional();
            Property(x => x.DaylightMinute).HasColumnName(@"DaylightMinute").IsOptional();
            Property(x => x.DaylightSecond).HasColumnName(@"DaylightSecond").IsOptional();
            Property(x => x.DaylightMillisecond).HasColumnName(@"DaylightMillisecond").IsOptional();
            // The standard-time group has the same eight parts as the daylight group, so any
            // change to one group should be made to the other as well.
            Property(x => x.StandardYear).HasColumnName(@"StandardYear").IsOptional();
            Property(x => x.StandardMonth).HasColumnName(@"StandardMonth").IsOptional();
            Property(x => x.StandardDOWCount).HasColumnName(@"StandardDOWCount").IsOptional();
            Property(x => x.StandardDayOfWeek).HasColumnName(@"StandardDayOfWeek").IsOptional();
            Property(x => x.StandardHour).HasColumnName(@"StandardHour").IsOptional();
            Property(x => x.StandardMinute).HasColumnName(@"StandardMinute").IsOptional();
            Property(x => x.StandardSecond).HasColumnName(@"StandardSecond").IsOptional();
            Property(x => x.StandardMillisecond).HasColumnName(@"StandardMillisecond").IsOptional();

        }
    }
}
