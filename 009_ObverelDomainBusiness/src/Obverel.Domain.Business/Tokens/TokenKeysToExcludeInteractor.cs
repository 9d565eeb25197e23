/*
 * Works out which template token keys must be left out for a given user. Each key is paired with
 * license flags, boolean application parameters and user permissions, and
 * AddKeyIfConstraintsNotMet adds it to the exclusion list when any of these is off.
 * AddUserKeysIfConstraintsNotMet expands one person-role prefix into its full set of user field
 * keys. The private-field step turns each private issue user-defined field from the repository
 * into one or two keys. The asset module flag is captured once at construction, while parameters
 * and permissions are read again for every key.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Tokens.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models.UserDefinedFields;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Tokens
{
    /// <summary>
    /// Keeps no per-call state; the only data held is the license flag snapshot and the injected
    /// services.
    /// </summary>
    public class TokenKeysToExcludeInteractor : ITokenKeysToExcludeInteractor
    {
        /// <summary>
        /// Maps license codes used in the key table to whether that module is on. Only "AM" exists,
        /// so any other code passed as a license would throw KeyNotFoundException from the indexer.
        /// </summary>
        private readonly Dictionary<string, bool> _featuresEnabled;
        private readonly IIssueRepository _issueRepository;
        private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
        private readonly IApplicationParameterInteractor _parameterInteractor;

        /// <summary>
        /// The IApplicationLicense argument is used only here and is not stored.
        /// </summary>
        public TokenKeysToExcludeInteractor(
            IApplicationLicenseInteractor applicationLicenseInteractor,
            IApplicationLicense licenseInteractor,
            IIssueRepository issueRepository,
            IApplicationParameterInteractor parameterInteractor)
        {
            _applicationLicenseInteractor = applicationLicenseInteractor;
            _issueRepository = issueRepository;
            _parameterInteractor = parameterInteractor;
            // IsAssetManagementModuleEnabled is read once, so a later change to the license is not
            // seen by this instance.
            _featuresEnabled = new Dictionary<string, bool>
            {
                { "AM", licenseInteractor.IsAssetManagementModuleEnabled }
            };
        }

        /// <summary>
        /// Builds the exclusion list by running every key through its constraints; keys whose
        /// constraints all pass are simply absent from the result. The private UDF step is the only
        /// awaited part and runs last.
        /// </summary>
        public async Task<IEnumerable<string>> GenerateTokenKeysToExclude(string userId)
        {
            var keysToExclude = new List<string>();

            // Cause, Class
            AddKeyIfConstraintsNotMet(keysToExclude, "issue-cause", userId, null, new[] { "UseCauses" });
            // With only a parameter list, a key is dropped as soon as one listed parameter reads
            // false; for example "issue-class" goes in when UseIssueClasses is false.
            AddKeyIfConstraintsNotMet(keysToExclude, "issue-class", userId, null, new[] { "UseIssueClasses" });


            // Responsible Department
            AddKeyIfConstraintsNotMet(keysToExclude, "responsible-department-name", userId, null, new[] { "UseDepartments", "UseRespDept" });


            // Subtypes (1-4)
            AddKeyIfConstraintsNotMet(keysToExclude, "issue-subtype", userId, null, new[] { "UseIssueSubTypes" });
            // Each subtype key has its own parameter, so subtype 2 can be hidden while subtype 3
            // stays.
            AddKeyIfConstraintsNotMet(keysToExclude, "issue-subtype2", userId, null, new[] { "UseIssueSubType2" });
            AddKeyIfConstraintsNotMet(keysToExclude, "issue-subtype3", userId, null, new[] { "UseIssueSubType3" });
            AddKeyIfConstraintsNotMet(keysToExclude, "issue-subtype4", userId, null, new[] { "UseIssueSubType4" });



            // Target Date
            AddKeyIfConstraintsNotMet(keysToExclude, "issue-target-date", userId, null, new[] { "UseTargetDate" });

            // Service Level
            AddKeyIfConstraintsNotMet(keysToExclude, "servicelevel-response-time", userId, null, new[] { "UseSLA" });
            // All three service level keys share UseSLA and therefore appear or vanish together.
            AddKeyIfConstraintsNotMet(keysToExclude, "servicelevel-name", userId, null, new[] { "UseSLA" });
            AddKeyIfConstraintsNotMet(keysToExclude, "servicelevel-severity-name", userId, null, new[] { "UseSLA" });

            // Asset
            AddKeyIfConstraintsNotMet(keysToExclude, "asset-name", userId, new[] { "AM" }, new[] { "UseAssets" });
            // The "AM" license is tested before UseAssets. With the module off, the key is
            // excluded without the parameter being read, because the condition short-circuits.
            AddKeyIfConstraintsNotMet(keysToExclude, "asset-list", userId, new[] { "AM" }, new[] { "UseAssets" });

            // Config Item
            AddKeyIfConstraintsNotMet(keysToExclude, "configuration-item-name", userId, null, new[] { "UseConfigItems" });


            // Organization UDef drops
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-table1", userId, null, new[] { "UseOrgUDefDrop1" });
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-table2", userId, null, new[] { "UseOrgUDefDrop2" });
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-table3", userId, null, new[] { "UseOrgUDefDrop3" });
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-table4", userId, null, new[] { "UseOrgUDefDrop4" });
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-table5", userId, null, new[] { "UseOrgUDefDrop5" });

            // Organization UDef 
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-text1", userId, null, new[] { "UseOrgUDef1" });
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-text2", userId, null, new[] { "UseOrgUDef2" });
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-text3", userId, null, new[] { "UseOrgUDef3" });
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-text4", userId, null, new[] { "UseOrgUDef4" });
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-text5", userId, null, new[] { "UseOrgUDef5" });

            // Organization UDef date
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-date1", userId, null, new[] { "UseOrgUDefDate1" });
            AddKeyIfConstraintsNotMet(keysToExclude, "organization-udf-date2", userId, null, new[] { "UseOrgUDefDate2" });

            // Project
            AddKeyIfConstraintsNotMet(keysToExclude, "project-code", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });
            // Project keys need both checks. With UseProjects true and the user lacking
            // CanViewProjects, the key is excluded. If IgnoreIssueTokenPermissions is true, only
            // UseProjects decides.
            AddKeyIfConstraintsNotMet(keysToExclude, "project-title", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });

            // Project BasicInfo
            AddKeyIfConstraintsNotMet(keysToExclude, "project-status", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });
            AddKeyIfConstraintsNotMet(keysToExclude, "project-substatus", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });
            AddKeyIfConstraintsNotMet(keysToExclude, "project-percent-complete", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });
            AddKeyIfConstraintsNotMet(keysToExclude, "project-opened-date", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });
            AddKeyIfConstraintsNotMet(keysToExclude, "project-target-date", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });
            AddKeyIfConstraintsNotMet(keysToExclude, "project-required-date", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });

            AddKeyIfConstraintsNotMet(keysToExclude, "project-estimated-hours", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });
            AddKeyIfConstraintsNotMet(keysToExclude, "project-actual-hours", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });

            AddKeyIfConstraintsNotMet(keysToExclude, "project-estimated-budget", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });
            AddKeyIfConstraintsNotMet(keysToExclude, "project-actual-budget", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });

            AddKeyIfConstraintsNotMet(keysToExclude, "project-organization-name", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });
            AddKeyIfConstraintsNotMet(keysToExclude, "project-location-name", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });
            AddKeyIfConstraintsNotMet(keysToExclude, "project-manager-name", userId, null, new[] { "UseProjects" }, new[] { "CanViewProjects" });


            // Location
            AddKeyIfConstraintsNotMet(keysToExclude, "location-id", userId, null, new[] { "UseLocations" });
            // Every location key depends on the single UseLocations parameter.
            AddKeyIfConstraintsNotMet(keysToExclude, "location-name", userId, null, new[] { "UseLocations" });
            AddKeyIfConstraintsNotMet(keysToExclude, "location-phone", userId, null, new[] { "UseLocations" });
            AddKeyIfConstraintsNotMet(keysToExclude, "location-phone2", userId, null, new[] { "UseLocations" });
            AddKeyIfConstraintsNotMet(keysToExclude, "location-fax", userId, null, new[] { "UseLocations" });
            AddKeyIfConstraintsNotMet(keysToExclude, "location-email", userId, null, new[] { "UseLocations" });
            AddKeyIfConstraintsNotMet(keysToExclude, "location-contact-person", userId, null, new[] { "UseLocations" });

            AddKeyIfConstraintsNotMet(keysToExclude, "location-address", userId, null, new[] { "UseLocations" });
            AddKeyIfConstraintsNotMet(keysToExclude, "location-address2", userId, null, new[] { "UseLocations" });
            AddKeyIfConstraintsNotMet(keysToExclude, "location-city", userId, null, new[] { "UseLocations" });
            AddKeyIfConstraintsNotMet(keysToExclude, "location-state", userId, null, new[] { "UseLocations" });
            AddKeyIfConstraintsNotMet(keysToExclude, "location-zip", userId, null, new[] { "UseLocations" });

            AddKeyIfConstraintsNotMet(keysToExclude, "location-udf-text1", userId, null, new[] { "UseLocations" });
            AddKeyIfConstraintsNotMet(keysToExclude, "location-udf-text2", userId, null, new[] { "UseLocations" });
            AddKeyIfConstraintsNotMet(keysToExclude, "location-udf-text3", userId, null, new[] { "UseLocations" });

            AddKeyIfConstraintsNotMet(keysToExclude, "location-organization-name", userId, null, new[] { "UseLocations" });

            // Region
            AddKeyIfConstraintsNotMet(keysToExclude, "region-name", userId, null, new[] { "UseLocations", "UseRegions" });

            // Enterer, Closed by
            AddUserKeysIfConstraintsNotMet(keysToExclude, "enterer", userId);
            // With no extra parameters or permissions, the basic enterer and closed-by fields are
            // never excluded. Only their user-defined, department and location fields can be,
            // through the parameters added inside AddUserKeysIfConstraintsNotMet.
            AddUserKeysIfConstraintsNotMet(keysToExclude, "closed-by", userId);

            // Assignee, Next action, Reopened by, Submitter, Logged in user (Self)
            AddUserKeysIfConstraintsNotMet(keysToExclude, "assignee", userId, null, new[] { "CanViewAssignmentInfo" });
            // For next-action, every key needs UseNextActionBy true and CanViewAssignmentInfo
            // granted. The field-specific parameters are added on top of UseNextActionBy.
            AddUserKeysIfConstraintsNotMet(keysToExclude, "next-action", userId, new[] { "UseNextActionBy" }, new[] { "CanViewAssignmentInfo" });
            AddUserKeysIfConstraintsNotMet(keysToExclude, "reopened-by", userId);
            AddUserKeysIfConstraintsNotMet(keysToExclude, "submitter", userId);
            AddUserKeysIfConstraintsNotMet(keysToExclude, "logged-in-user", userId);

            // Custom Record
            AddKeyIfConstraintsNotMet(keysToExclude, "customrecord-1", userId, null, new[] { "UseSpecialFunction1" });
            // All five custom record keys depend on UseSpecialFunction1, not on one parameter
            // each.
            AddKeyIfConstraintsNotMet(keysToExclude, "customrecord-2", userId, null, new[] { "UseSpecialFunction1" });
            AddKeyIfConstraintsNotMet(keysToExclude, "customrecord-3", userId, null, new[] { "UseSpecialFunction1" });
            AddKeyIfConstraintsNotMet(keysToExclude, "customrecord-4", userId, null, new[] { "UseSpecialFunction1" });
            AddKeyIfConstraintsNotMet(keysToExclude, "customrecord-5", userId, null, new[] { "UseSpecialFunction1" });

            // Private Userdefined Fields
            await AddPrivateUserDefinedFieldKeysIfConstraintsNotMet(keysToExclude, userId, null, null, new[] { "CanViewPrivateFields" });

            // Keys come out in the order checked above, with private UDF keys last.
            return keysToExclude;
        }

        /// <summary>
        /// Adds the key when any constraint group fails; a null or empty group counts as met. The
        /// groups are tested in the order licenses, parameters, permissions, and the first failure
        /// stops the rest.
        /// </summary>
        private void AddKeyIfConstraintsNotMet(
            ICollection<string> keysToExclude,
            string key,
            string userId,
            IEnumerable<string> licenses = null,
            IEnumerable<string> parameters = null,
            IEnumerable<string> permissions = null)
        {
            // Read on every call, even when the key has no permission list.
            var ignorePermissions = _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean("IgnoreIssueTokenPermissions");
            // Permission checks are skipped entirely when userId is null or
            // IgnoreIssueTokenPermissions is true. A permission name that does not parse to a
            // UserPermissions member is checked as that enum's default value rather than being
            // rejected.
            if ((licenses != null && licenses.Any(l => !_featuresEnabled[l]))
                || (parameters != null && parameters.Any(p => !_parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(p)))
                || (userId != null && !ignorePermissions && permissions != null && permissions.Any(p => !_applicationLicenseInteractor.DoesUserHavePermission(
                    userId,
                    Enum.TryParse<LicensingPermissions.UserPermissions>(p, out LicensingPermissions.UserPermissions permission)
                        ? permission
                        : default))))
            {
                // The key is added exactly as given; nothing here stops the same key from being
                // added twice if this method is called twice with it.
                keysToExclude.Add(key);
            }
        }

        /// <summary>
        /// Loads all issue UDF definitions and adds keys only for the private ones. The constraint
        /// lists passed in apply equally to every such key.
        /// </summary>
        private async Task AddPrivateUserDefinedFieldKeysIfConstraintsNotMet(
            ICollection<string> keysToExclude,
            string userId,
            IList<string> licenses = null,
            IList<string> parameters = null,
            IList<string> permissions = null)
        {
            // Definitions are fetched from the repository on each GenerateTokenKeysToExclude call,
            // not cached.
            var udfDefinitions = await _issueRepository.GetUdfDefinitions();

            // Definitions of any other type are skipped by OfType.
            foreach (var udfDefinition in udfDefinitions.OfType<IssueUdfBasicDefinition>())
            {
                if (!udfDefinition.IsPrivate) continue;

                // A multi-list field has two token forms, so both keys are checked with the same
                // constraints; image uploads get no key at all.
                if (udfDefinition.Type == UdfType.MultiListField)
                {
                    AddKeyIfConstraintsNotMet(keysToExclude, $"issue-udf-multi-select-comma-{udfDefinition.Id}", userId, licenses, parameters, permissions);
                    AddKeyIfConstraintsNotMet(keysToExclude, $"issue-udf-multi-list-list-{udfDefinition.Id}", userId, licenses, parameters, permissions);
                }
                else if (udfDefinition.Type != UdfType.ImageUpload)
                {
                    // Example: a private Text field with Id 7 becomes "issue-udf-text-7".
                    AddKeyIfConstraintsNotMet(keysToExclude, GenerateUdfTokenKey(udfDefinition), userId, licenses, parameters, permissions);
                }
            }
        }

        /// <summary>
        /// Maps each remaining UDF type to its key prefix plus the definition Id. A type not listed
        /// throws ArgumentException, which fails the whole GenerateTokenKeysToExclude call.
        /// </summary>
        private static string GenerateUdfTokenKey(IssueUdfBasicDefinition udfDefinition) =>
            udfDefinition.Type switch
            {
                UdfType.Text => $"issue-udf-text-{udfDefinition.Id}",
                UdfType.LargeText => $"issue-udf-large-text-{udfDefinition.Id}",
                UdfType.List => $"issue-udf-list-{udfDefinition.Id}",
                UdfType.Date => $"issue-udf-date-{udfDefinition.Id}",
                UdfType.Number => $"issue-udf-number-{udfDefinition.Id}",
                UdfType.Decimal => $"issue-udf-decimal-{udfDefinition.Id}",
                UdfType.Hyperlink => $"issue-udf-hyperlink-{udfDefinition.Id}",
                UdfType.YesOrNo => $"issue-udf-yesno-{udfDefinition.Id}",
                _ => throw new ArgumentException("Invalid UDF Type")
            };

        /// <summary>
        /// Expands one role prefix, such as "assignee", into its user field keys. Each key is
        /// checked with the caller's extra parameters and permissions, and never with licenses.
        /// </summary>
        private void AddUserKeysIfConstraintsNotMet(
            ICollection<string> keysToExclude,
            string keyPrefix,
            string userId,
            IReadOnlyList<string> additionalParameters = null,
            IReadOnlyList<string> additionalPermissions = null)
        {
            // Example: prefix "closed-by" gives "closed-by-id", "closed-by-first-name" and so on
            // through the suffixes below.
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-id", userId, null, additionalParameters, additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-first-name", userId, null, additionalParameters, additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-last-name", userId, null, additionalParameters, additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-display-name", userId, null, additionalParameters, additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-email", userId, null, additionalParameters, additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-phone", userId, null, additionalParameters, additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-address", userId, null, additionalParameters, additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-address2", userId, null, additionalParameters, additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-city", userId, null, additionalParameters, additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-state", userId, null, additionalParameters, additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-zip", userId, null, additionalParameters, additionalPermissions);


            // User UDef
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-udf-text1", userId, null, AddToEnumerable(additionalParameters, new[] { "UseUsersUDef1" }), additionalPermissions);
            // UDF field keys need both the caller's parameters and the field's own parameter; for
            // "next-action-udf-text2" that means UseNextActionBy and UseUsersUDef2 must both be
            // true.
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-udf-text2", userId, null, AddToEnumerable(additionalParameters, new[] { "UseUsersUDef2" }), additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-udf-text3", userId, null, AddToEnumerable(additionalParameters, new[] { "UseUsersUDef3" }), additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-udf-date", userId, null, AddToEnumerable(additionalParameters, new[] { "UseUsersUDefDate" }), additionalPermissions);

            // User UDef Drops
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-udf-table1", userId, null, AddToEnumerable(additionalParameters, new[] { "UseUsersUDefDrop1" }), additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-udf-table2", userId, null, AddToEnumerable(additionalParameters, new[] { "UseUsersUDefDrop2" }), additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-udf-table3", userId, null, AddToEnumerable(additionalParameters, new[] { "UseUsersUDefDrop3" }), additionalPermissions);

            // A user's department and location names depend on the same UseDepartments and
            // UseLocations parameters as the issue-level keys.
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-department-name", userId, null, AddToEnumerable(additionalParameters, new[] { "UseDepartments" }), additionalPermissions);
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-location-name", userId, null, AddToEnumerable(additionalParameters, new[] { "UseLocations" }), additionalPermissions);

            // Like the basic fields, the primary organization name uses only the caller's extra
            // constraints.
            AddKeyIfConstraintsNotMet(keysToExclude, keyPrefix + "-primary-organization-name", userId, null, additionalParameters, additionalPermissions);
        }

        /// <summary>
        /// Combines the caller's parameters with field-specific ones, treating null as empty; null
        /// plus "UseUsersUDef1" yields just "UseUsersUDef1".
        /// </summary>
        private static IEnumerable<string> AddToEnumerable(IEnumerable<string> enumerable, params string[] values)
        {
            // Concat is lazy, so the combined sequence is only enumerated when
            // AddKeyIfConstraintsNotMet calls Any on it.
            return (enumerable ?? Array.Empty<string>()).Concat(values);
        }
    }
}
