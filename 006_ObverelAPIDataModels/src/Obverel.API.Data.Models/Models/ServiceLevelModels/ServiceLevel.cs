using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Attributes;
using Obverel.API.Data.Models.Data.Extensions;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System.Data.Entity.ModelConfiguration;

namespace Obverel.API.Data.Models.Models.ServiceLevelModels
{
    [MetadataType(typeof(ServiceLevelMetadata))]
    [CustomEntityIdPropertyName(propertyName: "SLID")]
    public class ServiceLevel : Entity, IEntityCommon
    {
        /// <summary>
        /// This has been added to satisfy the interface requirement
        /// </summary>
        [NotMapped]
        public int ID { 
            get
            {
                return this.SLID;
            }
            set
            {
                this.SLID = value;
            }
        }

        public int SLID { get; set; } /*SLID, int, NOT NULL*/
        public string ServiceLevel_ { get; set; } /*ServiceLevel, nvarchar(100), NOT NULL*/
        public double? DisplayOrder { get; set; } /*DisplayOrder, float, NULL*/
        public string Comment { get; set; } /*Comment, nvarchar(256), NULL*/
        public string CreatedBy { get; set; } /*CreatedBy, nvarchar(50), NULL*/
        public DateTime? CreatedDate { get; set; } /*CreatedDate, datetime, NULL*/
        public string ModifiedBy { get; set; } /*ModifiedBy, nvarchar(50), NULL*/
        public DateTime? ModifiedDate { get; set; } /*ModifiedDate, datetime, NULL*/
        public bool? Inactive { get; set; } /*Inactive, bit, NULL*/

        /// <summary>
        /// Default constructor
        /// </summary>
        public ServiceLevel()
        {
        }
    }
}
