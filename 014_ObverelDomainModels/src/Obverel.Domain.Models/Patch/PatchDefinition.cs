/*
 * Describes one patch kind: its type name, base path, allowed operations, value type, whether
 * several are allowed and an optional typed index.
 */
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.Patch;

public class PatchDefinition
{
    public string PatchType { get; set; }
    public string BasePath { get; set; }
    public IList<PatchOperation> AllowedOperations { get; set; }
    public Type ValueType { get; set; }
    public bool AllowMultiple { get; set; }
    public PatchIndex Index { get; set; }

    /// <summary>
    /// AllowEmpty starts true, while AllowMultiple defaults to false.
    /// </summary>
    public bool AllowEmpty { get; set; } = true;
}

public class PatchIndex
{
    public Type ValueType { get; set; }
}
