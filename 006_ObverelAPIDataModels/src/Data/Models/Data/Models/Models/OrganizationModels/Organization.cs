/*
 * Defines the organization record as an Entity subclass, with address, contact, branding,
 * user-defined and audit fields. It also defines a create DTO that adds no members of its own and
 * takes every property from OrganizationDTOPropertiesBase. No table mapping is declared here. The
 * entity constructor sets the defaults, so a new object starts with InternalIssues false and
 * CreatedDate set to the local clock. Every other property stays null, or 0 for OrganizationID,
 * until a caller assigns it.
 */
using Obverel.API.Data.Models.Infrastructure;
using Obverel.DataModels.DTOs;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Obverel.API.Data.Models.Models.OrganizationModels
{
    /// <summary>
    /// An empty Namespace makes DataContractSerializer read and write this type's XML with no
    /// namespace, so incoming payloads must also use unqualified element names.
    /// </summary>
    [DataContract(Namespace = "")] 
    public class CreateOrganizationDTO:OrganizationDTOPropertiesBase
    {
        /// <summary>
        /// The empty constructor adds no state, so a new DTO holds only what its base class
        /// initialises.
        /// </summary>
        public CreateOrganizationDTO()
        {

        }
    }

    public class Organization:Entity
    {
        public int OrganizationID { get; set; }
        public string OrganizationName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Phone { get; set; }
        public string WebAddress { get; set; }
        public bool InternalIssues { get; set; }
        public string OrgUDef1 { get; set; }
        public string OrgUDef2 { get; set; }
        public string OrgUDef3 { get; set; }
        public string OrgUDef4 { get; set; }
        public string OrgUDef5 { get; set; }
        /// <summary>
        /// The five text, five integer and two date user-defined slots are independent and
        /// nullable, so any mix of them may be left unset.
        /// </summary>
        public int? OrgUDefID1 { get; set; }
        public int? OrgUDefID2 { get; set; }
        public int? OrgUDefID3 { get; set; }
        public int? OrgUDefID4 { get; set; }
        public int? OrgUDefID5 { get; set; }
        public DateTime? OrgUDefDate1 { get; set; }
        public DateTime? OrgUDefDate2 { get; set; }
        public string Note { get; set; }
        public string OrgContactPerson { get; set; }
        public string OrgEmail { get; set; }
        public string BillingReference { get; set; }
        public string TitleBarLogo { get; set; }
        public string TitleBarLogoLink { get; set; }
        public string LeftMenuLogo { get; set; }
        public string LeftMenuLogoLink { get; set; }
        public string SiteTitle { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string EmailFromName { get; set; }
        public string EmailFromAddress { get; set; }
        public string ObveRelUser { get; set; }
        public string SecondaryContactUser { get; set; }
        public string TertiaryContactUser { get; set; }

        public Organization()
        {
            InternalIssues = false;
            // DateTime.Now takes the server's local time, not UTC, and ModifiedDate is left null
            // until someone sets it.
            CreatedDate =DateTime.Now;
        }

    }

}
