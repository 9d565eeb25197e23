#region 

using System.Runtime.Serialization;
using Newtonsoft.Json;

#endregion

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Represents a Query Expression used in a SearchQueryDTO.
    /// </summary>
    [DataContract(Namespace = "")]
    public class SearchQueryExpressionDTO : DTOBase
    {
        /// <summary>
        /// Enumeration of search query expression operators.
        /// </summary>
        public enum QueryExpressionOperators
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
        /// Enumeration of search query expression operations.
        /// </summary>
        public enum QueryExpressionOperations
        {
            /// <summary>
            /// Specifies Undefined
            /// </summary>
            Undefined = 0,
            /// <summary>
            /// Speciifes Equal
            /// </summary>
            Equal = 1,
            /// <summary>
            /// Specifies Not Equal
            /// </summary>
            NotEqual = 2,
            /// <summary>
            /// Specifies Greater Than
            /// </summary>
            GreaterThan = 3,
            /// <summary>
            /// Specifies Not Greater Than
            /// </summary>
            NotGreaterThan = 4,
            /// <summary>
            /// Specifies Less Than
            /// </summary>
            LessThan = 5,
            /// <summary>
            /// Specifies Not Less Than
            /// </summary>
            NotLessThan = 6,
            /// <summary>
            /// Specifies Between
            /// </summary>
            Between = 7,
            /// <summary>
            /// Specifies Not Between
            /// </summary>
            NotBetween = 8,
            /// <summary>
            /// Specifies In
            /// </summary>
            In = 9,
            /// <summary>
            /// Specifies Not In
            /// </summary>
            NotIn = 10,
            /// <summary>
            /// Specifies Contains
            /// </summary>
            Contains = 11,
            /// <summary>
            /// Specifies Does Not Contain
            /// </summary>
            DoesNotContain = 12,
            /// <summary>
            /// Specifies Is Null
            /// </summary>
            IsNull = 13,
            /// <summary>
            /// Specifies Is Not Null
            /// </summary>
            IsNotNull = 14,
            /// <summary>
            /// Specifies Yesterday
            /// </summary>
            Yesterday = 15,
            /// <summary>
            /// Specifies Today
            /// </summary>
            Today = 16,
            /// <summary>
            /// Specifies Tomorrow
            /// </summary>
            Tomorrow = 17,
            /// <summary>
            /// Specifies Last Week
            /// </summary>
            LastWeek = 18,
            /// <summary>
            /// Specifies This Week
            /// </summary>
            ThisWeek = 19,
            /// <summary>
            /// Specifies Next Week
            /// </summary>
            NextWeek = 20,
            /// <summary>
            /// Specifies Last Month
            /// </summary>
            LastMonth = 21,
            /// <summary>
            /// Specifies This Month
            /// </summary>
            ThisMonth = 22,
            /// <summary>
            /// Specifies Next Month
            /// </summary>
            NextMonth = 23,
            /// <summary>
            /// Specifies Last Year
            /// </summary>
            LastYear = 24,
            /// <summary>
            /// Specifies This Year
            /// </summary>
            ThisYear = 25,
            /// <summary>
            /// Specifies Next Year
            /// </summary>
            NextYear = 26
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchQueryExpressionDTO"/> class.
        /// </summary>
        public SearchQueryExpressionDTO()
        {
            QueryExpressionOperator =
                SearchQueryExpressionDTO.QueryExpressionOperators.And;
        }

        /// <summary>
        /// Gets or sets the query expression operator.
        /// </summary>
        /// <value>The query expression operator.</value>
        [DataMember]
        public SearchQueryExpressionDTO.QueryExpressionOperators QueryExpressionOperator { get; set; }

        /// <summary>
        /// Gets or sets the query expression operation.
        /// </summary>
        /// <value>The query expression operation.</value>
        [DataMember]
        public SearchQueryExpressionDTO.QueryExpressionOperations QueryExpressionOperation { get; set; }

        /// <summary>
        /// Gets or sets the name of the field.
        /// </summary>
        /// <value>The name of the field.</value>
        [DataMember]
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the field filter value1.
        /// </summary>
        /// <value>The field filter value1.</value>
        [DataMember]
        public string FieldFilterValue1 { get; set; }

        /// <summary>
        /// Gets or sets the field filter value2.
        /// </summary>
        /// <value>The field filter value2.</value>
        [DataMember]
        public string FieldFilterValue2 { get; set; }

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
