/*
 * Carries one row of scheduled directory import settings: schedule and parameter ids, server,
 * domain, group OU and flags.
 */
namespace Obverel.Domain.DataAccess.Models;

public class ActiveDirectoryScheduledImportStoredProcedureResultModel
{
    public int ScheduleID { get; set; }

    public int ADParametersID { get; set; }

    public string Server { get; set; }

    public string Domain { get; set; }

    public string ADGroupOU { get; set; }

    /// <summary>
    /// Kept as a string rather than a bool, like UseLocations.
    /// </summary>
    public string UseDepartments { get; set; }

    public string UseLocations { get; set; }

    public bool UseAuthenticationProviderBasedUserCreation { get; set; }
}
