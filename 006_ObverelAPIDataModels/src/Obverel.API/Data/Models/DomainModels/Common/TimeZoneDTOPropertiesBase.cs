using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public abstract class TimeZoneDTOPropertiesBase : TimeZoneDTOBase
    {
        /// <summary>
        /// TimeZoneID Required -- MS_SQL SQL Data Type: INT (primary key)
        /// </summary>
        [DataMember]
        [Required(AllowEmptyStrings = false, ErrorMessage = "EntityPropertyIsNullOrEmpty")]
        public int TimeZoneID { get; set; }

        /// <summary>
        /// TimeZone Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
        /// </summary>
        [DataMember]
        [MaxLength(50 , ErrorMessage = "EntityPropertyIsInvalid")]
        public string TimeZone { get; set; }

        /// <summary>
        /// Display Nullable -- MS_SQL SQL Data Type: NVARCHAR(100)
        /// </summary>
        [DataMember]
        [MaxLength(100 , ErrorMessage = "EntityPropertyIsInvalid")]
        public string Display { get; set; }

        /// <summary>
        /// DaylightDisplay Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
        /// </summary>
        [DataMember]
        [MaxLength(50 , ErrorMessage = "EntityPropertyIsInvalid")]
        public string DaylightDisplay { get; set; }

        /// <summary>
        /// DaylightAbbreviation Nullable -- MS_SQL SQL Data Type: NVARCHAR(10)
        /// </summary>
        [DataMember]
        [MaxLength(10 , ErrorMessage = "EntityPropertyIsInvalid")]
        public string DaylightAbbreviation { get; set; }

        /// <summary>
        /// StandardDisplay Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
        /// </summary>
        [DataMember]
        [MaxLength(50 , ErrorMessage = "EntityPropertyIsInvalid")]
        public string StandardDisplay { get; set; }

        /// <summary>
        /// StandardAbbreviation Nullable -- MS_SQL SQL Data Type: NVARCHAR(10)
        /// </summary>
        [DataMember]
        [MaxLength(10 , ErrorMessage = "EntityPropertyIsInvalid")]
        public string StandardAbbreviation { get; set; }

        /// <summary>
        /// Bias Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? Bias { get; set; }

        /// <summary>
        /// DaylightBias Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? DaylightBias { get; set; }

        /// <summary>
        /// StandardBias Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? StandardBias { get; set; }

        /// <summary>
        /// DaylightYear Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? DaylightYear { get; set; }

        /// <summary>
        /// DaylightMonth Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? DaylightMonth { get; set; }

        /// <summary>
        /// DaylightDowCount Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? DaylightDowCount { get; set; }

        /// <summary>
        /// DaylightDayOfWeek Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? DaylightDayOfWeek { get; set; }

        /// <summary>
        /// DaylightHour Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? DaylightHour { get; set; }

        /// <summary>
        /// DaylightMinute Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? DaylightMinute { get; set; }

        /// <summary>
        /// DaylightSecond Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? DaylightSecond { get; set; }

        /// <summary>
        /// DaylightMillisecond Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? DaylightMillisecond { get; set; }

        /// <summary>
        /// StandardYear Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? StandardYear { get; set; }

        /// <summary>
        /// StandardMonth Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? StandardMonth { get; set; }

        /// <summary>
        /// StandardDowCount Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? StandardDowCount { get; set; }

        /// <summary>
        /// StandardDayOfWeek Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? StandardDayOfWeek { get; set; }

        /// <summary>
        /// StandardHour Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? StandardHour { get; set; }

        /// <summary>
        /// StandardMinute Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? StandardMinute { get; set; }

        /// <summary>
        /// StandardSecond Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? StandardSecond { get; set; }

        /// <summary>
        /// StandardMillisecond Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? StandardMillisecond { get; set; }

        #region constructors
        protected TimeZoneDTOPropertiesBase()
        {
        }
        #endregion //constructors
    }
}
