/*
 * Pairs a column name to filter on with a string encoder that defaults to identity.
 */
using System;

namespace Obverel.Domain.DataAccess.Models;

internal class ColumnAndEncoder
{
    public string ColumnToFilterOn { get; set; }

    public Func<string, string> Encoder { get; set; }

    public ColumnAndEncoder(string columnToFilterOn, Func<string, string> encoder = null) {
        ColumnToFilterOn = columnToFilterOn;
        // A null encoder becomes an identity lambda, so Encoder is non-null right after
        // construction.
        Encoder = encoder ?? ((string s) => s);
    }
}
