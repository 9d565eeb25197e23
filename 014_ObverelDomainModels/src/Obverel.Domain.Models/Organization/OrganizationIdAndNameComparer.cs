/*
 * Orders OrganizationIdAndName objects by Id, then by invariant-culture Name.
 */
using System;
using System.Collections;

namespace Obverel.Domain.Models.Organization;

public class OrganizationIdAndNameComparer: IComparer
{
    public int Compare (object objectA, object objectB)
    {
        // Stays -1 when either argument is null or is not an OrganizationIdAndName.
        var nameComparison = -1;

        if(objectA is OrganizationIdAndName idAndNameA)
        {
            if(objectB is OrganizationIdAndName idAndNameB)
            {
                nameComparison = idAndNameA.Id.CompareTo(idAndNameB.Id);

                if(nameComparison == 0)
                {
                    // Runs only for equal Ids: Ids 4 and 4 with names Alpha and Beta give a
                    // negative result.
                    nameComparison = string.Compare(idAndNameA.Name, idAndNameB.Name, StringComparison.InvariantCulture);
                }
            }
        }

        return nameComparison;
    }
}
