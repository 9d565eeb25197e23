using System.Collections.Generic;

namespace ObveRel.Common.Interfaces {
    /// <summary>
    /// A data object to which the API adds response metadata (API version, query date).
    /// </summary>
    public interface IMetadataDataObject {
        List<CustomKeyValuePairDataElement> Metadata { get; set; }
    }
}
