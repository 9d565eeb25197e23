/*
 * Orders GroupIdAndName objects by Id and then by Name, using invariant-culture string comparison
 * for both.
 */
using System.Collections;

namespace Obverel.Domain.Models.Group;

public class GroupIdAndNameComparer : IComparer
{
    public int Compare(object? objectA, object? objectB)
    {
        var groupIdAndNameA = objectA as GroupIdAndName;
        if (groupIdAndNameA != null) {
            var groupIdAndNameB = objectB as GroupIdAndName;
            if (groupIdAndNameB != null)
            {
                var idComparison = string.Compare(groupIdAndNameA.Id, groupIdAndNameB.Id, StringComparison.InvariantCulture);
                if (idComparison == 0)
                {
                    // Names break ties: equal ids "G1" with names "Alpha" and "Beta" give a
                    // negative result.
                    idComparison = string.Compare(groupIdAndNameA.Name, groupIdAndNameB.Name,
                        StringComparison.InvariantCulture);
                }

                return idComparison;
            }
        }
        // Returns -1 whenever either argument is null or not a GroupIdAndName, whichever order the
        // arguments come in.
        return -1;
    }
}
