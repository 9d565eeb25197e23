/*
 * Checks menu item DTOs against a validation context and collects any failures into a new
 * DTOValidationResults. ValidateDataModelAsync runs the record ID check only for the Read context,
 * on a thread-pool task, and returns the results object.
 */
namespace Obverel.DataModels
{
    using Obverel.BusinessLogic;
    using Obverel.Domain.Common.Globals;
    using Obverel.Domain.Common.Reflection;
    using Obverel.Domain.Common.Validation;
    using Obverel.Resources.Globalization;
    using ResourceStrings = Obverel.Resources.Globalization.ApplicationResourceManager.ResourceString;
    using AutoMapper;
    using Obverel.API.Data.Models.Models.MenuItemModels;
    using Obverel.DataModels.DTOs;
    using System;
    using System.Threading.Tasks;
    using ValidationContext = Obverel.Domain.Common.Globals.Globals.ValidationContext;

    public class MenuItemDataModelBuilder : DataModelBuilderBase<ReadMenuItemDTO, MenuItem>
    {
        public MenuItemDataModelBuilder(IDataModelBuilderDependencyContainer<MenuItem> dataModelBuilderDependencyContainer, IMapper mapper) : base(dataModelBuilderDependencyContainer, mapper) { }

        private void ValidateForReadForRecordID(ReadMenuItemDTO menuItemDTO, DTOValidationResults validationResults)
        {
            // Adds a failure when MenuItemID is not positive. For example, 0 or -3 fail, while 1
            // passes. The failure uses the "can not be empty or less than one" resource message
            // and the property name taken from the lambda.
            ValidateProperty(menuItemDTO, dto => dto.MenuItemID > 0, validationResults, ResourceStrings.RS_Value_can_not_be_empty_or_less_than_one, StaticReflection.GetMemberName((ReadMenuItemDTO dto) => dto.MenuItemID));
        }

        public async Task<DTOValidationResults> ValidateDataModelAsync(MenuItemDTOBase menuItemDTO, ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();

            // Any other context adds no checks here, so it returns an empty results object.
            if (validationContext == ValidationContext.Read)
            {
                await Task.Run(() => ValidateForReadForRecordID(menuItemDTO as ReadMenuItemDTO, validationResults));
            }

            return validationResults;
        }
    }
}
