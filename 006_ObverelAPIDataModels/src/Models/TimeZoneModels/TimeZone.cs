/*
 * Entity describing one time zone: its name, its display and abbreviation text, its bias values,
 * and the date and time parts of its daylight and standard transitions. Every numeric field is
 * nullable, so a missing value stays distinct from zero.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Attributes;
using Obverel.API.Data.Models.Models.TimeZoneModels;

namespace Obverel.API.Data.Models.Models.TimeZoneModels {
    /// <summary>
    /// Inside this namespace the simple name TimeZone resolves to this class, not to
    /// System.TimeZone.
    /// </summary>
    public class TimeZone : Entity {
        public int TimeZoneID { get; set; }

        /// <summary>
        /// C# does not allow a member to share its enclosing type's name, which is why this
        /// property ends in an underscore.
        /// </summary>
        public string TimeZone_ { get; set; }

        public string Display { get; set; }

        public string DaylightDisplay { get; set; }

        public string DaylightAbbreviation { get; set; }

        public string StandardDisplay { get; set; }

        public string StandardAbbreviation { get; set; }

        public int? Bias { get; set; }

        public int? DaylightBias { get; set; }

        public int? StandardBias { get; set; }

        public int? DaylightYear { get; set; }

        public int? DaylightMonth { get; set; }

        public int? DaylightDOWCount { get; set; }

        public int? DaylightDayOfWeek { get; set; }

        public int? DaylightHour { get; set; }

        public int? DaylightMinute { get; set; }

        public int? DaylightSecond { get; set; }

        public int? DaylightMillisecond { get; set; }

        public int? StandardYear { get; set; }

        public int? StandardMonth { get; set; }

        public int? StandardDOWCount { get; set; }

        public int? StandardDayOfWeek { get; set; }

        public int? StandardHour { get; set; }

        public int? StandardMinute { get; set; }

        public int? StandardSecond { get; set; }

        public int? StandardMillisecond { get; set; }
    }
}
