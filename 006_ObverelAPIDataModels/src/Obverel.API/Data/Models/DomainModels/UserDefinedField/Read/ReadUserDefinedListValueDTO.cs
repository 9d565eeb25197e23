using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Definition for ReadUserDefinedListValueDTO
    /// </summary>
    [DataContract(Namespace = "")]
    public class ReadUserDefinedListValueDTO
    {
        /// <summary>
        /// UserDefinedFieldID Required -- MS_SQL SQL Data Type: INT (primary key)
        /// </summary>
        [DataMember]
        public int UserDefinedFieldID { get; set; }

        /// <summary>
        /// UserDefinedListDataDisplayName Required -- MS_SQL SQL Data Type: NVARCHAR(50)
        /// </summary>
        [DataMember]
        public string UserDefinedListDataDisplayName { get; set; }

        /// <summary>
        /// UserDefinedListDataListID Required -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int UserDefinedListDataListID { get; set; }

        /// <summary>
        /// UserDefinedListDataDisplayOrder Required -- MS_SQL SQL Data Type: FLOAT
        /// </summary>
        [DataMember]
        public double UserDefinedListDataDisplayOrder { get; set; }
    }
}
