#region 

using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

#endregion

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Abstract base class for the SearchQueryDTO class types.
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract class SearchQueryDTOBase : DTOBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchQueryDTOBase"/> class.
        /// </summary>
        protected SearchQueryDTOBase()
        {
            QuerySetDefinitions =
                new List<SearchQuerySetDTO>();
            QueryOrderingDefinitions =
                new List<SearchQueryOrderingDTO>();
            PageIndex = 0;
            PageSize = 10;
        }

        /// <summary>
        /// Gets or sets the query set definition.
        /// </summary>
        /// <value>The query set definition.</value>
        [DataMember]
        public List<SearchQuerySetDTO> QuerySetDefinitions { get; set; }

        /// <summary>
        /// Gets or sets the query ordering definitions.
        /// </summary>
        /// <value>The query ordering definitions.</value>
        [DataMember]
        public List<SearchQueryOrderingDTO> QueryOrderingDefinitions { get; set; }

        /// <summary>
        /// Gets or sets the index of the page.
        /// </summary>
        /// <value>The index of the page.</value>
        [DataMember]
        public int PageIndex { get; set; }

        /// <summary>
        /// Gets or sets the size of the page.
        /// </summary>
        /// <value>The size of the page.</value>
        [DataMember]
        public int PageSize { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
