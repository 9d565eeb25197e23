using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ObveRel.Common.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Newtonsoft.Json;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;

namespace ObveRel.Common
{
    #region # using statements #



    #endregion

    /// <summary>
    /// Class that supports the serialization of a Query Results graph
    /// </summary>
    [DataContract(Name = ("QueryResultsContainer"), Namespace = "")]
    [JsonObject]
    public class QueryResultsContainer<T> : IQueryResultsContainer<T>, System.Collections.IEnumerable
        where T : class
    {
        #region Instance Properties

        /// <summary>
        /// The boolean flag that indicates whether the index for paging is zero based.
        /// </summary>
        [DataMember]
        [JsonProperty("IsPageIndexZeroBased")]
        [XmlElement(ElementName = "IsPageIndexZeroBased")]
        public bool IsPageIndexZeroBased { get; set; }

        /// <summary>
        /// The integer value of the index that identifies the paging location of the first row in <see cref="Collection" />.
        /// </summary>
        [DataMember]
        [JsonProperty("PageIndex")]
        [XmlElement(ElementName = "PageIndex")]
        public int PageIndex { get; set; }

        /// <summary>
        /// The integer value of the number of records returned in <see cref="Collection" />.
        /// </summary>
        [DataMember]
        [JsonProperty("CountForPage")]
        [XmlElement(ElementName = "CountForPage")]
        public int CountForPage { get; set; }

        /// <summary>
        /// The integer value of the number of records that were requested (read: that are to be returned) in <see cref="Collection" />.
        /// </summary>
        [DataMember]
        [JsonProperty("PageSize")]
        [XmlElement(ElementName = "PageSize")]
        public int PageSize { get; set; }

        /// <summary>
        /// The integer value of the total (un-paged) record count of records that match the request filtering.
        /// </summary>
        [DataMember]
        [JsonProperty("TotalCount")]
        [XmlElement(ElementName = "TotalCount")]
        public long TotalCount { get; set; }

        /// <summary>
        /// A string that represents the applicable filters (if any) that were used in the query to produce the collection in <see cref="Collection" />.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public string FilterCommand { get; set; }

        /// <summary>
        /// A string that represents the applicable sortings (if any) that were used in the query to produce the collection of sorted results contained in <see cref="Collection" />.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public string SortCommand { get; set; }

        /// <summary>
        /// A collection of objects containing the result of the collection query.
        /// </summary>
        [DataMember]
        [JsonProperty("Collection")]
        [XmlElement(ElementName = "Collection")]
        public ICollection<T> Collection { get; set; }


        #endregion

        #region Instance Methods

        /// <summary>
        /// Adds the specified element, after casting to type <see cref="T" />, to the <see cref="Collection" />.
        /// </summary>
        /// <param name="element">The element to be added.</param>
        public void Add(object element)
        {
            if (Collection == null)
            {
                Collection = new Collection<T>();
            }

            this.Collection.Add(element as T);
        }

        #endregion

        #region Instance Constructors

        /// <summary>
        /// Empty Constructor for a new instance of a QueryResultsContainer, to help support serialization.
        /// </summary>
        public QueryResultsContainer()
        {
            this.IsPageIndexZeroBased = true;
        }

        #endregion

        #region Static Methods 

        /// <summary>
        /// Creates and returns a new <see cref="QueryResultsContainer{T}"/> object that contains the collection of query results specified in <paramref name="collection" />.<br />
        /// NOTE: No paging is applied and all results (that match the filter criteria) are returned.
        /// </summary>
        /// <param name="collection">The collection containing the applicable query results to be used in the creation of the returned object.</param>
        /// <param name="filterCommand">A string representation of the filter command that was used to build the <paramref name="collection" /> of query results, or NULL if no filter command was utilized.</param>
        /// <param name="sortCommand">A string representation of the sort command that was specified to build the <paramref name="collection" /> of query results, or NULL if no sort command was utilized.</param>
        /// <returns>A new <see cref="QueryResultsContainer{T}"/> object that contains the collection of query results specified in <paramref name="collection" />.</returns>
        public static QueryResultsContainer<T> CreateForFullResultsQuery(IEnumerable<T> collection, string filterCommand = null, string sortCommand = null)
        {
            Collection<T> finalCollection = null;
            if (collection != null)
            {
                finalCollection = new Collection<T>();

                collection.ForEachIfNonEmpty((element, index) => finalCollection.Add(element));
            }

            int collectionCount = (finalCollection != null) ? finalCollection.Count() : 0;
            return new QueryResultsContainer<T>
            {
                PageIndex = 0,
                PageSize = Int32.MaxValue,
                CountForPage = collectionCount,
                TotalCount = collectionCount,
                FilterCommand = filterCommand,
                SortCommand = sortCommand,
                Collection = finalCollection
            };

        }

        /// <summary>
        /// Creates and returns a new <see cref="QueryResultsContainer{T}"/> object that contains the collection of query results specified in <paramref name="collection" />.<br />
        /// NOTE: No paging is applied and all results (that match the filter criteria) are returned.
        /// </summary>
        /// <param name="collection">The collection containing the applicable query results to be used in the creation of the returned object.</param>
        /// <param name="filterCommandExpression">An expression tree representing the filter command that was specified to build the <paramref name="collection" /> of query results, or NULL if no filter command was utilized.</param>
        /// <param name="sortCommand">A string representation of the sort command that was specified to build the <paramref name="collection" /> of query results, or NULL if no sort command was utilized.</param>
        /// <returns>A new <see cref="QueryResultsContainer{T}"/> object that contains the collection of query results specified in <paramref name="collection" />.</returns>
        public static QueryResultsContainer<T> CreateForFullResultsQuery(IEnumerable<T> collection, Expression<Func<T, bool>> filterCommandExpression, string sortCommand = null)
        {
            return QueryResultsContainer<T>.CreateForFullResultsQuery(collection, ((Expression)filterCommandExpression).GenerateTextRepresentation(), sortCommand);
        }

        #endregion

        #region IEnumerable Implementation

        /// <summary>
        /// Gets an enumerator object that may be used to enumerate over the readonly collection of type <see cref="T"/>
        /// </summary>
        /// <returns>An object that implements <see cref="System.Collections.IEnumerator"/> that may be used to enumerate over a collection of &lt;T&gt;</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return Collection.EmptyEnumerableIfNull().GetEnumerator();
        }

        #endregion
    }

}
