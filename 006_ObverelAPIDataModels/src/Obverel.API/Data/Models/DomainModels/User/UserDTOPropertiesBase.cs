using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
	[DataContract(Namespace = "")]
	public class UserDTOPropertiesBase: UserDTOBase
	{
		#region Constant Fields

		private const int _maxLengthForPropertyFirstName = 50;
		private const int _maxLengthForPropertyLastName = 50;
		private const int _maxLengthForPropertyDisplayName = 50;
		private const int _maxLengthForPropertyAddress1 = 50;
		private const int _maxLengthForPropertyAddress2 = 50;
		private const int _maxLengthForPropertyCity = 50;
		private const int _maxLengthForPropertyState = 50;
		private const int _maxLengthForPropertyZipCode = 20;
		private const int _maxLengthForPropertyCountry = 20;
		private const int _maxLengthForPropertyEmailAddress = 100;
		private const int _maxLengthForPropertyPager = 100;
		private const int _maxLengthForPropertyPhone = 50;
		private const int _maxLengthForPropertyCreatedby = 50;
		private const int _maxLengthForPropertyModifiedby = 50;
		private const int _maxLengthForPropertyUserdefined1 = 50;
		private const int _maxLengthForPropertyUserdefined2 = 50;
		private const int _maxLengthForPropertyUserdefined3 = 50;
        private const int _maxLengthForPropertyUserPhotoBytes = 500000;
        private const int _maxLengthForPropertyRedirectTo = 25;
        private const int _maxLengthForPropertyListFormat = 25;
        private const string _minValueForPropertyHomePageID = "1";
        private const string _maxValueForPropertyHomePageID = "2147483647";

		#endregion //Constant fields

		#region Public Properties

		/// <summary>
		/// UserTypeID Nullable -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		public int? UserTypeID { get; set; }

		/// <summary>
		/// FirstName Required -- MS_SQL SQL Data Type: NVARCHAR(50)
		/// </summary>
		[DataMember]
		[Required(AllowEmptyStrings = false, ErrorMessage = "EntityPropertyIsNullOrEmpty")]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string FirstName { get; set; }

        /// <summary>
        /// LastName Required -- MS_SQL SQL Data Type: NVARCHAR(50)
        /// </summary>
        [DataMember]
		[Required(AllowEmptyStrings = false, ErrorMessage = "EntityPropertyIsNullOrEmpty")]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string LastName { get; set; }

		/// <summary>
		/// DisplayName Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
		/// </summary>
		[DataMember]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string DisplayName { get; set; }

		/// <summary>
		/// Address1 Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
		/// </summary>
		[DataMember]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string Address1 { get; set; }

		/// <summary>
		/// Address2 Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
		/// </summary>
		[DataMember]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string Address2 { get; set; }

		/// <summary>
		/// City Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
		/// </summary>
		[DataMember]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string City { get; set; }

		/// <summary>
		/// State Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
		/// </summary>
		[DataMember]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string State { get; set; }

		/// <summary>
		/// ZipCode Nullable -- MS_SQL SQL Data Type: NVARCHAR(20)
		/// </summary>
		[DataMember]
		[MaxLength(20, ErrorMessage = "EntityPropertyIsInvalid")]
		public string ZipCode { get; set; }

		/// <summary>
		/// Country Nullable -- MS_SQL SQL Data Type: NVARCHAR(20)
		/// </summary>
		[DataMember]
		[MaxLength(20, ErrorMessage = "EntityPropertyIsInvalid")]
		public string Country { get; set; }

		/// <summary>
		/// EmailAddress Nullable -- MS_SQL SQL Data Type: NVARCHAR(100)
		/// </summary>
		[DataMember]
		[MaxLength(100, ErrorMessage = "EntityPropertyIsInvalid")]
        [EmailAddress(ErrorMessage = "EntityPropertyIsInvalid")]
        public string EmailAddress { get; set; }

		/// <summary>
		/// Pager Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
		/// </summary>
		[DataMember]
		[MaxLength(100, ErrorMessage = "EntityPropertyIsInvalid")]
		public string Pager { get; set; }

		/// <summary>
		/// Phone Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
		/// </summary>
		[DataMember]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string Phone { get; set; }

		/// <summary>
		/// DepartmentID Nullable -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		public int? DepartmentID { get; set; }

		/// <summary>
		/// OrganizationID Required -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		[Required(AllowEmptyStrings = false, ErrorMessage = "EntityPropertyIsNullOrEmpty")]
		public int OrganizationID { get; set; }

		/// <summary>
		/// LocationID Nullable -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		public string LocationID { get; set; }

		/// <summary>
		/// IsActive Required -- MS_SQL SQL Data Type: BIT
		/// </summary>
		[DataMember]
		public bool IsActive { get; set; }

		/// <summary>
		/// ShouldShowDebug NonNullable -- MS_SQL SQL Data Type: BIT
		/// </summary>
		[DataMember]
		public bool? ShouldShowDebug { get; set; }

		/// <summary>
		/// IsSysAdmin Nullable -- MS_SQL SQL Data Type: BIT
		/// </summary>
		[DataMember]
		public bool? IsSysAdmin { get; set; }

		/// <summary>
		/// CreatedBy Required -- MS_SQL SQL Data Type: NVARCHAR(50)
		/// </summary>
		[DataMember]
		[Required(AllowEmptyStrings = false, ErrorMessage = "EntityPropertyIsNullOrEmpty")]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string CreatedBy { get; set; }

		/// <summary>
		/// CreatedDate Required -- MS_SQL SQL Data Type: DATETIME
		/// </summary>
		[DataMember]
		[Required(AllowEmptyStrings = false, ErrorMessage = "EntityPropertyIsNullOrEmpty")]
		public DateTime? CreatedDate { get; set; }

		/// <summary>
		/// ModifiedBy Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
		/// </summary>
		[DataMember]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string ModifiedBy { get; set; }

		/// <summary>
		/// ModifiedDate Nullable -- MS_SQL SQL Data Type: DATETIME
		/// </summary>
		[DataMember]
		public DateTime? ModifiedDate { get; set; }

		/// <summary>
		/// LastLoginDate Nullable -- MS_SQL SQL Data Type: DATETIME
		/// </summary>
		[DataMember]
		public DateTime? LastLoginDate { get; set; }

		/// <summary>
		/// CannotLogin Nullable -- MS_SQL SQL Data Type: BIT
		/// </summary>
		[DataMember]
		public bool? CannotLogin { get; set; }

		/// <summary>
		/// HasNoAuthentication Nullable -- MS_SQL SQL Data Type: BIT
		/// </summary>
		[DataMember]
		public bool? HasNoAuthentication { get; set; }

		/// <summary>
		/// LastPasswordChange Nullable -- MS_SQL SQL Data Type: DATETIME
		/// </summary>
		[DataMember]
		public DateTime? LastPasswordChange { get; set; }

		/// <summary>
		/// LoginAttempts Nullable -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		public int? LoginAttempts { get; set; }

		/// <summary>
		/// UserDefined1ID Nullable -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		public int? UserDefined1ID { get; set; }

		/// <summary>
		/// UserDefined1 Nullable -- MS_SQL SQL Data Type: NVARCHAR(MAX)
		/// </summary>
		[DataMember]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string UserDefined1 { get; set; }

		/// <summary>
		/// UserDefined2ID Nullable -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		public int? UserDefined2ID { get; set; }

		/// <summary>
		/// UserDefined2 Nullable -- MS_SQL SQL Data Type: NVARCHAR(MAX)
		/// </summary>
		[DataMember]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string UserDefined2 { get; set; }

		/// <summary>
		/// UserDefined3ID Nullable -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		public int? UserDefined3ID { get; set; }

		/// <summary>
		/// UserDefined3 Nullable -- MS_SQL SQL Data Type: NVARCHAR(MAX)
		/// </summary>
		[DataMember]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string UserDefined3 { get; set; }

		/// <summary>
		/// UserDefinedDate Nullable -- MS_SQL SQL Data Type: DATETIME
		/// </summary>
		[DataMember]
		public DateTime? UserDefinedDate { get; set; }

		/// <summary>
		/// TimeZoneID Required -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		[Required(ErrorMessage = "EntityPropertyIsNullOrEmpty")]
		public int TimeZoneID { get; set; }

		/// <summary>
		/// DoesTimeZoneUseDaylightSavings NonNullable -- MS_SQL SQL Data Type: BIT
		/// </summary>
		[DataMember]
		public bool DoesTimeZoneUseDaylightSavings { get; set; }

		/// <summary>
		/// HomePageID Required -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		[Required(ErrorMessage = "EntityPropertyIsNullOrEmpty")]
		[Range(typeof(int), _minValueForPropertyHomePageID, _maxValueForPropertyHomePageID, ErrorMessage = "EntityPropertyIsInvalid")]
		public int HomePageID { get; set; }

		/// <summary>
		/// DashboardReload Nullable -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		public int? DashboardReload { get; set; }

		/// <summary>
		/// ShouldDashboardShowTimer Nullable -- MS_SQL SQL Data Type: BIT
		/// </summary>
		[DataMember]
		public bool? ShouldDashboardShowTimer { get; set; }

		/// <summary>
		/// DashboardDefaultClass Nullable -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		public int? DashboardDefaultClass { get; set; }

        /// <summary>
        /// UserPhotoBytes Nullable -- MS_SQL SQL Data Type: NVARCHAR(MAX)
        /// </summary>
        [DataMember]
        [MaxLength(500000, ErrorMessage = "EntityPropertyLengthIsInvalid")]
        public byte[] UserPhotoBytes { get; set; }

		/// <summary>
		/// DashboardDefaultMonths Nullable -- MS_SQL SQL Data Type: INT
		/// </summary>
		[DataMember]
		public int? DashboardDefaultMonths { get; set; }

		/// <summary>
		/// RedirectTo Nullable -- MS_SQL SQL Data Type: NVARCHAR(25)
		/// </summary>
		[DataMember]
		[MaxLength(25, ErrorMessage = "EntityPropertyIsInvalid")]
		public string RedirectTo { get; set; }

		/// <summary>
		/// ListFormat Nullable -- MS_SQL SQL Data Type: NVARCHAR(25)
		/// </summary>
		[DataMember]
		[MaxLength(25, ErrorMessage = "EntityPropertyIsInvalid")]
		public string ListFormat  { get; set; }

		/// <summary>
		/// DefaultIssueHubTabId Nullable -- MS_SQL SQL Data Type: UNIQUEIDENTIFIER
		/// </summary>
		[DataMember]
		public Guid ?DefaultIssueHubTabId { get; set; }
		#endregion
	}
}
