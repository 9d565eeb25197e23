using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Dynamic;
using System.Linq;
using AutoMapper;
using System.Data;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.ComponentModel.DataAnnotations;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Validation;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Globals;
using Obverel.Resources.Globalization;
using Obverel.API.Data.Models.Infrastructure.Database;
using System.Diagnostics.CodeAnalysis;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Reflection;
using Obverel.BusinessLogic;

namespace Obverel.DataModels
{
    /// <summary>
    /// Provides a base-class that provides a rich utility framework for dealing with
    /// building relationships between various Obverel data models. These relationships
    /// may be, for example, <see cref="IEnumerable{TDataModel}"/>, <see cref="TDataModel"/>,
    /// etc.
    /// </summary>
    /// <typeparam name="TDataModel">
    /// Represents any reference type that has a public parameterless constructor and that stands as the data model.
    /// </typeparam>
    /// <typeparam name="TEntityModel"> 
    /// Represents any type whose class is <see cref="IObjectState"/> (via <see cref="Entity"/>-type constraint)
    /// and whose type stands in a one-to-one relationship with another type, which, in the parlance of this
    /// implementation, stands as TDataModel.
    /// </typeparam>
    /// <seealso cref="Entity"/>
    /// <seealso cref="IObjectState"/>
    /// 
    public abstract class DataModelBuilderBase<TDataModel, TEntityModel> : IDataModelBuilderAsync<TDataModel, TEntityModel>
        where TDataModel : class, new()
        where TEntityModel : Obverel.API.Data.Models.Infrastructure.Entity, Obverel.API.Data.Models.Infrastructure.Interfaces.IObjectState, new()
    {
        #region Constants

        // Existence result set indices
        protected const Int32 ExistenceResultSetIndexForIssuenumber = 0;
        /// <summary>
        /// Values 0 through 15 are row positions in the result set of the existence stored
        /// procedure. ValidateExistence reads rows only by these positions and never by
        /// ExistenceCheckDescription, so the procedure must return its rows in exactly this order.
        /// Changing a value here silently moves a flag onto another check.
        /// </summary>
        protected const Int32 ExistenceResultSetIndexForNoteid = 1;
        protected const Int32 ExistenceResultSetIndexForAttachmentid = 2;
        protected const Int32 ExistenceResultSetIndexForUserid = 3;
        protected const Int32 ExistenceResultSetIndexForUseridIsActive = 4;
        protected const Int32 ExistenceResultSetIndexForOrganizationid = 5;
        protected const Int32 ExistenceResultSetIndexForDepartmentid = 6;
        protected const Int32 ExistenceResultSetIndexForLocationid = 7;
        protected const Int32 ExistenceResultSetIndexForTimezoneid = 8;
        protected const Int32 ExistenceResultSetIndexForCreatedbyuserid = 9;
        protected const Int32 ExistenceResultSetIndexForCreatedbyuseridIsActive = 10;
        protected const Int32 ExistenceResultSetIndexForModifiedbyuserid = 11;
        protected const Int32 ExistenceResultSetIndexForModifiedbyuseridIsActive = 12;
        protected const Int32 ExistenceResultSetIndexForUsernumber = 13;
        protected const Int32 ExistenceResultSetIndexForUniqueUserid = 14;
        /// <summary>
        /// 15 is the highest index, so the procedure must return at least 16 rows. With fewer rows,
        /// ElementAt throws ArgumentOutOfRangeException while building the results.
        /// </summary>
        protected const Int32 ExistenceResultSetIndexForMenuitemID = 15;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="DataModelBuilderBase{TDataModel, TEntityModel}"/>
        /// class.
        /// </summary>
        /// <param name="dataModelBuilderDependencyContainer">
        /// An interface that implements <see cref="IDataModelBuilderDependencyContainer{TEntityModel}"/>-type service contract.
        /// </param>
        /// <param name="mapper">
        /// An interface that implements <see cref="IMapper"/>-type service contract.
        /// </param>
        protected DataModelBuilderBase(IDataModelBuilderDependencyContainer<TEntityModel> dataModelBuilderDependencyContainer, IMapper mapper)
        {
            // Both arguments are stored as given, with no null check here. A null container first
            // surfaces when Repository is read from it.
            DataModelBuilderDependencyContainer = dataModelBuilderDependencyContainer;
            Mapper = mapper;
        }

        #endregion

        #region Protected Fields

        protected readonly IDataModelBuilderDependencyContainer<TEntityModel> DataModelBuilderDependencyContainer;
        /// <summary>
        /// Within this class, Mapper is used only by CreateEntityModelFromDataModelAsync. The other
        /// mapping paths use DataModelMappingConfiguration.CurrentMapper.
        /// </summary>
        protected readonly IMapper Mapper;

        #endregion

        #region Protected Helpers

        /// <summary>
        /// Determines whether or not the specified for-testing text length is less than or equal to the 
        /// specified maximum allowable text length.
        /// <para />
        /// This helper allows for for-testing text to be passed as null, empty or whitespace
        /// and does not result in an exception being thrown.
        /// </summary>
        /// <param name="propertyValueToTest">
        /// A text-valued property to test to determine its length relative to a specified length defined by
        /// the
        /// <paramref name="maximumAllowableLength"/>.
        /// <para />
        /// This parameter can be passed as null, empty or whitespace.
        /// </param>
        /// <param name="maximumAllowableLength">
        /// A <see cref="System.Int32"/>-typeValue that represents the 
        /// maximum allowable length for a specified text-valued property.
        /// </param>
        /// <returns></returns>
        protected Boolean IsTextValueLessThanOrEqualToMaximumAllowableLength(String propertyValueToTest, Int32 maximumAllowableLength)
        {
            // A null value counts as length 0, and whitespace counts by its length. Examples:
            // ("abcd", 4) gives true, ("abcde", 4) gives false, (null, 0) gives true, and ("   ",
            // 2) gives false. A negative maximum rejects every value, null included.
            return (propertyValueToTest?.Length ?? 0) <= maximumAllowableLength;
        }

        /// <summary>
        /// Provides guidance to <see cref="GenerateValidationResultSetForDataModelValidation"/>.
        /// <para />
        /// Returns a new dictionary that holds the elements of <paramref name="originalServiceConsumerItemsDictionary"/>
        /// (treated as empty when null) together with a <see cref="KeyValuePair{TKey,TValue}"/> whose key is
        /// "ClassNameUnderValidation" and whose value is <paramref name="dataModelToValidateType"/>'s <see cref="Type.Name"/>;
        /// should the original dictionary already contain a "ClassNameUnderValidation" key, its value is kept.
        /// </summary>
        /// <param name="originalServiceConsumerItemsDictionary">
        /// </param>
        /// <param name="dataModelToValidateType">
        /// </param>
        private static IDictionary<object, object> EnsureThatServiceConsumerItemsDictionaryContainsClassNameUnderValidationElement(
            IDictionary<object, object> originalServiceConsumerItemsDictionary,
            Type dataModelToValidateType)
        {
            // The caller's entries come first in the concatenation, and GroupBy keeps source order
            // within each group, so First() picks the caller's value when keys clash. Example: for
            // a model of type OrderDto, a caller dictionary of {"ClassNameUnderValidation":
            // "Custom"} keeps "Custom", and a null dictionary yields only
            // {"ClassNameUnderValidation": "OrderDto"}. The result is a new Dictionary with the
            // default key comparer. The caller's dictionary is only read, never modified, and any
            // custom comparer it had is not carried over.
            return (originalServiceConsumerItemsDictionary ?? new Dictionary<object, Object> { })
                .Concat(new Dictionary<object, object>
                {
                    {
                        "ClassNameUnderValidation",
                        dataModelToValidateType.Name
                    }
                })
                .GroupBy(kvp => kvp.Key)
                .ToDictionary(
                    grouping => grouping.Key,
                    grouping => grouping.First().Value
                );
        }

        /// <summary>
        /// Facilitates the generation of a <see cref="IEnumerable{T}"/>-typed
        /// sequence of <see cref="ValidationResult"/>-typed elements that stand as
        /// the outcome of a proper invocation of <see cref="Validator"/>'s
        /// <see cref="Validator.TryValidateObject(Object, ValidationContext, ICollection{ValidationResult}, 
        /// Boolean)"/> method.
        /// <para />
        /// On behalf of this method's invocation, a new instance of <see cref="ValidationContext"/> 
        /// is initialized using the specified values for
        /// <paramref name="dataModelToValidate"/>,
        /// <paramref name="serviceProvider"/> and
        /// <paramref name="serviceConsumerItemsDictionary"/>;
        /// in order to provide the inputs required of <see cref="Validator"/>'s 
        /// <see cref="Validator.TryValidateObject(Object, ValidationContext, ICollection{ValidationResult}, 
        /// Boolean)"/> method. 
        /// Based upon the outcome of the
        /// just-referred-to <see cref="Validator"/>'s <see cref="Validator.TryValidateObject(Object, 
        /// ValidationContext, ICollection{ValidationResult}, Boolean)"/> method invocation, a sequence
        /// of <see cref="ValidationResult"/>-typed elements will be returned from this method; which,
        /// for a successful validation, will return the sequence to be empty; whereas for
        /// a validation attempt that resulted in one or more errors, will be some "n"-length collection
        /// of error <see cref="ValidationResult"/>-typed elements.
        /// </summary>
        /// <param name="dataModelToValidate">
        /// Represents the .NET instance upon which validation is to be applied.
        /// <para />
        /// This parameter must not be null.
        /// </param>
        /// <param name="serviceProvider">
        /// Represents an optional <see cref="IServiceProvider"/> instance that will be employed
        /// in an effort to service a validation request when invoking 
        /// <see cref="Validator.TryValidateObject(Object, ValidationContext, ICollection{ValidationResult}, 
        /// Boolean)"/>.
        /// <para />
        /// This parameter can be passed as null.
        /// </param>
        /// <param name="serviceConsumerItemsDictionary">
        /// Represents an optional <see cref="IDictionary{TKey,TValue}"/> instance that will be
        /// used to service data-requests that may be necessitated when invoking
        /// <see cref="Validator.TryValidateObject(Object, ValidationContext, ICollection{ValidationResult}, 
        /// Boolean)"/>.
        /// <para />
        /// A copy of this dictionary, extended by a "ClassNameUnderValidation" element, is handed to the validation context.
        /// <para />
        /// This parameter can be passed as null.
        /// </param>
        /// <param name="shouldValidateAllModelProperties">
        /// Represents a <see cref="Boolean"/> value that indicates whether or not a "light" versus "heavy" validation
        /// scenario should be employed during the validation process that is about to be initialized.
        /// <para />
        /// This parameter can be passed as indicated by its default value of true.
        /// </param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            Justification = "ParameterGuardType.IsNull before validation logic in invoking validator service contract."
        )]
        protected virtual IEnumerable<ValidationResult> GenerateValidationResultSetForDataModelValidation(
            Object dataModelToValidate,
            IServiceProvider serviceProvider = null,
            IDictionary<Object, Object> serviceConsumerItemsDictionary = null,
            Boolean shouldValidateAllModelProperties = true)
        {
            // A null model must be stopped here, because GetType() is called on it a few lines
            // below.
            Throw.IfIsNull(dataModelToValidate, $@"The {nameof(dataModelToValidate)} instance is null.");

            // Setup placeholder for any validation errors that may result from invoking the TryValidateObject method
            var validationResults = new List<ValidationResult> { };

            // Ensure that the items dictionary names the class of the model under validation
            serviceConsumerItemsDictionary = DataModelBuilderBase<TDataModel, TEntityModel>
                .EnsureThatServiceConsumerItemsDictionaryContainsClassNameUnderValidationElement(
                    serviceConsumerItemsDictionary, dataModelToValidate.GetType());

            // Generate the validation context that will be used to test that the in-hand dataModelToValidate stands
            // validated (by leveraging the Validator class)
            var validationContext = new ValidationContext(dataModelToValidate, serviceProvider, serviceConsumerItemsDictionary);

            // Run validation logic via the TryValidateObject method invocation and test the resulting Boolean
            // outcome from the invocation to determine if all validators returned a value of true;
            // if true, return an empty sequence; otherwise, return the collection of errors resulting
            // from the invoked TryValidateObject method
            if (Validator.TryValidateObject(
                dataModelToValidate,
                validationContext,
                validationResults,
                shouldValidateAllModelProperties))
            {
                return Enumerable.Empty<ValidationResult>();
            }
            else
            {
                // TryValidateObject returns true only when it added no result, so the list would
                // be empty on success anyway. On failure the list itself is returned. When
                // shouldValidateAllModelProperties is false, only [Required] attributes on
                // properties are checked.
                return validationResults;
            }
        }

        /// <summary>
        /// Facilitates validation on a non-specific <paramref name="dataModel"/> instance according to its 
        /// <see cref="System.ComponentModel.DataAnnotations"/>.
        /// <para />
        /// This method will invoke the <see cref="ValidationContext"/> class
        /// on behalf of its <see cref="Validator"/> type to validate an in-hand data-model instance, whose class belongs
        /// to a type-hierarchy that is rooted by a common <see cref="DTOs.DTOBase"/> base-type, against the data annotation
        /// artifacts that decorate that in-hand data-model instance.
        /// <para/>
        /// Consumers of this method should be apprised that the <see cref="ValidationContext"/> instance used by this method is
        /// unconditional with respect to a non-<see cref="IServiceProvider"/> and a non-<see cref="IDictionary{TKey,TValue}"/>,
        /// whose TKey must be an <see cref="Object"/>; on behalf of this implementation, these items can be thought to be "don't-care"
        /// service consumers, whereby these are the items that would normally be employed when a .NET type is decorated with
        /// instances of a type whose class is <see cref="ValidationAttribute"/>; however, that is not the case in this
        /// instance...!
        /// </summary>
        /// <param name="dataModel">
        /// A <typeparamref name="TAnyDTO"/> instance.
        /// </param>
        /// <param name="validationResults">
        /// A <see cref="DTOValidationResults"/> instance whose <see cref="DTOValidationResults.ValidationResults"/>
        /// property receives one entry for each constraint violation encountered during the outcome from a
        /// proper invocation of the <see cref="Validator"/>'s <see cref="Validator.TryValidateObject(Object, ValidationContext,
        /// ICollection{ValidationResult}, Boolean)"/> method.
        /// </param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            Justification = "ParameterGuardType.IsNull before validation logic invocation."
        )]
        protected virtual void ValidateObject<TAnyDTO>(TAnyDTO dataModel,
            Domain.Common.Validation.DTOValidationResults validationResults)
            where TAnyDTO : DTOs.DTOBase
        {
            // Setup the validation context on behalf of the incoming dataModel, to specify that validation is sought
            // on behalf of a TAnyDTO-typed instance
            ValidationContext context = new ValidationContext(dataModel);

            // Validate the in-hand dataModel instance
            ICollection<ValidationResult> results = new List<ValidationResult>();
            // Unlike GenerateValidationResultSetForDataModelValidation, this context has no
            // service provider and no items. Attributes that read ValidationContext.Items see an
            // empty dictionary without ClassNameUnderValidation. The ValidationContext constructor
            // above throws ArgumentNullException for a null dataModel. Passing true checks every
            // attribute type, not only [Required].
            if (!Validator.TryValidateObject(dataModel, context, results, true))
            {
                // Only ErrorMessage is copied; the MemberNames of each ValidationResult are not
                // carried over, so the entry names the property only if the message does. The
                // index argument is not used.
                results.ForEachIfNonEmpty((element, index) =>
                {
                    validationResults.ValidationResults.Add(
                        new DTOValidationResult
                        {
                            Category = DTOValidationResult.Categories.CustomError,
                            Message = element.ErrorMessage,
                            Severity = DTOValidationResult.Severities.Error
                        }
                    );
                });
            }
        }

        /// <summary>
        /// Validates a single property of <paramref name="dataModel"/> by means of <paramref name="propertyValidator"/>;
        /// on failure, an error is added whose message parameters are <paramref name="propertyName"/> and the
        /// name of <typeparamref name="TAnyDTO"/>.
        /// </summary>
        /// <param name="propertyValidator">
        /// A predicate property validator to test a given <typeparamref name="TAnyDTO"/> instance to see
        /// if it returns 'true' when an intended property is tested for a set-condition.
        /// </param>
        /// <param name="validationResults">
        /// A <see cref="DTOValidationResults"/> instance whose <see cref="DTOValidationResults.ValidationResults"/>
        /// property receives an error entry when the validation fails.
        /// </param>
        /// <param name="resourceStringID">
        /// One of the enumerable values of type <see cref="ApplicationResourceManager.ResourceString"/> article which represents a culture-specific
        /// message format string.
        /// <para/>
        /// Literally, this parameter represents a resource ID that the subject resource string uses a culture-specific as well
        /// as a placeholder format string
        /// <see cref="string.Format(string, object[])"/>-style to account for any number of runtime interpolation.
        /// </param>
        /// <param name="propertyName">
        /// Literally, the name of the property that is known to not have a value.
        /// <para/>
        /// Ideally, this parameter is meant to be used as suggested by the caller method's placement of the 
        /// <see cref="nameof"/> operator.
        /// <para/>
        /// For example, if passing the property for a decorated InformationId, this rendition of this parameter
        /// should be typed as
        /// `<code>nameof(InformationId)</code>`.
        /// </param>
        protected virtual Boolean ValidateProperty<TAnyDTO>(TAnyDTO dataModel, Func<TAnyDTO, Boolean> propertyValidator,
            Domain.Common.Validation.DTOValidationResults validationResults, ApplicationResourceManager.ResourceString resourceStringID, String propertyName)
            where TAnyDTO : DTOs.DTOBase
        {
            // Invoke the params-based ValidateProperty overload with the property name and the DTO's class name
            return ValidateProperty(dataModel, propertyValidator, validationResults,
                resourceStringID, propertyName, typeof(TAnyDTO).Name);
        }

        /// <summary>
        /// Validates a single property of <paramref name="dataModel"/> by means of <paramref name="propertyValidator"/>;
        /// a null <paramref name="dataModel"/> is treated as a failed validation.
        /// </summary>
        /// <param name="propertyValidator">
        /// A predicate property validator to test a given <typeparamref name="TAnyDTO"/> instance to see
        /// if it returns 'true' when an intended property is tested for a set-condition.
        /// </param>
        /// <param name="validationResults">
        /// A <see cref="DTOValidationResults"/> instance whose <see cref="DTOValidationResults.ValidationResults"/>
        /// property receives an error entry when the validation fails.
        /// </param>
        /// <param name="resourceStringID">
        /// One of the enumerable values of type <see cref="ApplicationResourceManager.ResourceString"/> article which represents a culture-specific
        /// message format string.
        /// <para/>
        /// Literally, this parameter represents a resource ID that the subject resource string uses a culture-specific as well
        /// as a placeholder format string
        /// <see cref="string.Format(string, object[])"/>-style to account for any number of runtime interpolation.
        /// </param>
        /// <param name="parameters">
        /// The values to be interpolated into the message format string identified by <paramref name="resourceStringID"/>.
        /// </param>
        protected virtual Boolean ValidateProperty<TAnyDTO>(TAnyDTO dataModel, Func<TAnyDTO, Boolean> propertyValidator,
            DTOValidationResults validationResults, ApplicationResourceManager.ResourceString resourceStringID, params String[] parameters)
            where TAnyDTO : DTOs.DTOBase
        {
            // Test that the in-hand dataModel value is not null and satisfies the property validator
            var propertyValidationOutcome = dataModel != null && propertyValidator(dataModel);

            // If the validation failed, add an error validation result
            if (!propertyValidationOutcome)
            {
                // When reached through the propertyName overload, parameters is {propertyName,
                // typeof(TAnyDTO).Name}, so the message format uses {0} for the property and {1}
                // for the DTO class. Example: a check on OrganizationID of an IssueDto yields
                // {"OrganizationID", "IssueDto"}. A caller who passes exactly one string binds to
                // that overload, not to this one, and so always gets the class name appended.
                validationResults.ValidationResults.Add(
                    new DTOValidationResult(
                        DTOValidationResult.Categories.CustomError, DTOValidationResult.Severities.Error,
                        resourceStringID, parameters
                    )
                );
            }

            // A null model short-circuits, so the validator is never called with null and needs no
            // null check of its own. A null model still counts as a failure and adds the same
            // error. The outcome is returned so that callers can skip later checks.
            return propertyValidationOutcome;
        }

        /// <summary>
        /// Asynchronously validates a single property of <paramref name="dataModel"/> by means of <paramref name="propertyValidator"/>;
        /// a null <paramref name="dataModel"/> is treated as a failed validation.
        /// </summary>
        /// <param name="propertyValidator">
        /// An asynchronous predicate property validator to test a given <typeparamref name="TAnyDTO"/> instance to see
        /// if it returns 'true' when an intended property is tested for a set-condition.
        /// </param>
        /// <param name="validationResults">
        /// A <see cref="DTOValidationResults"/> instance whose <see cref="DTOValidationResults.ValidationResults"/>
        /// property receives an error entry when the validation fails.
        /// </param>
        /// <param name="resourceStringID">
        /// One of the enumerable values of type <see cref="ApplicationResourceManager.ResourceString"/> article which represents a culture-specific
        /// message format string.
        /// <para/>
        /// Literally, this parameter represents a resource ID that the subject resource string uses a culture-specific as well
        /// as a placeholder format string
        /// <see cref="string.Format(string, object[])"/>-style to account for any number of runtime interpolation.
        /// </param>
        /// <param name="parameters">
        /// The values to be interpolated into the message format string identified by <paramref name="resourceStringID"/>.
        /// </param>
        protected virtual async Task<Boolean> ValidatePropertyAsync<TAnyDTO>(TAnyDTO dataModel, Func<TAnyDTO,
            Task<Boolean>> propertyValidator, Domain.Common.Validation.DTOValidationResults validationResults,
            ApplicationResourceManager.ResourceString resourceStringID, params String[] parameters)
            where TAnyDTO : DTOs.DTOBase
        {
            // Test the in-hand dataModel value to determine if it is not null
            var propertyValidationOutcome = dataModel != null;

            // The same null rule applies as in the synchronous overload. The validator is awaited
            // only for a non-null model, and the error is added only after that await completes.
            if (propertyValidationOutcome)
            {
                propertyValidationOutcome = await propertyValidator(dataModel);
            }

            // If the validation failed, add an error validation result
            if (!propertyValidationOutcome)
            {
                validationResults.ValidationResults.Add(
                    new DTOValidationResult(
                        DTOValidationResult.Categories.CustomError, DTOValidationResult.Severities.Error,
                        resourceStringID, parameters
                    )
                );
            }

            return propertyValidationOutcome;
        }

        /// <summary>
        /// Represents the results returned from <see cref="ValidateExistence(EntityExistenceCheckParametersModel)"/>.
        /// </summary>
        protected class EntityExistenceCheckResults
        {
            public Boolean DoesIssueNumberExist { get; set; } // ExistenceResultSetIndexForIssuenumber = 0
            public Boolean DoesNoteIDExist { get; set; } // ExistenceResultSetIndexForNoteid = 1
            public Boolean DoesAttachmentIDExist { get; set; } // ExistenceResultSetIndexForAttachmentid = 2
            /// <summary>
            /// The properties are listed out of index order. ValidateExistence assigns each one by
            /// name, and the trailing comments give the row index each one reads.
            /// </summary>
            public Boolean DoesMenuItemIDExist { get; set; } // ExistenceResultSetIndexForMenuitemID = 15
            public Boolean DoesUserIDExist { get; set; } // ExistenceResultSetIndexForUserid = 3
            public Boolean DoesUserNumberExist { get; set; } // ExistenceResultSetIndexForUsernumber = 13
            public Boolean DoesUserIDExistForDifferentUserNumber { get; set; } // ExistenceResultSetIndexForUniqueUserid = 14
            public Boolean IsUserIDActive { get; set; } // ExistenceResultSetIndexForUseridIsActive = 4
            public Boolean DoesOrganizationIDExist { get; set; } // ExistenceResultSetIndexForOrganizationid = 5
            public Boolean DoesDepartmentIDExist { get; set; } // ExistenceResultSetIndexForDepartmentid = 6
            public Boolean DoesLocationIDExist { get; set; } // ExistenceResultSetIndexForLocationid = 7
            public Boolean DoesTimeZoneIDExist { get; set; } // ExistenceResultSetIndexForTimezoneid = 8
            public Boolean DoesCreatedByUserIDExist { get; set; } // ExistenceResultSetIndexForCreatedbyuserid = 9
            public Boolean IsCreatedByUserIDActive { get; set; } // ExistenceResultSetIndexForCreatedbyuseridIsActive = 10
            public Boolean DoesModifiedByUserIDExist { get; set; } // ExistenceResultSetIndexForModifiedbyuserid = 11
            public Boolean IsModifiedByUserIDActive { get; set; } // ExistenceResultSetIndexForModifiedbyuseridIsActive = 12
        }

        /// <summary>
        /// Represents the result set model used with <see cref="ValidateExistence(EntityExistenceCheckParametersModel)"/>.
        /// </summary>
        protected class EntityExistenceResultSetModel
        {
            public String ExistenceCheckDescription { get; set; }
            /// <summary>
            /// In ValidateExistence, only the value 1 counts as true; 0, 2 or any other value maps
            /// to false. ExistenceCheckDescription is not read there, because rows are matched by
            /// position alone.
            /// </summary>
            public Int32 DoesExists { get; set; }
        }

        /// <summary>
        /// Represents the parameter model to be used with the
        /// <see cref="ValidateExistence(EntityExistenceCheckParametersModel)"/> method.
        /// </summary>
        protected class EntityExistenceCheckParametersModel
        {
            /// <summary>
            /// Every property is optional. A null value reaches the stored procedure as
            /// DBNull.Value, and each property name doubles as the procedure's parameter name.
            /// </summary>
            public Int32? IssueNumber { get; set; }
            public Int32? NoteID { get; set; }
            public Int32? AttachmentID { get; set; }
            public Int32? MenuItemID { get; set; }
            public String UserID { get; set; }
            public Int32? UserNumber { get; set; }
            public Boolean? IsUserIDActive { get; set; }
            public Int32? OrganizationID { get; set; }
            public Int32? DepartmentID { get; set; }
            public String LocationID { get; set; }
            public Int32? TimeZoneID { get; set; }
            public String CreatedByUserID { get; set; }
            public Boolean? IsCreatedByUserIDActive { get; set; }
            public String ModifiedByUserID { get; set; }
            public Boolean? IsModifiedByUserIDActive { get; set; }
        }

        // StaticReflection member payload instances used in ValidateExistence
        private static readonly String _entityExistenceCheckParametersModelIssueNumberPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.IssueNumber);
        /// <summary>
        /// Each of these fields holds the literal property name, and ValidateExistence sends these
        /// names as the stored procedure's parameter names. Renaming a property of
        /// EntityExistenceCheckParametersModel therefore also renames the parameter sent to the
        /// database. As static fields of a generic class, they are computed once for each closed
        /// TDataModel/TEntityModel pair.
        /// </summary>
        private static readonly String _entityExistenceCheckParametersModelNoteIDPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.NoteID);
        private static readonly String _entityExistenceCheckParametersModelAttachmentIDPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.AttachmentID);
        private static readonly String _entityExistenceCheckParametersModelUserIDPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.UserID);
        private static readonly String _entityExistenceCheckParametersModelIsUserIDActivePropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.IsUserIDActive);
        private static readonly String _entityExistenceCheckParametersModelOrganizationIDPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.OrganizationID);
        private static readonly String _entityExistenceCheckParametersModelDepartmentIDPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.DepartmentID);
        private static readonly String _entityExistenceCheckParametersModelLocationIDPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.LocationID);
        private static readonly String _entityExistenceCheckParametersModelTimeZoneIDPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.TimeZoneID);
        private static readonly String _entityExistenceCheckParametersModelMenuItemIDPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.MenuItemID);
        private static readonly String _entityExistenceCheckParametersModelCreatedByUserIDPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.CreatedByUserID);
        private static readonly String _entityExistenceCheckParametersModelIsCreatedByUserIDActivePropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.IsCreatedByUserIDActive);
        private static readonly String _entityExistenceCheckParametersModelModifiedByUserIDPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.ModifiedByUserID);
        private static readonly String _entityExistenceCheckParametersModelIsModifiedByUserIDActivePropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.IsModifiedByUserIDActive);
        private static readonly String _entityExistenceCheckParametersModelUserNumberPropertyName =
            StaticReflection.GetMemberName<EntityExistenceCheckParametersModel>(x => x.UserNumber);

        /// <summary>
        /// Provides a facility to ensure that a database entity row depends upon another database entity row.
        /// The two database entities may or may not store data in the same database table.
        /// <para/>
        /// For example:
        /// (1) in the issue table inserting a new-issue depends upon the existence of the organization-id
        /// entry in the organization table
        /// AND 
        /// (2) the createdbyuserid-column in the issue table depends upon the existence
        /// of the userid-column in the user table
        /// <para/>
        /// Normally, in an Entity Framework deployment, we would expect to see this work performed at the
        /// LINQ-level; however, in this particular instance, the validation work in question is performed by
        /// a single stored procedure whose result set holds one existence flag per check.
        /// </summary>
        protected virtual async Task<EntityExistenceCheckResults> ValidateExistence(EntityExistenceCheckParametersModel parameters)
        {
            //  Setup a constant Repository UnitOfWorkOptions instanced with the following options:
            //  a.  Do not entangle this unit-of-work (this context) with any others that may be in-flight (i.e. unilaterally stipulate Independent);
            //      this means even if TransactionScope is used in a broader-scope, those enlisting will not enlist with this work, and this 
            //      work will not enlist with other work in progress...!
            //  b.  Do not apply any IsolationLevel (this means that all database activity that occurs in the stored procedure that will
            //      be invoked next will occur purely per the database's configuration; i.e. not overriden in code against the database
            //      configuration settings)
            var unitOfWorkOptions = Obverel.API.Data.Models.Repository.UnitOfWorkOptions.Create(
                Obverel.API.Data.Models.Repository.UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.AlwaysNew,
                IsolationLevel.Unspecified);
            var repository = this.DataModelBuilderDependencyContainer.Repository;
            var storedProcedureName = CommonSettings.Default.ValidateExistenceOfEntitiesStoredProcedureName;
            // The string-valued properties are cast to Object before ?? because string and DBNull
            // have no common type the operator could return. A null string therefore reaches the
            // procedure as DBNull.Value. All 15 keys are always present in the dictionary, whether
            // or not a given check is wanted.
            var storedProcedureParameters = new Dictionary<String, Object>
            {
                // NOTE : These names must match the associated parameter names as defined in the stored procedure
                {_entityExistenceCheckParametersModelIssueNumberPropertyName,parameters.IssueNumber.ValueOrDBNull()},
                {_entityExistenceCheckParametersModelNoteIDPropertyName,parameters.NoteID.ValueOrDBNull()},
                {_entityExistenceCheckParametersModelAttachmentIDPropertyName,parameters.AttachmentID.ValueOrDBNull()},
                {_entityExistenceCheckParametersModelUserIDPropertyName,(Object)parameters.UserID??DBNull.Value},
                {_entityExistenceCheckParametersModelIsUserIDActivePropertyName,parameters.IsUserIDActive.ValueOrDBNull()},
                {_entityExistenceCheckParametersModelOrganizationIDPropertyName,parameters.OrganizationID.ValueOrDBNull()},
                {_entityExistenceCheckParametersModelDepartmentIDPropertyName,parameters.DepartmentID.ValueOrDBNull()},
                {_entityExistenceCheckParametersModelLocationIDPropertyName,(Object)parameters.LocationID??DBNull.Value},
                {_entityExistenceCheckParametersModelTimeZoneIDPropertyName,parameters.TimeZoneID.ValueOrDBNull()},
                {_entityExistenceCheckParametersModelMenuItemIDPropertyName,parameters.MenuItemID.ValueOrDBNull()},
                {_entityExistenceCheckParametersModelCreatedByUserIDPropertyName,(Object)parameters.CreatedByUserID ?? DBNull.Value},
                {_entityExistenceCheckParametersModelIsCreatedByUserIDActivePropertyName,parameters.IsCreatedByUserIDActive.ValueOrDBNull()},
                {_entityExistenceCheckParametersModelModifiedByUserIDPropertyName,(Object)parameters.ModifiedByUserID ?? DBNull.Value},
                {_entityExistenceCheckParametersModelIsModifiedByUserIDActivePropertyName,parameters.IsModifiedByUserIDActive.ValueOrDBNull()},
                {_entityExistenceCheckParametersModelUserNumberPropertyName,parameters.UserNumber.ValueOrDBNull()}
            };

            // Each flag reads the row at its constant's position, and it is true only when
            // DoesExists is exactly 1. Every one of the 16 rows is read on every call, even for
            // checks whose parameter was null.
            StoredProcedureExecutionResults<EntityExistenceResultSetModel> model =
                await repository.ExecuteStoredProcedureAsync<EntityExistenceResultSetModel>(
                    storedProcedureName, storedProcedureParameters, unitOfWorkOptions);

            // Return the entity existence check results to the caller
            return new EntityExistenceCheckResults
            {
                DoesIssueNumberExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForIssuenumber).DoesExists == 1,
                DoesNoteIDExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForNoteid).DoesExists == 1,
                DoesAttachmentIDExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForAttachmentid).DoesExists == 1,
                DoesUserIDExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForUserid).DoesExists == 1,
                DoesUserNumberExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForUsernumber).DoesExists == 1,
                DoesUserIDExistForDifferentUserNumber = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForUniqueUserid).DoesExists == 1,
                IsUserIDActive = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForUseridIsActive).DoesExists == 1,
                DoesOrganizationIDExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForOrganizationid).DoesExists == 1,
                DoesDepartmentIDExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForDepartmentid).DoesExists == 1,
                DoesLocationIDExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForLocationid).DoesExists == 1,
                DoesTimeZoneIDExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForTimezoneid).DoesExists == 1,
                DoesCreatedByUserIDExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForCreatedbyuserid).DoesExists == 1,
                IsCreatedByUserIDActive = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForCreatedbyuseridIsActive).DoesExists == 1,
                DoesModifiedByUserIDExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForModifiedbyuserid).DoesExists == 1,
                IsModifiedByUserIDActive = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForModifiedbyuseridIsActive).DoesExists == 1,
                DoesMenuItemIDExist = model.Results.ElementAt(DataModelBuilderBase<TDataModel, TEntityModel>.ExistenceResultSetIndexForMenuitemID).DoesExists == 1
            };
        }

        /// <summary>
        /// Runs the named procedure in a unit of work of its own and turns its result rows into
        /// errors on validationResults. A row produces an error only when its ValidationResult text
        /// parses as an ApplicationResourceManager.ResourceString; all other rows are dropped with
        /// no trace. The keys of validationStoredProcedureParameters are passed on as given, so
        /// they must match the procedure's parameter names.
        /// </summary>
        protected virtual async Task ExecuteValidationStoredProcedure(String storedProcedureName, Dictionary<String, Object> validationStoredProcedureParameters,
            DTOValidationResults validationResults)
        {
            // Same enlistment and isolation options as in ValidateExistence.
            var unitOfWorkOptions = Obverel.API.Data.Models.Repository.UnitOfWorkOptions.Create(
                Obverel.API.Data.Models.Repository.UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.AlwaysNew,
                IsolationLevel.Unspecified);

            Obverel.API.Data.Models.Infrastructure.Database.StoredProcedureExecutionResults<Obverel.Domain.Common.Validation.DatabaseValidationResult> result =
                await this.DataModelBuilderDependencyContainer.Repository.ExecuteStoredProcedureAsync<Obverel.Domain.Common.Validation.DatabaseValidationResult>(
                    storedProcedureName, validationStoredProcedureParameters, unitOfWorkOptions);

            // In the event that the stored procedure returned any validation errors, apply those
            // to the consuming procedure's validation result set
            if (!result.Results.IsNullOrEmpty())
            {
                // Enum.TryParse is case-sensitive here. It also accepts a numeric string, which
                // parses even when no member has that value. A null ValidationResult fails to
                // parse and is skipped. The index argument is not used.
                result.Results.ForEachWithIndex((validationError, index) =>
                {
                    // If the stored procedure validation result value is a member of the ResourceString enum, add the validation error
                    // together with the verbose message from the resource file; otherwise, the validation error is ignored
                    if (Enum.TryParse(validationError.ValidationResult, out ApplicationResourceManager.ResourceString validationResultEnumValue))
                    {
                        // The format arguments are, in order: {0} the row's Value (null or empty
                        // becomes empty), {1} its Name, {2} the ValidationResult text, and {3} the
                        // entity type name. Example: a row with a null Value and a Name of
                        // "DepartmentID" yields {"", "DepartmentID", <parsed text>,
                        // typeof(TEntityModel).Name}. The category here is None, whereas the
                        // attribute and property checks in this class use CustomError.
                        validationResults.ValidationResults.Add(
                            new DTOValidationResult(
                                DTOValidationResult.Categories.None,
                                DTOValidationResult.Severities.Error,
                                validationResultEnumValue,
                                new[] { string.IsNullOrEmpty(validationError.Value) ? string.Empty : validationError.Value, validationError.Name, validationError.ValidationResult ?? string.Empty, typeof(TEntityModel).Name}
                            )
                        );
                    }
                });
            }
        }

        /// <summary>
        /// Validates the specified <paramref name="dtoBase"/> instance by delegating to
        /// <see cref="ValidateDataModelAsync(Object, Globals.ValidationContext)"/>.
        /// </summary>
        /// <param name="dtoBase">
        /// A <see cref="DTOs.DTOBase"/> instance to validate.
        /// </param>
        /// <param name="validationContext">
        /// A <see cref="Globals.ValidationContext"/> value that identifies the context in which the validation takes place.
        /// </param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            Justification = "ParameterGuardType.IsNull before validation logic invocation."
        )]
        public virtual Task<DTOValidationResults> ValidateDataModelAsync(DTOs.DTOBase dtoBase, Globals.ValidationContext validationContext)
        {
            // The cast to Object makes overload resolution bind to the Object overload. Without
            // it, this call would pick this same method again and recurse until the stack
            // overflows. The Object overload skips any candidate whose first parameter is DTOBase,
            // so it never dispatches back here.
            return ValidateDataModelAsync((object)dtoBase, validationContext);
        }

        #endregion

        #region Implementation of IDataModelBuilderAsync<TDataModel,TEntityModel>

        /// <summary>
        /// Asynchronously builds (out) a <see cref="TDataModel"/> instance from the
        /// specified <paramref name="entityModel"/> instance.
        /// <para />
        /// Consumers of this method may consume the <paramref name="canRebuild"/> parameter
        /// to cause the <see cref="TDataModel"/>-typed return instance to be rebuilt by
        /// <see cref="RebuildAsync(Object, Object)"/>.
        /// </summary>
        /// <param name="entityModel">A <typeparamref name="TEntityModel"/> instance that is the basis from which the data model instance shall be built.</param>
        /// <param name="canRebuild">A <see cref="Boolean"/> value that informs this process whether the data model concerned should be rebuilt; true, indicates as much.</param>
        /// <param name="rebuildParameters">An instance whose values may be consumed by implementation to guide the rebuild process.</param>
        /// <returns>
        /// A <see cref="TDataModel"/> instance built from the specified
        /// <paramref name="entityModel"/> instance.
        /// </returns>
        public virtual async Task<TDataModel> CreateDataModelFromEntityModelAsync(TEntityModel entityModel, Boolean canRebuild = false, dynamic rebuildParameters = null)
        {
            // TDataModel is constrained to a class, so the default is null. A null entity skips
            // mapping, and with canRebuild set RebuildAsync then receives null. Because
            // rebuildParameters is dynamic, the RebuildAsync call binds at run time, and its
            // result is converted to TDataModel at run time. An override that returns anything
            // other than a TDataModel or null fails at that assignment.
            TDataModel dataModel = default(TDataModel);

            // Entity-to-data mapping goes through the static
            // DataModelMappingConfiguration.CurrentMapper, not the injected Mapper field that
            // CreateEntityModelFromDataModelAsync uses for the opposite direction.
            if (entityModel != null)
            {
                // Wire this instance to the specified entity using the mapper
                dataModel = DataModelMappingConfiguration.CurrentMapper.Map<TDataModel>(entityModel);
            }

            // If rebuildable ...
            if (canRebuild)
            {
                // Rebuild the data-model using rebuild parameters that were specified, if any were specified
                dataModel = await this.RebuildAsync(dataModel, rebuildParameters);
            }

            // Return converted model to the caller
            return dataModel;
        }

        /// <summary>
        /// Asynchronously builds (out) a collection of <see cref="IEnumerable{TDataModel}"/> instances from the
        /// specified sequence of <paramref name="entityModels"/>.
        /// <para />
        /// Consumers of this method may consume the <paramref name="canRebuild"/> parameter
        /// to cause each of the returned data models to be rebuilt by
        /// <see cref="RebuildAsync(Object, Object)"/>.
        /// </summary>
        /// <param name="entityModels">A sequence of <typeparamref name="TEntityModel"/> instances that are the basis from which new/inscope data model instance shall be built.</param>
        /// <param name="canRebuild">A <see cref="Boolean"/> value that informs this process whether each of the data models should be rebuilt; true, indicates as much.</param>
        /// <param name="rebuildParameters">An instance whose values may be consumed by implementation to guide the rebuild process.</param>
        /// <param name="canRebuildConcurrently">A <see cref="System.Boolean"/> value that indicates whether or not the rebuild process can be performed on a concurrent basis.</param>
        /// <returns>
        /// A collection of <see cref="TDataModel"/> instances built from the
        /// specified <paramref name="entityModels"/> instance.
        /// </returns>
        public virtual async Task<IEnumerable<TDataModel>> CreateDataModelsFromEntityModelsAsync(IEnumerable<TEntityModel> entityModels, Boolean canRebuild = false, dynamic rebuildParameters = null, Boolean canRebuildConcurrently = false)
        {
            // A null input yields null, not an empty sequence. An empty input maps to an empty
            // list, and no rebuild runs for it.
            IEnumerable<TDataModel> dataModels = null;

            if (entityModels != null)
            {
                // Wire this instance to the collection specified entity using the mapper
                dataModels = DataModelMappingConfiguration.CurrentMapper.Map<IEnumerable<TEntityModel>, List<TDataModel>>(entityModels);
            }

            // If rebuildable ...
            if (canRebuild && dataModels != null)
            {
                // Both branches discard the value that RebuildAsync returns. A rebuild therefore
                // affects the returned list only by changing each instance in place; a different
                // object returned by an override is dropped, unlike in
                // CreateDataModelFromEntityModelAsync. dataModels is the List built by the mapper,
                // so the instances passed to RebuildAsync are the ones returned. With
                // canRebuildConcurrently, every RebuildAsync call is started before any is
                // awaited, so overrides may run overlapped.
                if (canRebuildConcurrently)
                {
                    await Task.WhenAll(dataModels.Select(dataModel => this.RebuildAsync(dataModel, rebuildParameters) as Task<Object>));
                }
                else
                {
                    // Each rebuild is awaited before the next one starts, in list order.
                    foreach (TDataModel dataModel in dataModels)
                    {
                        await this.RebuildAsync(dataModel, rebuildParameters);
                    }
                }
            }

            // Return converted collection of data models to the caller
            return dataModels;
        }

        /// <summary>
        /// Asynchronously builds (out) a <see cref="TEntityModel"/> instance from the specified
        /// <paramref name="dataModel"/> instance.
        /// </summary>
        /// <param name="dataModel">A data model instance that is the basis from which new/inscope entity model instance shall be built.</param>
        /// <param name="canRebuild">A <see cref="Boolean"/> value that informs this process whether the data model concerned should be rebuilt before it is mapped; true, indicates as much.</param>
        /// <param name="rebuildParameters">An instance whose values may be consumed by implementation to guide the rebuild process.</param>
        /// <returns>
        /// A <see cref="TEntityModel"/> instance built from the specified <paramref name="dataModel"/> instance.
        /// </returns>
        public virtual async Task<TEntityModel> CreateEntityModelFromDataModelAsync(dynamic dataModel, Boolean canRebuild = false, dynamic rebuildParameters = null)
        {
            // The rebuild runs before the null check. A rebuild may therefore supply a model for a
            // null input, or it may return null, in which case null is returned. dataModel is
            // dynamic, so the Mapper.Map call is bound against the runtime type of the value.
            TEntityModel entityModel = default(TEntityModel);

            // If rebuildable ...
            if (canRebuild)
            {
                // Rebuild the data-model using rebuild parameters that were specified, if any were specified
                dataModel = await this.RebuildAsync(dataModel, rebuildParameters);
            }

            if (dataModel != null)
            {
                // Wire this instance to the specified entity using the mapper
                entityModel = this.Mapper.Map<TEntityModel>(dataModel);
            }

            // Return converted model to the caller
            return entityModel;
        }

        /// <summary>
        /// Validates an in-hand data model to determine if all its 
        /// <see cref="System.ComponentModel.DataAnnotations"/> properties are compliant
        /// with underlying class implementation's member constraints.
        /// <para />
        /// Consumers of this method should expect that any failures that result from data-annotation violations
        /// are returned to consumer's through the <see cref="DTOValidationResults"/> returned from this method.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="validationContext"></param>
        /// <returns></returns>
        public virtual Task<DTOValidationResults> ValidateDataModelAsync(Object model, Globals.ValidationContext validationContext)
        {
            // Dispatch to the builder's own validator for its DTO type: ValidateDataModelAsync(<DTO base>, ValidationContext)
            System.Reflection.MethodInfo typedValidator = GetType().GetMethods().FirstOrDefault(method => method.Name == nameof(ValidateDataModelAsync)
                && method.GetParameters().Length == 2 && method.GetParameters()[0].ParameterType != typeof(Object)
                && method.GetParameters()[0].ParameterType != typeof(DTOs.DTOBase) && method.GetParameters()[0].ParameterType.IsInstanceOfType(model));

            // The lookup takes the first public method named ValidateDataModelAsync that has two
            // parameters and whose first parameter type is neither Object nor DTOBase but accepts
            // the runtime type of model. Only that first parameter is checked; the second
            // parameter's type is not. GetMethods returns methods in no fixed order, so if a
            // derived builder declares two overloads that both accept the model (one for a DTO and
            // one for its base type), which one runs is not fixed. A null model matches nothing,
            // because IsInstanceOfType(null) is false. GetMethods() without flags sees only public
            // members, so protected or private overloads are never dispatched to. When nothing
            // matches, an empty DTOValidationResults comes back, which is the same result a
            // passing model would get. Exceptions thrown by the chosen overload arrive wrapped in
            // TargetInvocationException by MethodInfo.Invoke.
            return typedValidator != null
                ? (Task<DTOValidationResults>)typedValidator.Invoke(this, new[] { model, validationContext })
                : Task.FromResult(new DTOValidationResults());
        }

        /// <summary>
        /// A asynchronous invocation of this method shall cause the in-hand
        /// <paramref name="dataModel"/> to be rebuilt against the contents of the additional
        /// <paramref name="rebuildParameters"/>, if any.
        /// </summary>
        /// <param name="dataModel">An <see cref="object"/>-typed data model instance to rebuild.</param>
        /// <param name="rebuildParameters"></param>
        /// <returns></returns>
        public virtual Task<object> RebuildAsync(Object dataModel, Object rebuildParameters = null) => Task.FromResult(dataModel);

        /// <summary>
        /// A asynchronous invocation of this method shall cause the in-hand
        /// <paramref name="queryParameters"/> to be converted into predicate-logic that will be
        /// used to fetch model instances from the data store, all of which, comports to the
        /// in-hand <paramref name="queryParameters"/> instance.
        /// </summary>
        /// <param name="queryParameters">
        /// A <see cref="dynamic"/>-typed instance that carries the query criteria.
        /// </param>
        /// <returns>
        /// A sequence of <see cref="dynamic"/>-typed instances that satisfy the query criteria.
        /// </returns>
        public virtual Task<IEnumerable<dynamic>> QueryAsync(dynamic queryParameters = null) => Task.FromResult(Enumerable.Empty<dynamic>());

        /// <summary>
        /// Asynchronously get all <see cref="IEnumerable{TDataModel}"/> ordered by the in-scope 
        /// <paramref name="orderBy"/> delegate.
        /// </summary>
        /// <param name="orderBy">A <see cref="Func{T, TResult}"/>-typed instance that shall be delegated
        /// a <see cref="IQueryable{TEntityModel}"/>-typed instance and shall return a <see cref="IOrderedQueryable{TEntityModel}"/>-typed 
        /// instance.</param>
        /// <returns>An <see cref="IEnumerable{TDataModel}"/>-typed instance that reflects the data payload from an invoked fetch process.</returns>
        public virtual async Task<IEnumerable<TDataModel>> QueryAllAsync(Func<IQueryable<TEntityModel>, IOrderedQueryable<TEntityModel>> orderBy)
        {
            // No filter is passed and no rebuild is requested, so the rows come back mapped but
            // without any RebuildAsync pass.
            List<TEntityModel> entityModels = await this.DataModelBuilderDependencyContainer.Repository.SelectListAsync(null, orderBy);
            IEnumerable<TDataModel> dataModels = await this.CreateDataModelsFromEntityModelsAsync(entityModels);

            return dataModels;
        }

        /// <summary>
        /// Asynchronously get a <see cref="TDataModel"/> that satisfies the query requirements of the
        /// <paramref name="filter"/> predicate lambda expression.
        /// </summary>
        /// <param name="filter">NOTE: The so-called filter expression which articulates a Language-Integrated Query (LINQ) expression that implies the predicate-logic to level in a qeury to constrain what data is sought.</param>
        public virtual async Task<TDataModel> FetchAsync(Expression<Func<TEntityModel, Boolean>> filter)
        {
            TEntityModel entityModel = await this.DataModelBuilderDependencyContainer.Repository.SingleOrDefaultAsync(filter);
            // The entity goes to the static CurrentMapper as is, null included, and no
            // RebuildAsync pass follows.
            return DataModelMappingConfiguration.CurrentMapper.Map<TDataModel>(entityModel);
        }

        #endregion
    }
}
