/*
 * A reference to another entity by name, Id and a value-type Iid. There are closed variants for
 * int, string and Guid ids, whose parameterless constructors let System.Text.Json create
 * instances.
 */
using System;

namespace Obverel.Domain.Models;

public class ReferencedEntity<TId, TIid>
    where TId : IComparable
    where TIid : struct
{
    public string? Name { get; set; }
    /// <summary>
    /// TId has no class or struct constraint, so the ? makes it nullable only for reference types
    /// such as string. For int and Guid, the default is 0 or Guid.Empty.
    /// </summary>
    public TId? Id { get; set; }
    public TIid? Iid { get; set; }

    public ReferencedEntity() { } // Used for System.Text.Json

    public ReferencedEntity(string? name, TId? id, TIid iid)
    {
        Name = name;
        Id = id;
        Iid = iid;
    }
}

public class ReferencedEntityIntId : ReferencedEntity<int, int>
{
    public ReferencedEntityIntId() { } // Used for System.Text.Json

    public ReferencedEntityIntId(string? name, int id, int iid) : base(name, id, iid) { }
}

public class ReferencedEntityStringId : ReferencedEntity<string, int>
{
    public ReferencedEntityStringId() { } // Used for System.Text.Json

    public ReferencedEntityStringId(string? name, string? id, int iid) : base(name, id, iid) { }
}

public class ReferencedEntityGuidId : ReferencedEntity<Guid, int>
{
    public ReferencedEntityGuidId() { } // Used for System.Text.Json

    public ReferencedEntityGuidId(string? name, Guid id, int iid) : base(name, id, iid) { }
}
