/*
 * Validates root service level filters, passing the injected ServiceLevelFilter validator to the
 * shared advanced root filter base.
 */
using FluentValidation;
using Obverel.Domain.Models.SLA.ServiceLevels;

namespace Obverel.Domain.Business.SLA.Validators;

public class RootServiceLevelFilterValidator(IValidator<ServiceLevelFilter> advancedFilterValidator)
    : AdvancedRootFilterValidator<
        ServiceLevelRootFilter,
        ServiceLevelFilter,
        ServiceLevelSortOptions>(advancedFilterValidator);
