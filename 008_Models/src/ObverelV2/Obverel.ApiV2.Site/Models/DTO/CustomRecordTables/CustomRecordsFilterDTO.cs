using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;


#pragma warning disable 0618
using System.ComponentModel;
#pragma warning restore 0618

namespace Obverel.ApiV2.Site.Models.DTO.CustomRecordTables
{
    /// <summary>
    /// User-Defined Fields filter type that encapsulates filtering, sorting and paging operations into a single object for query string convenience.
    /// </summary>
    [SwaggerSchema(Description = "__Filter")]
    public class CustomRecordsFilterDTO : CustomRecordsPageAndSortDTO,
        ICreatedAuditFilter,
        IModifiedAuditFilter
    {

        /// <summary>
        /// ID filter
        /// </summary>
        public IntCriteriaDTO? Id
        {
            get;
            set;
        }

        /// <summary>
        /// IID filter
        /// </summary>
        public IntCriteriaDTO? Iid
        {
            get;
            set;
        }
        #region Start Auto Generated UDF Filters - Do not add any regions and directives

        /// <summary>
        /// CustomField1 filter
        /// </summary>
        public StringCriteriaDTO? Field1 { get; set; }

        /// <summary>
        /// CustomField2 filter
        /// </summary>
        public StringCriteriaDTO? Field2 { get; set; }

        /// <summary>
        /// CustomField3 filter
        /// </summary>
        public StringCriteriaDTO? Field3 { get; set; }

        /// <summary>
        /// CustomField4 filter
        /// </summary>
        public StringCriteriaDTO? Field4 { get; set; }

        /// <summary>
        /// CustomField5 filter
        /// </summary>
        public StringCriteriaDTO? Field5 { get; set; }

        /// <summary>
        /// CustomField6 filter
        /// </summary>
        public StringCriteriaDTO? Field6 { get; set; }

        /// <summary>
        /// CustomField7 filter
        /// </summary>
        public StringCriteriaDTO? Field7 { get; set; }

        /// <summary>
        /// CustomField8 filter
        /// </summary>
        public StringCriteriaDTO? Field8 { get; set; }

        /// <summary>
        /// CustomField9 filter
        /// </summary>
        public StringCriteriaDTO? Field9 { get; set; }

        /// <summary>
        /// CustomField10 filter
        /// </summary>
        public StringCriteriaDTO? Field10 { get; set; }

        /// <summary>
        /// CustomField11 filter
        /// </summary>
        public StringCriteriaDTO? Field11 { get; set; }

        /// <summary>
        /// CustomField12 filter
        /// </summary>
        public StringCriteriaDTO? Field12 { get; set; }

        /// <summary>
        /// CustomField13 filter
        /// </summary>
        public StringCriteriaDTO? Field13 { get; set; }

        /// <summary>
        /// CustomField14 filter
        /// </summary>
        public StringCriteriaDTO? Field14 { get; set; }

        /// <summary>
        /// CustomField15 filter
        /// </summary>
        public StringCriteriaDTO? Field15 { get; set; }

        /// <summary>
        /// CustomField16 filter
        /// </summary>
        public StringCriteriaDTO? Field16 { get; set; }

        /// <summary>
        /// CustomField17 filter
        /// </summary>
        public StringCriteriaDTO? Field17 { get; set; }

        /// <summary>
        /// CustomField18 filter
        /// </summary>
        public StringCriteriaDTO? Field18 { get; set; }

        /// <summary>
        /// CustomField19 filter
        /// </summary>
        public StringCriteriaDTO? Field19 { get; set; }

        /// <summary>
        /// CustomField20 filter
        /// </summary>
        public StringCriteriaDTO? Field20 { get; set; }

        /// <summary>
        /// CustomField21 filter
        /// </summary>
        public StringCriteriaDTO? Field21 { get; set; }

        /// <summary>
        /// CustomField22 filter
        /// </summary>
        public StringCriteriaDTO? Field22 { get; set; }

        /// <summary>
        /// CustomField23 filter
        /// </summary>
        public StringCriteriaDTO? Field23 { get; set; }

        /// <summary>
        /// CustomField24 filter
        /// </summary>
        public StringCriteriaDTO? Field24 { get; set; }

        /// <summary>
        /// CustomField25 filter
        /// </summary>
        public StringCriteriaDTO? Field25 { get; set; }

        /// <summary>
        /// CustomField26 filter
        /// </summary>
        public StringCriteriaDTO? Field26 { get; set; }

        /// <summary>
        /// CustomField27 filter
        /// </summary>
        public StringCriteriaDTO? Field27 { get; set; }

        /// <summary>
        /// CustomField28 filter
        /// </summary>
        public StringCriteriaDTO? Field28 { get; set; }

        /// <summary>
        /// CustomField29 filter
        /// </summary>
        public StringCriteriaDTO? Field29 { get; set; }

        /// <summary>
        /// CustomField30 filter
        /// </summary>
        public StringCriteriaDTO? Field30 { get; set; }

        /// <summary>
        /// CustomField31 filter
        /// </summary>
        public StringCriteriaDTO? Field31 { get; set; }

        /// <summary>
        /// CustomField32 filter
        /// </summary>
        public StringCriteriaDTO? Field32 { get; set; }

        /// <summary>
        /// CustomField33 filter
        /// </summary>
        public StringCriteriaDTO? Field33 { get; set; }

        /// <summary>
        /// CustomField34 filter
        /// </summary>
        public StringCriteriaDTO? Field34 { get; set; }

        /// <summary>
        /// CustomField35 filter
        /// </summary>
        public StringCriteriaDTO? Field35 { get; set; }

        /// <summary>
        /// CustomField36 filter
        /// </summary>
        public StringCriteriaDTO? Field36 { get; set; }

        /// <summary>
        /// CustomField37 filter
        /// </summary>
        public StringCriteriaDTO? Field37 { get; set; }

        /// <summary>
        /// CustomField38 filter
        /// </summary>
        public StringCriteriaDTO? Field38 { get; set; }

        /// <summary>
        /// CustomField39 filter
        /// </summary>
        public StringCriteriaDTO? Field39 { get; set; }

        /// <summary>
        /// CustomField40 filter
        /// </summary>
        public StringCriteriaDTO? Field40 { get; set; }

        /// <summary>
        /// CustomField41 filter
        /// </summary>
        public StringCriteriaDTO? Field41 { get; set; }

        /// <summary>
        /// CustomField42 filter
        /// </summary>
        public StringCriteriaDTO? Field42 { get; set; }

        /// <summary>
        /// CustomField43 filter
        /// </summary>
        public StringCriteriaDTO? Field43 { get; set; }

        /// <summary>
        /// CustomField44 filter
        /// </summary>
        public StringCriteriaDTO? Field44 { get; set; }

        /// <summary>
        /// CustomField45 filter
        /// </summary>
        public StringCriteriaDTO? Field45 { get; set; }

        /// <summary>
        /// CustomField46 filter
        /// </summary>
        public StringCriteriaDTO? Field46 { get; set; }

        /// <summary>
        /// CustomField47 filter
        /// </summary>
        public StringCriteriaDTO? Field47 { get; set; }

        /// <summary>
        /// CustomField48 filter
        /// </summary>
        public StringCriteriaDTO? Field48 { get; set; }

        /// <summary>
        /// CustomField49 filter
        /// </summary>
        public StringCriteriaDTO? Field49 { get; set; }

        /// <summary>
        /// CustomField50 filter
        /// </summary>
        public StringCriteriaDTO? Field50 { get; set; }
        #endregion End Auto Generated UDF Filters - Do not add any regions and directives

        #region Start Auto Generated Audit Filters - Do not add any regions and directives

        /// <summary>
        /// CreatedBy filter, combined with a LIKE.
        /// </summary>
        public IntCriteriaDTO? CreatedByUserIid { get; set; }

        /// <summary>
        /// CreatedDate filter.
        /// </summary>
        public DateTimeCriteriaDTO? CreatedDate { get; set; }
        /// <summary>
        /// ModifiedBy filter, combined with a LIKE.
        /// </summary>
        public IntCriteriaDTO? ModifiedByUserIid { get; set; }

        /// <summary>
        /// ModifiedDate filter.
        /// </summary>
        public DateTimeCriteriaDTO? ModifiedDate { get; set; }

        #endregion End Auto Generated Audit Filters - Do not add any regions and directives
    }
}
