#region 

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

#endregion

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Class that represents an instance of a query set. Each unique SearchQuerySetDTO
    /// instance have unique SearchQueryExpressionDTOs contained within their
    /// QuerySetExpressions Property.
    /// </summary>
    [DataContract(Namespace = "")]
    public class SearchQuerySetDTO : DTOBase
    {
        /// <summary>
        /// Enumeration of query set operators.
        /// </summary>
        public enum QuerySetOperators
        {
            /// <summary>
            /// Specifies undefined
            /// </summary>
            Undefined = 0,
            /// <summary>
            /// Specifies And
            /// </summary>
            And = 1,
            /// <summary>
            /// Specifies Or
            /// </summary>
            Or = 2
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchQuerySetDTO"/> class.
        /// </summary>
        public SearchQuerySetDTO()
        {
            QuerySetExpressions =
                new List<SearchQueryExpressionDTO>();
        }

        /// <summary>
        /// Gets or sets the index of the query set for this instance.
        /// </summary>
        /// <value>The index of the query set for this instance.</value>
        [DataMember]
        public int QuerySetIndex { get; set; }

        /// <summary>
        /// Gets or sets the query set operator.
        /// </summary>
        /// <value>The query set operator.</value>
        [DataMember]
        public SearchQuerySetDTO.QuerySetOperators QuerySetOperator { get; set; }

        /// <summary>
        /// Gets or sets the query set expressions.
        /// </summary>
        /// <value>The query set expressions.</value>
        [DataMember]
        public List<SearchQueryExpressionDTO> QuerySetExpressions { get; set; }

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
