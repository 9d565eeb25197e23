/*
 * Builds modified copies of a UserSpecification by calling its constructor with every property
 * passed through. One method overrides only the user id; the other overrides the errors and,
 * optionally, the persistence flag. Neither method modifies the source instance. Both calls pass
 * arguments by position, so their order must match the constructor's parameter list, and any new
 * constructor parameter must be added to both.
 */
using System.Linq;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Errors;

namespace Obverel.Domain.Models.Extensions;

public static class UserSpecificationExtensions {
    /// <summary>
    /// Copies every value unchanged except UserId, which becomes userId. Errors and
    /// ShouldBePersisted carry over as they are.
    /// </summary>
    public static UserSpecification CloneWithResolvedUserId(this UserSpecification userSpecificationToClone, string userId) {
        // Arguments are matched by position, so swapping two same-typed values such as FirstName
        // and LastName would still compile and silently misassign them.
        return new UserSpecification(
            userId,
            userSpecificationToClone.IsMappedToExistingUser,
            userSpecificationToClone.IsActive,
            userSpecificationToClone.UserType,
            userSpecificationToClone.FirstName,
            userSpecificationToClone.LastName,
            userSpecificationToClone.DisplayName,
            userSpecificationToClone.EmailAddress,
            userSpecificationToClone.TelephoneNumber,
            userSpecificationToClone.Address1,
            userSpecificationToClone.Address2,
            userSpecificationToClone.City,
            userSpecificationToClone.State,
            userSpecificationToClone.ZipCode,
            userSpecificationToClone.Country,
            userSpecificationToClone.UserDefinedTextTypeField1,
            userSpecificationToClone.UserDefinedTextTypeField2,
            userSpecificationToClone.UserDefinedTextTypeField3,
            userSpecificationToClone.PrimaryOrganizationId,
            userSpecificationToClone.DepartmentId,
            userSpecificationToClone.LocationId,
            userSpecificationToClone.TimeZoneId,
            userSpecificationToClone.DoesTimeZoneHonorDaylightSavingTime,
            userSpecificationToClone.HomePageId,
            userSpecificationToClone.RedirectToUrlAfterSubmitOfIssue,
            userSpecificationToClone.ListFormat,
            userSpecificationToClone.UserTemplateIdsForPermissionsAndGroups,
            userSpecificationToClone.CreatedByUser,
            userSpecificationToClone.CreatedDate,
            userSpecificationToClone.ModifiedByUser,
            userSpecificationToClone.ModifiedDate,
            userSpecificationToClone.AuthenticationTypeId,
            userSpecificationToClone.AuthenticationSource,
            userSpecificationToClone.AuthenticationUserId,
            userSpecificationToClone.WindowsIdentifier,
            userSpecificationToClone.CanLogin,
            userSpecificationToClone.ShouldBePersisted,
            userSpecificationToClone.Errors
        );
    }
    
    /// <summary>
    /// Copies every value but merges the source Errors with errors through LINQ Union. Union drops
    /// duplicates under the element type's default equality, and the result is wrapped in a new
    /// ErrorContainerSet. For example, source errors [A, B] plus [B, C] give [A, B, C], in that
    /// order. A null errors argument makes Union throw ArgumentNullException. shouldBePersisted
    /// overrides the flag only when it is non-null; passing null keeps the source value.
    /// </summary>
    public static UserSpecification CloneWithErrors(this UserSpecification userSpecificationToClone, ErrorContainerSet errors, bool? shouldBePersisted = null) {
        // UserId keeps the source value here, unlike in CloneWithResolvedUserId.
        return new UserSpecification(
            userSpecificationToClone.UserId,
            userSpecificationToClone.IsMappedToExistingUser,
            userSpecificationToClone.IsActive,
            userSpecificationToClone.UserType,
            userSpecificationToClone.FirstName,
            userSpecificationToClone.LastName,
            userSpecificationToClone.DisplayName,
            userSpecificationToClone.EmailAddress,
            userSpecificationToClone.TelephoneNumber,
            userSpecificationToClone.Address1,
            userSpecificationToClone.Address2,
            userSpecificationToClone.City,
            userSpecificationToClone.State,
            userSpecificationToClone.ZipCode,
            userSpecificationToClone.Country,
            userSpecificationToClone.UserDefinedTextTypeField1,
            userSpecificationToClone.UserDefinedTextTypeField2,
            userSpecificationToClone.UserDefinedTextTypeField3,
            userSpecificationToClone.PrimaryOrganizationId,
            userSpecificationToClone.DepartmentId,
            userSpecificationToClone.LocationId,
            userSpecificationToClone.TimeZoneId,
            userSpecificationToClone.DoesTimeZoneHonorDaylightSavingTime,
            userSpecificationToClone.HomePageId,
            userSpecificationToClone.RedirectToUrlAfterSubmitOfIssue,
            userSpecificationToClone.ListFormat,
            userSpecificationToClone.UserTemplateIdsForPermissionsAndGroups,
            userSpecificationToClone.CreatedByUser,
            userSpecificationToClone.CreatedDate,
            userSpecificationToClone.ModifiedByUser,
            userSpecificationToClone.ModifiedDate,
            userSpecificationToClone.AuthenticationTypeId,
            userSpecificationToClone.AuthenticationSource,
            userSpecificationToClone.AuthenticationUserId,
            userSpecificationToClone.WindowsIdentifier,
            userSpecificationToClone.CanLogin,
            shouldBePersisted ?? userSpecificationToClone.ShouldBePersisted,
            new ErrorContainerSet(
                userSpecificationToClone.Errors.Union(errors).ToList()
            )
        );
    }
}
