namespace Obverel.ApiV2.Site.Models.DTO;

/// <summary>
/// A reference to an entity whose id is a number.
/// </summary>
public class ReferencedEntityIntIdDTO
{
    /// <summary>Gets or sets the name of the entity.</summary>
    public string Name { get; set; }

    /// <summary>Gets or sets the id of the entity.</summary>
    public int? Id { get; set; }

    /// <summary>Gets or sets the IID of the entity.</summary>
    public int? Iid { get; set; }
}
