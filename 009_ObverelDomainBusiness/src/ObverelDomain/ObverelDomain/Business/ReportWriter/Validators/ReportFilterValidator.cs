/*
 * Adds no rules of its own, so every check on ReportFilter comes from the FilterValidator base
 * class.
 */
using Obverel.Domain.Models.ReportWriter;

namespace Obverel.Domain.Business.ReportWriter.Validators;

public class ReportFilterValidator : FilterValidator<ReportFilter, ReportSortOption>
{
  public ReportFilterValidator()
  {
  }
}
