/*
 * Builds changed copies of ResolvableActiveDirectoryUser values and formats their display names.
 * Every Clone extension calls the 23-argument constructor. Each passes in one or a few
 * caller-supplied values and reads every other argument from the source instance, so each
 * resolution step yields a new instance and never assigns to the source. The collection helpers
 * wrap search results into users of one UserType, gather every user's errors into one
 * ErrorContainerSet, and apply a configured display-name format to all users. Names come from
 * GivenName and Surname. A case-insensitive lookup picks the format, falling back to "Last,
 * First".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Errors;
using Obverel.Domain.Models.User.Errors.Interfaces;

namespace Obverel.Domain.Business.ActiveDirectory.Extensions
{
    /// <summary>
    /// Holds the copy-with-change helpers and display-name formatting for
    /// ResolvableActiveDirectoryUser. Each clone call lists all 23 constructor arguments by
    /// position. A new constructor parameter or a reordering must therefore be repeated in every
    /// clone method here. Many neighbouring arguments share a type (bool, string, int?,
    /// MappedActiveDirectoryProperty), so a swapped pair would still compile and quietly put a
    /// value into the wrong property.
    /// </summary>
    public static class ResolvableActiveDirectoryUserExtensions
    {
        /// <summary>
        /// Returns a copy whose UserId is the given userId, with no check here, so null or an empty
        /// string is passed on as is. Only the second constructor argument differs from the source.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithResolvedUserId(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            string userId)
        {
            // The source's SearchResultContainer, Errors and mappings are handed to the
            // constructor as the same references. Whether the copy and the source end up holding
            // the same objects therefore depends on what that constructor does with them.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     userId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Returns a copy with DisplayName replaced. ResolveDisplayNames calls this for each user
        /// with the text built by FormatDisplayNameBasedOnParameterConfiguration, so a formatted
        /// name reaches a user only through this method.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithResolvedDisplayName(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            string displayName)
        {
            // The third argument is the new name, and the other 22 are read from the source. This
            // includes Errors, so a name change keeps any errors already recorded.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     displayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Replaces two flags in one call: IsExcludedFromImport (fourth argument) and
        /// IsActiveInActiveDirectory (sixth). IsActiveInObverel between them is still copied. Both
        /// parameters are plain bool, so passing them in the wrong order would compile but swap
        /// their meanings.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithResolvedActiveDirectoryAccountState(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            bool isExcludedFromImport,
            bool isActiveInActiveDirectory)
        {
            // The new values go into positions four and six while position five keeps the source's
            // IsActiveInObverel, so the two parameters are not adjacent in the argument list.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     isExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     isActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Replaces OrganizationMapping, the seventh argument, with a
        /// MappedActiveDirectoryProperty&lt;int?&gt;. The wrapper reaches the constructor without
        /// any check here, whether it is null or holds a null int.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithResolvedOrganizationId(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            MappedActiveDirectoryProperty<int?> organizationMapping)
        {
            // Only the seventh argument comes from the parameter, and LocationMapping and
            // DepartmentMapping are copied. Organization, location and department can therefore be
            // resolved in separate calls in any order without one undoing another.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     organizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Replaces DepartmentMapping, the eleventh argument. The parameter is named departmentId
        /// but carries a MappedActiveDirectoryProperty&lt;int?&gt;, the same type as the
        /// organization mapping, so the compiler would not catch passing one for the other.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithResolvedDepartmentId(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            MappedActiveDirectoryProperty<int?> departmentId)
        {
            // departmentId goes in right after LocationMapping, which keeps the source's value, so
            // resolving the department leaves a location resolved earlier intact.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     departmentId,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Replaces LocationMapping, the tenth argument. The organization and department mappings
        /// carry int?, but this mapping's value type is string.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithResolvedLocationId(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            MappedActiveDirectoryProperty<string> locationId)
        {
            // locationId sits between IsTimeZoneDltHonored and DepartmentMapping in the argument
            // list. The time-zone pair and the department keep the source's values.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     locationId,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// This helper is public while most clone helpers here are internal. It accepts a
        /// non-nullable int, so this path can never set HomePageId to null.
        /// CloneWithResolvedExistingUserEntityProperties passes an int? into the same position and
        /// can.
        /// </summary>
        public static ResolvableActiveDirectoryUser CloneWithResolvedHomePageId(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            int homePageId)
        {
            // homePageId goes into the twelfth position. The mappings before it and RedirectToUrl
            // and ListFormat after it are copied unchanged.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     homePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Returns a copy with RedirectToUrl, the thirteenth argument, replaced. This method does
        /// no validation or normalisation, so a null or empty string reaches the constructor as
        /// given.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithResolvedRedirectToUrl(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            string redirectToUrl)
        {
            // Only position thirteen differs from the source. RedirectToUrl and ListFormat next to
            // it are both strings, so swapping them would not be caught by the compiler.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     redirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Returns a copy with ListFormat, the fourteenth argument, replaced by listFormat exactly
        /// as passed.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithResolvedListFormat(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            string listFormat)
        {
            // The three user-defined fields after ListFormat are copied from the source, so
            // resolving the list format and resolving those fields are independent calls.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     listFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Replaces TimeZoneId and IsTimeZoneDltHonored together, the eighth and ninth arguments,
        /// so through this path the zone and its daylight flag always change as a pair. Both inputs
        /// are non-nullable, so neither can become null here.
        /// CloneWithResolvedExistingUserEntityProperties takes int? and bool? for the same
        /// positions.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithResolvedTimeZoneIdAndIsTimeZoneDltHonored(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            int timeZoneId,
            bool isTimeZoneDltHonored)
        {
            // The two new values are adjacent, timeZoneId before isTimeZoneDltHonored, matching
            // the parameter order. OrganizationMapping before them and LocationMapping after them
            // are copied.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     timeZoneId,
                                                     isTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Replaces UserDef1, UserDef2 and UserDef3 in one call, the fifteenth to seventeenth
        /// arguments, keeping their order. Passing null for one field passes null in its place
        /// rather than keeping the source's value.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithResolvedUserDefinedFields(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            string userDef1,
            string userDef2,
            string userDef3)
        {
            // Only positions fifteen to seventeen take parameters. IsMappedToExistingUser,
            // UserType and everything after them are read from the source.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     userDef1,
                                                     userDef2,
                                                     userDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Public bulk update in which ten of the 23 constructor arguments come from the
        /// parameters. SearchResultContainer, UserId, DisplayName, the exclusion and Active
        /// Directory flags, all three mappings, the user-defined fields, the template mappings and
        /// Errors are copied from the source. Several inputs are nullable, and a null is passed
        /// through to replace the source's value rather than meaning "keep the current one".
        /// </summary>
        public static ResolvableActiveDirectoryUser CloneWithResolvedExistingUserEntityProperties(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            bool? isActiveInObverel,
            int? timeZoneId,
            bool? isTimeZoneDltHonored,
            int? homePageId,
            string redirectToUrl,
            string listFormat,
            bool isExistingUser,
            bool isAuthenticatedAgainstObverel,
            UserType userType,
            bool? canReactivateInactiveUser)
        {
            // The argument order differs from the parameter order. The method takes
            // isExistingUser, isAuthenticatedAgainstObverel, userType. The constructor receives
            // isExistingUser in the IsMappedToExistingUser position, then userType, then
            // isAuthenticatedAgainstObverel. Because both bools sit on either side of userType,
            // putting either one in the other's slot would still compile.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     isActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     timeZoneId,
                                                     isTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     homePageId,
                                                     redirectToUrl,
                                                     listFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     isExistingUser,
                                                     userType,
                                                     isAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     canReactivateInactiveUser);
        }

        /// <summary>
        /// Returns a copy whose Errors is exactly the given set, dropping the source's errors.
        /// CloneWithAdditionalErrors is the variant that keeps them and appends. A null argument is
        /// passed through with no substitution here.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithErrors(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            ErrorContainerSet errors)
        {
            // Only the twenty-second argument is replaced. CanReactivateInactiveUser after it is
            // still copied, so replacing errors never touches the reactivation flag.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Returns a copy with all 23 constructor arguments taken from the source. It differs from
        /// the source only in being a separate ResolvableActiveDirectoryUser instance, with
        /// reference-typed values handed over as the same references.
        /// </summary>
        internal static ResolvableActiveDirectoryUser Clone(this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone)
        {
            // The first thing this does is read a property of the source. A null source therefore
            // throws NullReferenceException here, and the same holds for every clone method in
            // this class.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Returns a copy whose Errors is the source's errors followed by the given ones, combined
        /// by ConcatenateErrorsWithNullSafety. Everything else is copied. Example: a source with 2
        /// errors plus 3 new ones gives a set built from 5 items, the 2 old ones first.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithAdditionalErrors(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            IEnumerable<IErrorContainer> errors)
        {
            // The errors are combined before the constructor runs. Because that helper calls
            // ToList, later changes to the passed errors sequence do not show up in the copy.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     resolvableActiveDirectoryUserToClone.UserTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors.ConcatenateErrorsWithNullSafety(errors),
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Private helper behind CloneWithAdditionalErrors. Both inputs pass through
        /// EmptyEnumerableIfNull before Concat, and the result is put in a new ErrorContainerSet,
        /// so the initial set is not changed by this code.
        /// </summary>
        private static ErrorContainerSet ConcatenateErrorsWithNullSafety(this ErrorContainerSet initialSet,
                                                                         IEnumerable<IErrorContainer> otherSet)
        {
            // Concat puts initialSet's items first and otherSet's after them, each in its own
            // order, and removes no duplicates. ToList enumerates both at once, so a lazy otherSet
            // is evaluated a single time here rather than each time the set is read.
            return new ErrorContainerSet(initialSet.EmptyEnumerableIfNull()
                                                   .Concat(otherSet.EmptyEnumerableIfNull())
                                                   .ToList());
        }

        /// <summary>
        /// Returns a copy with the template mapping collection, the twenty-first argument,
        /// replaced. The whole collection is swapped rather than merged with the source's entries,
        /// so an empty collection replaces any existing ones.
        /// </summary>
        internal static ResolvableActiveDirectoryUser CloneWithUserTemplateIdsForPermissionsAndObverelGroups(
            this ResolvableActiveDirectoryUser resolvableActiveDirectoryUserToClone,
            IReadOnlyCollection<MappedActiveDirectoryProperty<string>> userTemplateIdsForPermissionsAndObverelGroups)
        {
            // Only the twenty-first argument changes. Errors and CanReactivateInactiveUser after
            // it are copied, so recording templates keeps errors already gathered.
            return new ResolvableActiveDirectoryUser(resolvableActiveDirectoryUserToClone.SearchResultContainer,
                                                     resolvableActiveDirectoryUserToClone.UserId,
                                                     resolvableActiveDirectoryUserToClone.DisplayName,
                                                     resolvableActiveDirectoryUserToClone.IsExcludedFromImport,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInObverel,
                                                     resolvableActiveDirectoryUserToClone.IsActiveInActiveDirectory,
                                                     resolvableActiveDirectoryUserToClone.OrganizationMapping,
                                                     resolvableActiveDirectoryUserToClone.TimeZoneId,
                                                     resolvableActiveDirectoryUserToClone.IsTimeZoneDltHonored,
                                                     resolvableActiveDirectoryUserToClone.LocationMapping,
                                                     resolvableActiveDirectoryUserToClone.DepartmentMapping,
                                                     resolvableActiveDirectoryUserToClone.HomePageId,
                                                     resolvableActiveDirectoryUserToClone.RedirectToUrl,
                                                     resolvableActiveDirectoryUserToClone.ListFormat,
                                                     resolvableActiveDirectoryUserToClone.UserDef1,
                                                     resolvableActiveDirectoryUserToClone.UserDef2,
                                                     resolvableActiveDirectoryUserToClone.UserDef3,
                                                     resolvableActiveDirectoryUserToClone.IsMappedToExistingUser,
                                                     resolvableActiveDirectoryUserToClone.UserType,
                                                     resolvableActiveDirectoryUserToClone.IsAuthenticatedAgainstObverel,
                                                     userTemplateIdsForPermissionsAndObverelGroups,
                                                     resolvableActiveDirectoryUserToClone.Errors,
                                                     resolvableActiveDirectoryUserToClone.CanReactivateInactiveUser);
        }

        /// <summary>
        /// Flattens the Errors of every user into one ErrorContainerSet, keeping user order and
        /// each user's own error order. Example: three users with 2, 0 and 1 errors give a set
        /// built from 3 items. An empty user sequence gives a set built from an empty list.
        /// </summary>
        internal static ErrorContainerSet GetAllErrors(this IEnumerable<ResolvableActiveDirectoryUser> resolvableActiveDirectoryUsers)
        {
            // ToList walks the user sequence immediately and a single time, so a lazily built
            // sequence is not re-run later. Later changes to it do not alter the returned set.
            return new ErrorContainerSet(resolvableActiveDirectoryUsers.SelectMany(radu => radu.Errors)
                                                                       .ToList());
        }

        /// <summary>
        /// Wraps each SearchResultContainer in a new ResolvableActiveDirectoryUser through the
        /// two-argument constructor, giving every user the same userType. The result has one user
        /// per input item, in input order. An empty input gives an empty collection.
        /// </summary>
        internal static IReadOnlyCollection<ResolvableActiveDirectoryUser> ToResolvableActiveDirectoryUser(
            this IEnumerable<SearchResultContainer> container,
            UserType userType)
        {
            // The list built by ToList is wrapped in a ReadOnlyCollection, so callers get a
            // read-only view. The search results are enumerated once, when this method runs.
            return new ReadOnlyCollection<ResolvableActiveDirectoryUser>(container.Select(c => new ResolvableActiveDirectoryUser(c,
                                                                                                                                 userType))
                                                                                  .ToList());
        }

        /// <summary>
        /// Returns one new user per input user. Each is a copy whose DisplayName is built from its
        /// SearchResultContainer, with GivenName as the first name and Surname as the last name.
        /// One call applies the same configured format to every user.
        /// </summary>
        internal static IEnumerable<ResolvableActiveDirectoryUser> ResolveDisplayNames(
            this IEnumerable<ResolvableActiveDirectoryUser> resolvableUsers,
            string configuredDisplayNameFormat)
        {
            // Each user's SearchResultContainer must be non-null, because GivenName and Surname
            // are read from it directly. ToList runs the formatting now, so enumerating the result
            // twice neither reformats nor creates new copies.
            return resolvableUsers.Select(x => x.CloneWithResolvedDisplayName(FormatDisplayNameBasedOnParameterConfiguration(x.SearchResultContainer.GivenName,
                                                                                                                                                          x.SearchResultContainer.Surname,
                                                                                                                                                          configuredDisplayNameFormat)))
                                          .ToList();
        }

        /// <remarks>
        /// This Dictionary is ignore-case.
        /// </remarks>
        private static readonly IReadOnlyDictionary<string, Func<string, string, string>>
            _displayNameFormatToFormattingDelegateMapping = new Dictionary<string, Func<string, string, string>>(StringComparer.InvariantCultureIgnoreCase)
                                                            {
                                                                { "Last, First", ApplyLastNameThenFirstNameDisplayNameFormatting },
                                                                { "First Last", ApplyFirstNameThenLastNameDisplayNameFormatting },
                                                                { "Last, First Initial.", ApplyLastNameThenFirstInitialDisplayNameFormatting },
                                                                { "First Initial. Last", ApplyFirstInitialThenLastNameDisplayNameFormatting }
                                                            };

        /// <summary>
        /// Picks the formatter for displayNameFormat from the case-insensitive mapping, which holds
        /// "Last, First", "First Last", "Last, First Initial." and "First Initial. Last". Anything
        /// else falls back to "Last, First", including null, an empty string, or the same words
        /// with different spacing or punctuation. Example: "first last" matches, but "First  Last"
        /// with two spaces does not.
        /// </summary>
        private static string FormatDisplayNameBasedOnParameterConfiguration(string firstName,
                                                                             string lastName,
                                                                             string displayNameFormat)
        {
            // The null check must come first because Dictionary.TryGetValue throws
            // ArgumentNullException on a null key, so a missing setting would fail instead of
            // falling back. Example: GivenName "Abcd" and Surname "Wxyz" with format "FIRST LAST"
            // give "Abcd Wxyz". With the unknown format "Surname Only" they give "Wxyz, Abcd".
            return displayNameFormat is not null &&
                   _displayNameFormatToFormattingDelegateMapping.TryGetValue(displayNameFormat,
                                                                             out Func<string, string, string> formattingFunction)
                       ? formattingFunction(firstName,
                                            lastName)
                       : ApplyLastNameThenFirstNameDisplayNameFormatting(firstName,
                                                                         lastName);
        }

        //this method formats the display name by LastName then FirstName, separated by a comma and space.
        private static string ApplyLastNameThenFirstNameDisplayNameFormatting(string firstName,
                                                                              string lastName)
        {
            // The last name is limited to 25 characters and placed first, and the first name is
            // limited to 23 and placed second. With the two-character ", " separator that totals
            // 50. Example: "Abcd" and "Wxyz" give "Wxyz, Abcd", and an empty first name gives just
            // "Wxyz".
            return ApplyDisplayNameFormattingWithNullSafety("{0}, {1}",
                                                            lastName.TruncateIfLengthGreaterThanMaximum(25),
                                                            firstName.TruncateIfLengthGreaterThanMaximum(23));
        }

        //this method formats the display name by FirstName then LastName, separated by a space
        private static string ApplyFirstNameThenLastNameDisplayNameFormatting(string firstName,
                                                                              string lastName)
        {
            // The first name is limited to 24 and the last name to 25, which with the single space
            // also totals 50, like the other three formats. Example: "Abcd" and "Wxyz" give "Abcd
            // Wxyz".
            return ApplyDisplayNameFormattingWithNullSafety("{0} {1}",
                                                            firstName.TruncateIfLengthGreaterThanMaximum(24),
                                                            lastName.TruncateIfLengthGreaterThanMaximum(25));
        }

        //this method formats the display name by LastName then FirstInitial, separated by a comma and space.
        private static string ApplyLastNameThenFirstInitialDisplayNameFormatting(string firstName,
                                                                                 string lastName)
        {
            // The first name is limited to 1 character as the initial and the last name gets 46,
            // so 46 + 2 for ", " + 1 + 1 for "." is 50. The period is part of the format string,
            // so it appears only when both parts have text. Example: "Abcd" and "Wxyz" give "Wxyz,
            // A.", and an empty surname gives just "A".
            return ApplyDisplayNameFormattingWithNullSafety("{0}, {1}.",
                                                            lastName.TruncateIfLengthGreaterThanMaximum(46),
                                                            firstName.TruncateIfLengthGreaterThanMaximum(1));
        }

        //this method formats the display name by FirstInitial then LastName, separated by a period, a space, and then the last name.
        private static string ApplyFirstInitialThenLastNameDisplayNameFormatting(string firstName,
                                                                                 string lastName)
        {
            // Here the initial comes first, with its period and space in the format string, and
            // the last name gets 47, so 1 + 2 + 47 is 50. Example: "Abcd" and "Wxyz" give "A.
            // Wxyz". An empty first name gives "Wxyz" with no leading period, and an empty last
            // name gives "A" alone.
            return ApplyDisplayNameFormattingWithNullSafety("{0}. {1}",
                                                            firstName.TruncateIfLengthGreaterThanMaximum(1),
                                                            lastName.TruncateIfLengthGreaterThanMaximum(47));
        }

        /// <remarks>Consolidated null-safe display name format builder.</remarks>
        private static string ApplyDisplayNameFormattingWithNullSafety(string formatString,
                                                                       string firstNameInSequence,
                                                                       string secondNameInSequence)
        {
            // Picks one of four results with IsNullOrEmpty so that no separator is left dangling.
            // Both parts empty give string.Empty, only the first empty gives the second part
            // alone, and only the second empty gives the first part alone. Only when both have
            // text is formatString applied. Names are format arguments, not the format, so braces
            // inside a name are output as they are. Example: "{0}, {1}" with "Wxyz" and null gives
            // "Wxyz".
            return firstNameInSequence.IsNullOrEmpty() && secondNameInSequence.IsNullOrEmpty()
                       ? string.Empty
                       : firstNameInSequence.IsNullOrEmpty()
                           ? secondNameInSequence
                           : !secondNameInSequence.IsNullOrEmpty()
                               ? string.Format(formatString,
                                               firstNameInSequence,
                                               secondNameInSequence)
                               : firstNameInSequence;
        }
    }
}
