/*
 * Stored custom record: extends CustomRecords with an Id and nullable creation and modification
 * audit data.
 */
namespace Obverel.Domain.Models.CustomRecordTable;

public class ExistingCustomRecords : CustomRecords
{
    /// <summary>
    /// Alias that always returns Id.
    /// </summary>
    public int Iid => Id;
    public int Id { get; set; }
    public string? CreatedBy { get; set; }
    public int? CreatedByUserIid { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string? ModifiedBy { get; set; }
    public int? ModifiedByUserIid { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
