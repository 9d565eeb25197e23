/*
 * Rejects an UpdateDepartment unless Id, IsInternal and Name are set and Name has 1 to 50
 * characters.
 */
using FluentValidation;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;

namespace Obverel.Domain.Business.Departments.Validators
{
  public class UpdateDepartmentValidator : AbstractValidator<UpdateDepartment>
  {
    public UpdateDepartmentValidator()
    {
      RuleFor(d => d.Id).NotNull();
      RuleFor(d => d.IsInternal).NotNull();

      // Length lets a null Name pass, so the NotNull rule below is what rejects a missing name.
      RuleFor(department => department.Name)
      .Length(1, 50);
      RuleFor(department => department.Name).NotNull();

    }
  }
}
