/*
 * Orders OrganizationMembership objects by Id, then by AllowIssueEditingWithEditPermissions, then
 * by CanViewUsers, with false before true. Name and IsPrimary are not compared.
 */
using System.Collections;

namespace Obverel.Domain.Models.Organization;

public class OrganizationMembershipComparer: IComparer
{
    public int Compare (object objectA, object objectB)
    {
        // Stays -1 when either argument is null or is not an OrganizationMembership.
        var comparison = -1;

        if(objectA is OrganizationMembership membershipA)
        {
            if(objectB is OrganizationMembership membershipB)
            {
                comparison = membershipA.Id.CompareTo(membershipB.Id);

                if(comparison == 0)
                {
                    // With equal Ids 7 and 7, where only A allows editing, the result is 1, which
                    // places A after B.
                    comparison = membershipA.AllowIssueEditingWithEditPermissions == membershipB.AllowIssueEditingWithEditPermissions ?
                        0 : membershipA.AllowIssueEditingWithEditPermissions ? 1 : -1;
                }

                if(comparison == 0)
                {
                    comparison = membershipA.CanViewUsers == membershipB.CanViewUsers ?
                        0 : membershipA.CanViewUsers ? 1 : -1;
                }
            }
        }

        return comparison;
    }
}
