/*
 * Pages through service contracts, each with the hours logged against it. The base query selects
 * contract columns plus a correlated subquery that sums note time per contract. The filter and
 * paging extensions are layered on top, and each mapped row is post-processed to turn the summed
 * time into hours and work out the remaining balance.
 */
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.QueryBuilder;
using Obverel.Domain.DataAccess.Repository.Organizations.Interfaces;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization.ServiceContracts;
using SqlKata;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.DataAccess.Repository.Organizations;

public class OrganizationContractsRepository(IDbConnection connection, ILogger<OrganizationContractsRepository> logger) : DapperRepository(connection, logger), IOrganizationContractsRepository
{
	public async Task<Paged<OrganizationServiceContract>> GetPaged(OrganizationServiceContractFilter filter)
	{
		var query = GetFilteredAndPagedQuery(filter);
		var compiledQuery = Compile(query);
		return await _connection.QueryPagedResourceAsync<PagedOrganizationServiceContract, OrganizationServiceContract>(compiledQuery, MapAndCalculateRemainingHours);
	}

	private static Query GetBaseQuery()
	{
		// This is a correlated subquery that sums NoteTime over notes whose ContractId matches the
		// outer contract row. A contract with no notes gets a null HoursUsed, because SUM over no
		// rows is null.
		var base_note_time_query = new Query("Notes AS n")
			.LeftJoin("Issues As i", "n.IssueNbr", "i.IssueNbr")
			.WhereColumns("n.ContractId", "=", "oc.ContractId")
			.AsSum("NoteTime");

		return new Query("OrganizationsContracts AS oc")
			.Select(
				"oc.OrganizationId AS OrganizationId",
				"oc.ContractName AS ContractName",
				"oc.BeginDate AS BeginDate",
				"oc.EndDate AS EndDate",
				"oc.ShouldRequireHoursOnNotes AS RequireHours",
				"oc.HoursPurchased AS Hours",
				"oc.ContractID as Id"
			)
			.Select(base_note_time_query, "HoursUsed");
	}

	/// <summary>
	/// A row with Id 0 maps to null instead of a contract.
	/// </summary>
	private static OrganizationServiceContract MapAndCalculateRemainingHours(OrganizationServiceContract organization)
	{
		if (organization.Id == 0)
		{
			return null;
		}
		// A missing sum counts as 0. The summed value is multiplied by 24 and rounded to two
		// places, so a stored 0.0625 becomes 1.5.
		organization.HoursUsed = (float?)System.Math.Round(organization.HoursUsed.GetValueOrDefault() * 24F, 2);
		// For example, 40 purchased and 12 used gives 28; the balance goes negative once used
		// hours exceed those purchased.
		organization.HoursBalance = organization.Hours - organization.HoursUsed.GetValueOrDefault();
		return organization;
	}

	/// <summary>
	/// This is the row type the paged query is read into; it adds the TotalItems property that
	/// IPagedSql requires.
	/// </summary>
	private class PagedOrganizationServiceContract : OrganizationServiceContract, IPagedSql
	{
		public int TotalItems { get; set; }
	}

	private static Query GetFilteredAndPagedQuery(OrganizationServiceContractFilter filter)
	{
		return GetBaseQuery().AddFilters(filter).AddPaging(filter);
	}
}
