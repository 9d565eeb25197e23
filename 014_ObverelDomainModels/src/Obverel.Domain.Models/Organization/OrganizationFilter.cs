/*
 * Holds organization field filters, with sort options supplied through
 * FilterBase<OrganizationSortOptions>. Each field gets a filter that matches its type: IntFilter
 * for ids and user numbers, StringFilter for text, BooleanFilter for IsInternal and DateFilter for
 * ModifiedDate. A filter left unset stays null.
 */
using System.Collections.Generic;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Organization;

public class OrganizationFilter : FilterBase<OrganizationSortOptions>
{
    public IntFilter Id { get; set; }
    public StringFilter Name { get; set; }
    public BooleanFilter IsInternal { get; set; }
    public StringFilter SiteTitle { get; set; }
    public StringFilter ContactPerson { get; set; }
    public IntFilter ContactUserNumber { get; set; }
    public IntFilter SecondaryContactUserNumber { get; set; }
    public IntFilter TertiaryContactUserNumber { get; set; }
    public StringFilter Email { get; set; }
    public StringFilter Phone { get; set; }
    public StringFilter Address1 { get; set; }
    public StringFilter Address2 { get; set; }
    public StringFilter City { get; set; }
    public StringFilter State { get; set; }
    public StringFilter Zip { get; set; }
    public StringFilter WebAddress { get; set; }
    public StringFilter EmailDomain { get; set; }
    public StringFilter ReplyToEmailName { get; set; }
    public StringFilter ReplyToEmailAddress { get; set; }
    public StringFilter Note { get; set; }
    /// <summary>
    /// User defined field filters are a collection of IOrganizationUdfFilter, so several fields can
    /// be filtered at once.
    /// </summary>
    public IEnumerable<IOrganizationUdfFilter> Udfs { get; set; }
    public DateFilter ModifiedDate { get; set; }
    public IntFilter ModifiedByUserNumber { get; set; }
}
