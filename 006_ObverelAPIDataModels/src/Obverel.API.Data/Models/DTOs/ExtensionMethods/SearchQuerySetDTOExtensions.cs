#region 

using System;

#endregion

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Class that represents extension methods defined..
    /// </summary>
    public static class SearchQuerySetDTOExtensions
    {
        /// <summary>
        /// Builds a new search query set instance.
        /// </summary>
        /// <param name="searchQuerySetDTO">An instance of the DTO.</param>
        /// <param name="querySetIndex">Index of the query set.</param>
        /// <param name="querySetOperator">The query set operator.</param>
        /// <returns>SearchQuerySetDTO.</returns>
        public static SearchQuerySetDTO BuildNew
            (
                this SearchQuerySetDTO searchQuerySetDTO,
                Int32 querySetIndex = 1,
                SearchQuerySetDTO.QuerySetOperators querySetOperator =
                    SearchQuerySetDTO.QuerySetOperators.And
            )
        {
            return new SearchQuerySetDTO()
            {
                QuerySetIndex = querySetIndex,
                QuerySetOperator =
                    querySetOperator
            };
        }
    }
}
