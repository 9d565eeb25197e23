/*
 * Holds the fixed placeholder strings for customizable label names, one public const per label.
 * Most keys follow the pattern custom.<entity>.label, with a .plural suffix for plural forms, and
 * custom.<entity>.udf.<kind>.<ordinal> for the user-defined text, list and date fields of
 * locations, organizations and users.
 */
namespace Obverel.Domain.Business.Translation
{
    /// <summary>
    /// Label tokens are surrounded by curly bracket '{}'. They stand for customized label names.
    /// </summary>
    public static class LabelTokens
    {
        /// <summary>
        /// Because these are const, their values are copied at compile time into any assembly that
        /// references them; after changing a value, rebuild those assemblies too, or they keep
        /// using the old text. Each value includes the surrounding braces.
        /// </summary>
        public const string Issue = "{custom.issue.label}";
        public const string IssuePlural = "{custom.issue.label.plural}";
        public const string IssueType = "{custom.issuetype.label}";
        public const string IssueTypePlural = "{custom.issuetype.label.plural}";
        public const string Asset = "{custom.asset.label}";
        public const string AssetPlural = "{custom.asset.label.plural}";
        public const string Billing = "{custom.billing.label}";
        /// <summary>
        /// Project and its plural both use the projects segment; the singular and plural differ
        /// only by the .plural suffix.
        /// </summary>
        public const string Project = "{custom.projects.label}";
        public const string ProjectsPlural = "{custom.projects.label.plural}";
        public const string ProjectCategory = "{custom.projectcategory.label}";
        public const string ProjectCategoryPlural = "{custom.projectcategory.label.plural}";
        public const string Location = "{custom.location.label}";
        public const string LocationUdfTextOne = "{custom.location.udf.text.one}";
        public const string LocationUdfTextTwo = "{custom.location.udf.text.two}";
        public const string LocationUdfTextThree = "{custom.location.udf.text.three}";
        public const string Subject = "{custom.subject.label}";
        public const string BrowserTitle = "{custom.browsertitle.label}";
        public const string CustomerId = "{custom.customerid.label}";
        /// <summary>
        /// This key keeps the mixed-case segment knowledgeBase; the other keys are lower case.
        /// </summary>
        public const string KnowledgeBase = "{custom.knowledgeBase.label}";
        public const string SpecialFunctionTable = "{custom.specialfunctiontable.label}";
        /// <summary>
        /// SpecialFunction1 to SpecialFunction5 put a digit directly after specialfunction in their
        /// keys, whereas the udf keys spell their ordinals as words.
        /// </summary>
        public const string SpecialFunction1 = "{custom.specialfunction1.label}";
        public const string SpecialFunction2 = "{custom.specialfunction2.label}";
        public const string SpecialFunction3 = "{custom.specialfunction3.label}";
        public const string SpecialFunction4 = "{custom.specialfunction4.label}";
        public const string SpecialFunction5 = "{custom.specialfunction5.label}";
        /// <summary>
        /// Locations and LocationsMenu are keys separate from Location; this plural form uses its
        /// own segment rather than the .plural suffix.
        /// </summary>
        public const string Locations = "{custom.locations.label}";
        public const string LocationsMenu = "{custom.locations.menu.label}";
        public const string Region = "{custom.region.label}";
        public const string Organization = "{custom.organization.label}";
        public const string OrganizationPlural = "{custom.organization.label.plural}";
        /// <summary>
        /// Organizations have five list, five text and two date user-defined fields, each with its
        /// own token.
        /// </summary>
        public const string OrganizationUdfListOne = "{custom.organization.udf.list.one}";
        public const string OrganizationUdfListTwo = "{custom.organization.udf.list.two}";
        public const string OrganizationUdfListThree = "{custom.organization.udf.list.three}";
        public const string OrganizationUdfListFour = "{custom.organization.udf.list.four}";
        public const string OrganizationUdfListFive = "{custom.organization.udf.list.five}";
        public const string OrganizationUdfTextOne = "{custom.organization.udf.text.one}";
        public const string OrganizationUdfTextTwo = "{custom.organization.udf.text.two}";
        public const string OrganizationUdfTextThree = "{custom.organization.udf.text.three}";
        public const string OrganizationUdfTextFour = "{custom.organization.udf.text.four}";
        public const string OrganizationUdfTextFive = "{custom.organization.udf.text.five}";
        public const string OrganizationUdfDateOne = "{custom.organization.udf.date.one}";
        public const string OrganizationUdfDateTwo = "{custom.organization.udf.date.two}";
        /// <summary>
        /// Users have three text fields, three list fields and a single date field, whose key
        /// carries no ordinal.
        /// </summary>
        public const string UserUdfTextOne = "{custom.user.udf.text.one}";
        public const string UserUdfTextTwo = "{custom.user.udf.text.two}";
        public const string UserUdfTextThree = "{custom.user.udf.text.three}";
        public const string UserUdfDate = "{custom.user.udf.date}";
        public const string UserUdfListOne = "{custom.user.udf.list.one}";
        public const string UserUdfListTwo = "{custom.user.udf.list.two}";
        public const string UserUdfListThree = "{custom.user.udf.list.three}";
        public const string Submitter = "{custom.submitter.label}";


    }
}
