/*
 * Labels for a custom record table: one optional table label, fifty optional field labels from
 * Field1Label to Field50Label, and who last modified them and when.
 */
namespace Obverel.Domain.Models.CustomRecordTable;

public class CustomRecordsDefinitions
{
    /// <summary>
    /// TableLabel belongs to the table as a whole, not to any single field, and is null when unset.
    /// </summary>
    public string? TableLabel { get; set; }

    /// <summary>
    /// Every FieldNLabel is nullable, so any of the fifty fields may have no label at all.
    /// </summary>
    public string? Field1Label { get; set; }

    public string? Field2Label { get; set; }

    public string? Field3Label { get; set; }

    public string? Field4Label { get; set; }

    public string? Field5Label { get; set; }

    public string? Field6Label { get; set; }

    public string? Field7Label { get; set; }

    public string? Field8Label { get; set; }

    public string? Field9Label { get; set; }

    public string? Field10Label { get; set; }

    public string? Field11Label { get; set; }

    public string? Field12Label { get; set; }

    public string? Field13Label { get; set; }

    public string? Field14Label { get; set; }

    public string? Field15Label { get; set; }

    public string? Field16Label { get; set; }

    public string? Field17Label { get; set; }

    public string? Field18Label { get; set; }

    public string? Field19Label { get; set; }

    public string? Field20Label { get; set; }

    public string? Field21Label { get; set; }

    public string? Field22Label { get; set; }

    public string? Field23Label { get; set; }

    public string? Field24Label { get; set; }

    public string? Field25Label { get; set; }

    public string? Field26Label { get; set; }

    public string? Field27Label { get; set; }

    public string? Field28Label { get; set; }

    public string? Field29Label { get; set; }

    public string? Field30Label { get; set; }

    public string? Field31Label { get; set; }

    public string? Field32Label { get; set; }

    public string? Field33Label { get; set; }

    public string? Field34Label { get; set; }

    public string? Field35Label { get; set; }

    public string? Field36Label { get; set; }

    public string? Field37Label { get; set; }

    public string? Field38Label { get; set; }

    public string? Field39Label { get; set; }

    public string? Field40Label { get; set; }

    public string? Field41Label { get; set; }

    public string? Field42Label { get; set; }

    public string? Field43Label { get; set; }

    public string? Field44Label { get; set; }

    public string? Field45Label { get; set; }

    public string? Field46Label { get; set; }

    public string? Field47Label { get; set; }

    public string? Field48Label { get; set; }

    public string? Field49Label { get; set; }

    /// <summary>
    /// Field50Label is the last of the run; the fifty labels pair by number with the Field1 to
    /// Field50 criteria in CustomRecordsFilter.
    /// </summary>
    public string? Field50Label { get; set; }

    /// <summary>
    /// Only the modifier is recorded here, with no creation audit data; the user is identified by
    /// Iid alone.
    /// </summary>
    public int? ModifiedByUserIid { get; set; }
    
    /// <summary>
    /// ModifiedDate is not nullable, so it holds DateTime.MinValue rather than null when it is
    /// never assigned, unlike the nullable ModifiedByUserIid above.
    /// </summary>
    public DateTime ModifiedDate { get; set; }
}
