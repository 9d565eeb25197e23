/*
 * Note is an Entity Framework entity for one note. It has plain auto-properties for its columns,
 * an ID alias over NoteID for the IEntityCommon contract, and a Validate method that the
 * validation pipeline calls through IValidatableObject. Validate first gathers the shared
 * EntityValidation results, then appends its own ID check, so callers receive one combined list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Common;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Models.IssueModels;
using Obverel.API.Data.Models.Infrastructure.Attributes;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.EntityValidation;
using System.Data.Entity.ModelConfiguration;
using Obverel.Resources.Globalization;

namespace Obverel.API.Data.Models.Models.NoteModels
{
    /// <summary>
    /// NoteMetadata has no members, so this attribute attaches no extra annotations to Note's
    /// properties.
    /// </summary>
    [MetadataType(typeof(NoteMetadata))]
    public class Note : Entity, IEntityCommon, IValidatableObject
    {
        #region Custom Property Implementations

        /// <summary>
        /// This has been added to satisfy the interface requirement
        /// </summary>
        [NotMapped]
        public int ID
        {
            // [NotMapped] keeps ID out of the table. Reading or writing ID goes straight to
            // NoteID, so both names always hold the same value.
            get
            {
                return this.NoteID;
            }
            set
            {
                this.NoteID = value;
            }
        }

        /// <summary>
        /// Add entity specific validations
        /// </summary>
        /// <param name="validationContext"></param>
        /// <returns></returns>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // ToList copies the shared results into a list so the ID check below can append to it.
            var results = EntityValidation<Note>.ValidateEntity(this).ToList();

            // ID reads NoteID, which the constructor leaves at 0, so a newly built Note fails here
            // until NoteID gets a positive value. For example, NoteID 7 passes, while 0 or -1 adds
            // the resource message.
            if (this.ID <= 0)
            {
                var ageResult = new ValidationResult(ApplicationResourceManager.GetResourceString(ApplicationResourceManager.ResourceString.IssueNoteRequired, ApplicationResourceManager.ApplicationResourceDeployment.API)); // Issue note required
                results.Add(ageResult);
            }

            return results;
        }
        #endregion

        public int IssueNbr { get; set; }
        public int NoteID { get; set; }
        public DateTime? NoteCreatedDate { get; set; }
        public string NoteText { get; set; }
        public bool? NotePrivate { get; set; }
        public bool? FirstNote { get; set; }
        public string DatabaseID { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? NoteModifiedDate { get; set; }
        public double? NoteTime { get; set; }
        public int? ContractID { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? StopDate { get; set; }
        public DateTime? StopTime { get; set; }
        public int? bill_ProductServiceID { get; set; }
        public double? bill_Quantity { get; set; }
        public int? bill_Status { get; set; }
        public int? bill_ParentNoteID { get; set; }
        public int? bill_InvoiceRef { get; set; }
        public bool IsRichText { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public Note()
        {
            // Initialize instance context variables
            this.NoteCreatedDate = DateTime.Now;
            // NoteCreatedDate, set just above, takes local time from DateTime.Now. The remaining
            // defaults start the note as public, as the first note and as plain text.
            this.NotePrivate = false;
            this.FirstNote = true;
            this.IsRichText = false;
        }
    }
}
