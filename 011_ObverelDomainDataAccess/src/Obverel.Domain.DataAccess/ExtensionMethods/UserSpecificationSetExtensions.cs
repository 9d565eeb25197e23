/*
 * Turns a UserSpecificationSet into two DataTables: one holding a row of user fields per user, and
 * one linking each user to its template IDs. Both filter on ShouldBePersisted, so the same users
 * appear in each, and both carry UserId to tie rows together. Null values go through Db so that
 * they become DBNull.Value, the ADO.NET marker for a database NULL.
 */
using System.Data;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.DataAccess.ExtensionMethods;

/// <summary>
/// Table-valued parameters of spMergeUsersInBatch built from the users to import.
/// </summary>
internal static class UserSpecificationSetExtensions
{
    /// <summary>
    /// One row per user that should be persisted, in the order of the <see cref="UserSpecification"/> properties.
    /// </summary>
    public static DataTable ToDataTable(this UserSpecificationSet userSpecificationSet)
    {
        // A table-valued parameter maps DataTable columns to the table type by position, not by
        // name, so this order must match the type's column order; the nameof names only label the
        // columns.
        var table = new DataTable();
        table.Columns.Add(nameof(UserSpecification.UserId), typeof(string));
        table.Columns.Add(nameof(UserSpecification.IsMappedToExistingUser), typeof(bool));
        table.Columns.Add(nameof(UserSpecification.IsActive), typeof(bool));
        table.Columns.Add(nameof(UserSpecification.UserType), typeof(int));
        table.Columns.Add(nameof(UserSpecification.FirstName), typeof(string));
        table.Columns.Add(nameof(UserSpecification.LastName), typeof(string));
        table.Columns.Add(nameof(UserSpecification.DisplayName), typeof(string));
        table.Columns.Add(nameof(UserSpecification.EmailAddress), typeof(string));
        table.Columns.Add(nameof(UserSpecification.TelephoneNumber), typeof(string));
        table.Columns.Add(nameof(UserSpecification.Address1), typeof(string));
        table.Columns.Add(nameof(UserSpecification.Address2), typeof(string));
        table.Columns.Add(nameof(UserSpecification.City), typeof(string));
        table.Columns.Add(nameof(UserSpecification.State), typeof(string));
        table.Columns.Add(nameof(UserSpecification.ZipCode), typeof(string));
        table.Columns.Add(nameof(UserSpecification.Country), typeof(string));
        table.Columns.Add(nameof(UserSpecification.UserDefinedTextTypeField1), typeof(string));
        table.Columns.Add(nameof(UserSpecification.UserDefinedTextTypeField2), typeof(string));
        table.Columns.Add(nameof(UserSpecification.UserDefinedTextTypeField3), typeof(string));
        table.Columns.Add(nameof(UserSpecification.PrimaryOrganizationId), typeof(int));
        table.Columns.Add(nameof(UserSpecification.DepartmentId), typeof(int));
        table.Columns.Add(nameof(UserSpecification.LocationId), typeof(string));
        table.Columns.Add(nameof(UserSpecification.TimeZoneId), typeof(int));
        table.Columns.Add(nameof(UserSpecification.DoesTimeZoneHonorDaylightSavingTime), typeof(bool));
        table.Columns.Add(nameof(UserSpecification.HomePageId), typeof(int));
        table.Columns.Add(nameof(UserSpecification.RedirectToUrlAfterSubmitOfIssue), typeof(string));
        table.Columns.Add(nameof(UserSpecification.ListFormat), typeof(string));
        table.Columns.Add(nameof(UserSpecification.CreatedByUser), typeof(string));
        table.Columns.Add(nameof(UserSpecification.CreatedDate), typeof(DateTime));
        table.Columns.Add(nameof(UserSpecification.ModifiedByUser), typeof(string));
        table.Columns.Add(nameof(UserSpecification.ModifiedDate), typeof(DateTime));
        table.Columns.Add(nameof(UserSpecification.AuthenticationTypeId), typeof(int));
        table.Columns.Add(nameof(UserSpecification.AuthenticationSource), typeof(string));
        table.Columns.Add(nameof(UserSpecification.AuthenticationUserId), typeof(string));
        table.Columns.Add(nameof(UserSpecification.WindowsIdentifier), typeof(string));
        table.Columns.Add(nameof(UserSpecification.CanLogin), typeof(bool));
        table.Columns.Add(nameof(UserSpecification.IsReceiveNotifyForSelfUpdatesOnly), typeof(bool));
        table.Columns.Add(nameof(UserSpecification.IsReceiveEmailNotification), typeof(bool));
        table.Columns.Add(nameof(UserSpecification.IsReceiveAnonymousEmailNotification), typeof(bool));

        // Users with ShouldBePersisted false get no row; an empty or fully filtered set still
        // yields a table with all 38 columns and no rows.
        foreach (var user in userSpecificationSet.Where(u => u.ShouldBePersisted))
        {
            // Rows.Add assigns values to columns by position, so each argument must stay in the
            // same place as its column above, and a value that cannot be converted to its column's
            // type makes Add throw; UserType is cast to int to fit its int column.
            table.Rows.Add(
                user.UserId, Db(user.IsMappedToExistingUser), user.IsActive, (int)user.UserType,
                Db(user.FirstName), Db(user.LastName), Db(user.DisplayName), Db(user.EmailAddress), Db(user.TelephoneNumber),
                Db(user.Address1), Db(user.Address2), Db(user.City), Db(user.State), Db(user.ZipCode), Db(user.Country),
                Db(user.UserDefinedTextTypeField1), Db(user.UserDefinedTextTypeField2), Db(user.UserDefinedTextTypeField3),
                Db(user.PrimaryOrganizationId), Db(user.DepartmentId), Db(user.LocationId), Db(user.TimeZoneId),
                Db(user.DoesTimeZoneHonorDaylightSavingTime), Db(user.HomePageId), Db(user.RedirectToUrlAfterSubmitOfIssue),
                Db(user.ListFormat), Db(user.CreatedByUser), Db(user.CreatedDate), Db(user.ModifiedByUser), Db(user.ModifiedDate),
                user.AuthenticationTypeId, Db(user.AuthenticationSource), Db(user.AuthenticationUserId), Db(user.WindowsIdentifier),
                user.CanLogin, Db(user.IsReceiveNotifyForSelfUpdatesOnly), Db(user.IsReceiveEmailNotification),
                Db(user.IsReceiveAnonymousEmailNotification));
        }

        return table;
    }

    /// <summary>
    /// One row per (user, template) pair: the templates whose permissions and groups the user takes.
    /// </summary>
    public static DataTable ToTemplateMappingDataTable(this UserSpecificationSet userSpecificationSet)
    {
        // This table is kept separate from the user table because one user can map to any number
        // of templates.
        var table = new DataTable();
        table.Columns.Add(nameof(UserSpecification.UserId), typeof(string));
        table.Columns.Add("TemplateId", typeof(string));

        foreach (var user in userSpecificationSet.Where(u => u.ShouldBePersisted))
        {
            // A null template list is treated as empty through the collection expression, so that
            // user adds no rows; a user with IDs a and b adds two rows, (UserId, a) and (UserId,
            // b), and a repeated ID gives a repeated row.
            foreach (var templateId in user.UserTemplateIdsForPermissionsAndGroups ?? [])
            {
                table.Rows.Add(user.UserId, templateId);
            }
        }

        return table;
    }

    /// <summary>
    /// Boxes null to DBNull.Value and passes every other value through unchanged, including empty
    /// strings and default numbers such as 0.
    /// </summary>
    private static object Db(object value) => value ?? DBNull.Value;
}
