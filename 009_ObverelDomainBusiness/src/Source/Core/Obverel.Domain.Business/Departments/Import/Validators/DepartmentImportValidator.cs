/*
 * Checks a batch of departments before import: the batch must not be empty, no two items may share
 * a name, and each item must also pass the single-department create rules.
 */
using FluentValidation;
using Obverel.Domain.Business.Departments.Validators;
using Obverel.Domain.Business.Locations.Validators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.Models.Department;
using System;
using System.Linq;

namespace Obverel.Domain.Business.Departments.Import.Validators
{
	public class DepartmentImportValidator : AbstractValidator<ImportDepartments>
	{
		public DepartmentImportValidator(IDepartmentRepository departmentRepository)
		{
			// The duplicate-name check sits inside DependentRules, so it runs only when Items is
			// not empty; the per-item rule below is outside that block.
			RuleFor(many => many.Items)
			.NotEmpty().WithMessage("No data provided")
			.DependentRules(() =>
			{
				RuleFor(many => many.Items).Custom((departments, context) =>
				{
					// The reported row is the zero-based index plus two, so names A, B, A at
					// indexes 0, 1, 2 give one failure, "Rows 2, 4: Duplicate Department Name (A)
					// is not allowed." Names are grouped with the default string comparer.
					var departmentsGroupedByName = departments
						.Select((dept, index) => new { Name = dept.Name, Index = index + 2 })
						.GroupBy(x => x.Name)
						.Where(g => g.Count() > 1);

					foreach (var groupedDepartment in departmentsGroupedByName)
					{
						var rowNums = string.Join(", ", groupedDepartment.Select(x => x.Index));
						context.AddFailure(
							$"Rows {rowNums}: Duplicate Department Name ({groupedDepartment.Key}) is not allowed.");
					}
				});
			});
			RuleForEach(many => many.Items).SetValidator(new CreateDepartmentValidator(departmentRepository, CreateMode.Many));
		}
	}
}
