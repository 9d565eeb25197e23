/*
 * Lists a project's fields as data members, all optional. Every value type is nullable, so a field
 * missing from the payload stays null instead of becoming 0, false or DateTime.MinValue.
 */
#region UsingDirectives

using System;
using System.Runtime.Serialization;
using Obverel.API.Data.Models.Infrastructure.Attributes;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class ProjectDTOPropertiesBase : ProjectDTOBase
    {
        #region Properties

        [DataMember]
        public string ProjectNumber {get; set;}

        [DataMember]
        public string Title {get; set;}

        [DataMember]
        public string Description {get; set;}

        [DataMember]
        public string ProjectManager {get; set;}

        /// <summary>
        /// OrganizationID and LocationID are plain values here; this type does not check them
        /// against any organization or location.
        /// </summary>
        [DataMember]
        public int? OrganizationID {get; set;}

        [DataMember]
        public string LocationID {get; set;}

        [DataMember]
        public string Status {get; set;}

        [DataMember]
        public DateTime? CloseDate {get; set;}

        [DataMember]
        public DateTime? OpenDate {get; set;}

        [DataMember]
        public DateTime? TargetDate {get; set;}

        [DataMember]
        public bool? IsExclusive {get; set;}

        [DataMember]
        public int? CategoryID {get; set;}

        [DataMember]
        public DateTime? RequiredByDate {get; set;}

        /// <summary>
        /// Hours and budgets are doubles, so fractional values such as 7.5 hours pass through
        /// unchanged.
        /// </summary>
        [DataMember]
        public double? EstimatedHours {get; set;}
        
        [DataMember]
        public double? ActualHours {get; set;}

        [DataMember]
        public double? EstimatedBudget {get; set;}

        [DataMember]
        public double? ActualBudget {get; set;}

        /// <summary>
        /// No range is set on this type; any double is carried as given.
        /// </summary>
        [DataMember]
        public double? PercentCompleted {get; set;}

        [DataMember]
        public int? SubStatusID {get; set;}
        #endregion
    }
}
