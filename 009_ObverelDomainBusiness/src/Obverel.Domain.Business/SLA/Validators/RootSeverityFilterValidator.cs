/*
 * Validates root severity filters, passing the injected SeverityFilter validator to the shared
 * advanced root filter base.
 */
using FluentValidation;
using Obverel.Domain.Models.SLA.Severities;

namespace Obverel.Domain.Business.SLA.Validators;

public class RootSeverityFilterValidator(IValidator<SeverityFilter> advancedFilterValidator)
    : AdvancedRootFilterValidator<
            SeverityRootFilter,
            SeverityFilter,
            SeveritySortOptions>(advancedFilterValidator);
