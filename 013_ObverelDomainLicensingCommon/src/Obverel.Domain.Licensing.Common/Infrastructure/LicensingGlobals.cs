namespace Obverel.Domain.Licensing.Common.Infrastructure;

public sealed class LicensingGlobals
{
    public enum ApplicationLicenseModels
    {
        /// <summary>
        /// Represents a license model that has not yet been defined.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Represents the Support License Model.
        /// </summary>
        Support = 1,

        /// <summary>
        /// Represents the Productivity License Model.
        /// </summary>
        Productivity = 2
    }

    /// <summary>
    /// Unknown is -1 rather than 0, so default(DeploymentEnvironments) is Cloud, not Unknown.
    /// </summary>
    public enum DeploymentEnvironments
    {
        /// <summary>
        /// Represents a deployment environment that has not yet been defined.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Application is running in the cloud.
        /// </summary>
        Cloud = 0,

        /// <summary>
        /// Application is running on the premise.
        /// </summary>
        Premise = 1
    }

    /// <summary>
    /// The label for an agent user depends on the license model: "User" under Productivity and
    /// "Agent" under Support.
    /// </summary>
    public const string AgentUserTextDescriptionForProductivityLicenseModel = "User";
    public const string AgentUserTextDescriptionForSupportLicenseModel = "Agent";
    public const string EndUserTextDescription = "End User";
    public const int AgentUserTypeID = 1;
    public const int EndUserUserTypeID = 2;
}
