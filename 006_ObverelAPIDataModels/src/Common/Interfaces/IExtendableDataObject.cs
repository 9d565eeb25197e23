using System.Collections.Generic;

namespace ObveRel.Common.Interfaces {
    /// <summary>
    /// A data object that carries loosely-typed extension values beside its own properties.
    /// </summary>
    public interface IExtendableDataObject {
        List<CustomKeyValuePairDataElement> ExtensionData { get; set; }
    }
}
