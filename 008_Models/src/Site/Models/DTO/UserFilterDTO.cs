/*
 * Search body for users. It holds one optional criterion per user field plus UDF criteria, and
 * inherits paging and sorting from UserPageAndSortDTO. Each criterion type matches its field's
 * kind: strings, ints, booleans, dates, GUIDs or the user enums.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters.UserDefinedFields;
using Obverel.ApiV2.Site.Models.DTO.Users.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Users
{
	[SwaggerSchema("__Filter")]
	public class UserFilterDTO : UserPageAndSortDTO, IAddressFilter, IModifiedAuditFilter, ICreatedAuditFilter
	{
		/// <summary>
		/// Each criterion is nullable and has no initializer, so any criterion the request leaves
		/// out stays null.
		/// </summary>
		public StringCriteriaDTO? Id { get; set; }

		public IntCriteriaDTO? PrimaryOrganizationIid { get; set; }

		public IntCriteriaDTO? Iid { get; set; }

		public StringCriteriaDTO? DisplayName { get; set; }

		public BooleanCriteriaDTO? IsAgent { get; set; }

		public StringCriteriaDTO? FirstName { get; set; }

		public StringCriteriaDTO? LastName { get; set; }

		public BooleanCriteriaDTO? IsActive { get; set; }

		public BooleanCriteriaDTO? CanLogin { get; set; }

		public BooleanCriteriaDTO? IsSysAdmin { get; set; }

		public AuthenticationTypeCriteria? AuthenticationType { get; set; }

		public StringCriteriaDTO? PhoneNumber { get; set; }

		public StringCriteriaDTO? Email { get; set; }

		public StringCriteriaDTO? Sms { get; set; }

		public IntCriteriaDTO? LocationIid { get; set; }

		public IntCriteriaDTO? DepartmentIid { get; set; }

		public TimeZoneCriteria? TimeZone { get; set; }

		/// <summary>
		/// Spelled DaylightSaving without the s, so its key differs from
		/// ShouldHonorDaylightSavingsTime on the user DTOs.
		/// </summary>
		public BooleanCriteriaDTO? ShouldHonorDaylightSavingTime { get; set; }

		public StringCriteriaDTO? AddressLineOne { get; set; }

		public StringCriteriaDTO? AddressLineTwo { get; set; }

		public StringCriteriaDTO? City { get; set; }

		public StringCriteriaDTO? State { get; set; }

		public StringCriteriaDTO? PostalCode { get; set; }

		public StringCriteriaDTO? Country { get; set; }

		/// <summary>
		/// Unlike the criteria, Udfs is non-nullable and starts with three empty lists, so code
		/// reading it gets empty sequences when the request has no UDF criteria.
		/// </summary>
		public UserUdfFilterDTO Udfs { get; set; } = new()
		{
			TextFields = new List<UdfTextCriteriaDTO>(),
			DateFields = new List<UdfDateCriteriaDTO>(),
			ListFields = new List<UdfListCriteriaDTO>()
		};

		public StringCriteriaDTO? AuthenticationSource { get; set; }

		public StringCriteriaDTO? AuthenticationUserId { get; set; }

		public HomePageCriteria? HomePage { get; set; }

		public GuidCriteriaDTO? IssueHubViewIid { get; set; }

		public RedirectAfterIssueSubmitCriteria? RedirectAfterIssueSubmit { get; set; }

		/// <summary>
		/// Date criteria cover LastLogin and the created and modified dates; the audit user IDs use
		/// int criteria.
		/// </summary>
		public DateTimeCriteriaDTO? LastLogin { get; set; }

		public IntCriteriaDTO? CreatedByUserIid { get; set; }

		public DateTimeCriteriaDTO? CreatedDate { get; set; }

		public IntCriteriaDTO? ModifiedByUserIid { get; set; }

		public DateTimeCriteriaDTO? ModifiedDate { get; set; }
	}
}
