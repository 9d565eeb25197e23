/*
 * Checks that every active user instance not mapped to an existing user carries the user type the
 * license requires for new imported users. The constructor copies the license model and the
 * required type, and keeps the user set. That set is enumerated only when EvaluateRule runs. A
 * passing check returns the factory's unbroken result; a failing one fills both message templates
 * with the license model and the required type.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Models.Licensing.Interfaces;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using static Obverel.Domain.Common.Interactors.TracingExtensionsMethods;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingGlobals;

namespace Obverel.Domain.Business.LegacyValidation
{
    public class ApplicationLicenseUserTypeRuleEvaluator : IRuleEvaluator
    {
        /// <summary>
        /// Both templates take the license model as {0} and the required user type as {1}, written
        /// through their ToString.
        /// </summary>
        private const string _validationResultErrorMessageTemplateForBrokenLicensingRule = "Validation failed because in the {0} license model, new imported users must have the {1} type. Contact your system administrator to resolve this problem.";
        private const string _errorContainerErrorMessageTemplateForBrokenLicensingRule = "The validation of the User Specification set failed during the application licensing validation process.\r\nNew users in the {0} license model must be imported using the {1} user type.";

        private readonly ApplicationLicenseModels _applicationLicenseModel;
        private readonly Models.User.UserType _userTypeForNewEntityUser;
        private readonly ITracingInteractor _tracingInteractor;
        private readonly IEnumerable<ILicenseValidatableUserModel> _licenseValidatableUserModelSet;

        private IRuleEvaluatorResult GenerateRuleEvaluatorResultForBrokenRule() 
        {
            return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
                () => 
                {
                    // The same two values feed both messages, so the short and detailed texts name
                    // the same model and type.
                    return RuleEvaluationResultFactory.CreateRuleEvaluatorResultForBrokenRule(new ValidationResult(string.Format(_validationResultErrorMessageTemplateForBrokenLicensingRule, _applicationLicenseModel, _userTypeForNewEntityUser)),
                                                                                              string.Format(_errorContainerErrorMessageTemplateForBrokenLicensingRule, _applicationLicenseModel, _userTypeForNewEntityUser));
                }, Obverel.Domain.Common.Globals.Globals.TraceEventID.RuleEvaluatorTracingEvent
            );
        }

        private bool DoAllUserSpecificationInstancesNotMappedToAnExistingEntityUserHaveTheAppropriateUserType() 
        {
            return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
                () => 
                {
                    // Any looks for a violating instance: unmapped, active and of a different
                    // type. The comparison with false makes the method true when no such instance
                    // exists. Mapped or inactive instances are ignored, and an empty set passes.
                    // Example: an active unmapped instance with another type fails the rule, but
                    // the same instance marked inactive does not.
                    return _licenseValidatableUserModelSet
                        .Any
                            (
                                userSpecification => { return  userSpecification.IsMappedToExistingUser == false 
                                                            && userSpecification.IsActive == true 
                                                            && userSpecification.UserType != _userTypeForNewEntityUser; }
                            )
                        == false;
                }, Obverel.Domain.Common.Globals.Globals.TraceEventID.RuleEvaluatorTracingEvent
            );
        }

        /// <summary>
        /// A null user set becomes an empty sequence, so the rule then passes instead of throwing
        /// during enumeration.
        /// </summary>
        public ApplicationLicenseUserTypeRuleEvaluator(IApplicationLicense applicationLicense, ITracingInteractor tracingInteractor, IEnumerable<ILicenseValidatableUserModel> licenseValidatableUserModelSet) => 
            (_applicationLicenseModel, _userTypeForNewEntityUser, _tracingInteractor, _licenseValidatableUserModelSet) = 
                (applicationLicense.LicenseModel, applicationLicense.UserTypeForNewImportedUsers, tracingInteractor, licenseValidatableUserModelSet ?? Enumerable.Empty<ILicenseValidatableUserModel>());
 
        public IRuleEvaluatorResult EvaluateRule() 
        {
            return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
                () => 
                {
                    return DoAllUserSpecificationInstancesNotMappedToAnExistingEntityUserHaveTheAppropriateUserType() 
                        ? RuleEvaluationResultFactory.CreateRuleEvaluatorResultForUnbrokenRule()
                        : GenerateRuleEvaluatorResultForBrokenRule();
                }, Obverel.Domain.Common.Globals.Globals.TraceEventID.RuleEvaluatorTracingEvent
            );
        }
    }
}
