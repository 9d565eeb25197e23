#region 

using System.Runtime.Serialization;
using Newtonsoft.Json;

#endregion

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Class that represents a query ordering element used to order
    /// results from a database. The query ordering direction can be descending
    /// or ascending.
    /// </summary>
    public class SearchQueryOrderingDTO : DTOBase
    {
        public enum QueryOrderingDirections
        {
            /// <summary>
            /// Specifies Asc
            /// </summary>
            Asc = 0,
            /// <summary>
            /// Specifies Desc
            /// </summary>
            Desc = 1
        }

        #region Internal | Public Properties

        /// <summary>
        /// Gets or sets the query ordering direction.
        /// </summary>
        /// <value>The query ordering direction.</value>
        [DataMember]
        public QueryOrderingDirections QueryOrderingDirection { get; set; }

        /// <summary>
        /// Gets or sets the name of the field.
        /// </summary>
        /// <value>The name of the field.</value>
        [DataMember]
        public string FieldName { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchQueryOrderingDTO"/> class.
        /// </summary>
        public SearchQueryOrderingDTO()
        {
        }

        #endregion
    }
}
