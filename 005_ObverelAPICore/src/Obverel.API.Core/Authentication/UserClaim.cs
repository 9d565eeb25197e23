/*
 * Maps a short claim-type name to a claim-type URI, and holds one claim's type, value, description
 * and section. GetClaimType compares the input, ignoring case, with the names of the five enum
 * members and returns the shared prefix plus a lowercase suffix. Any other input, including null,
 * gets a fixed userdata claim URI.
 */
using System;

namespace Obverel.API.Core.Authentication
{
    public class UserClaim
    {
        /// <summary>
        /// Shared start of every custom claim type URI built by GetClaimType, so changing it
        /// changes all five mapped results.
        /// </summary>
        public const string CustomClaimTypeFormatPrefix = "http://www.claims.example/claims/";
        public enum UserClaimType
        {
            Permission, Group, OrganizationID, Organization, Location
        }

        //
        // Summary:
        //      Claim Types are defined here: 
        //          https://msdn.microsoft.com/en-us/library/microsoft.identitymodel.claims.claimtypes.aspx
        public static string GetClaimType(string claimType)
        {
            // Stays null when no branch matches, which selects the fallback URI at the return.
            string customClaimType = null;
            // The match ignores case, so "PERMISSION" and "permission" both yield the prefix
            // followed by "permission".
            if(string.Compare(claimType, UserClaimType.Permission.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {                
                customClaimType = CustomClaimTypeFormatPrefix +  "permission";
            }
            else if(string.Compare(claimType, UserClaimType.Group.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                customClaimType = CustomClaimTypeFormatPrefix + "group";
            }
            else if(string.Compare(claimType, UserClaimType.Location.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                customClaimType = CustomClaimTypeFormatPrefix + "location";
            }
            else if (string.Compare(claimType, UserClaimType.OrganizationID.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                customClaimType = CustomClaimTypeFormatPrefix + "organizationid";
            }
            else if (string.Compare(claimType, UserClaimType.Organization.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                customClaimType = CustomClaimTypeFormatPrefix + "organization";
            }

            // Unrecognised names, including null, which never compares equal here, resolve to the
            // userdata claim type.
            return customClaimType ?? "http://schemas.microsoft.com/ws/2008/06/identity/claims/userdata";
        }
        public string ClaimType { get; set; }
        public string ClaimValue { get; set; }
        public string ClaimDescription { get; set; }
        public string Section { get; set; }
    }
}
