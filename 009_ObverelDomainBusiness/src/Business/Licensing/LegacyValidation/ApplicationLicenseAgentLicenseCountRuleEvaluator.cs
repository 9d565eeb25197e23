/*
 * Decides whether a set of user instances fits within the agent count of an application license,
 * and builds a failure result when it does not. The constructor captures every count up front, so
 * evaluation works on a snapshot of the license and the mapping counts. EvaluateRule compares the
 * number of agents to validate against the unallocated licenses. Only when that check fails does
 * it compute the licensing gap and fill both message templates. Each step runs inside the tracing
 * interactor's before-and-after trace wrapper.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Models.Licensing.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;
using static Obverel.Domain.Common.Interactors.TracingExtensionsMethods;

namespace Obverel.Domain.Business.LegacyValidation
{
    public class ApplicationLicenseAgentLicenseCountRuleEvaluator : IRuleEvaluator
    {
        /// <summary>
        /// Placeholder {0} takes the licensing gap computed by
        /// CalculateLicensingGapCountForCurrentDefinedAgentCount.
        /// </summary>
        private const string _validationResultErrorMessageTemplateForBrokenLicensingRule = "Validation failed because the operation requires {0} more licenses to complete than your current license provides.  Contact your system administrator to resolve a technical problem, or contact Obverel Sales to purchase additional licenses.";
        /// <summary>
        /// Placeholders are: {0} license description, {1} maximum agents, {2} agent user type text
        /// (reused several times), {3} defined agents, {4} unallocated licenses, {5} instances
        /// mapped to the agent type, {6} instances mapped to existing agents, {7} gap.
        /// </summary>
        private const string _errorContainerErrorMessageTemplateForBrokenLicensingRule = "The validation of the User set failed during the application licensing validation process.  \r\nThe current {0} application license supports a maximum of {1} {2}(s).\r\nThere are currently {3} active {2}(s) defined with {4} unallocated {2} license(s).\r\nDuring the licensing validation process, {5} User instance(s) were mapped to the {2} user type, and {6} User instance(s) were mapped to existing active {2}s.\r\nTherefore, there is a licensing gap of {7} {2}(s).";

        private readonly uint _countOfMaximumAgentsFromApplicationLicense;
        private readonly int _countOfUserModelInstancesMappedToAgentUserType;
        private readonly int _countOfUserModelInstancesMappedToExistingEntityUsersOfAgentUserType;
        private readonly int _countOfAgentUsersToValidate;
        private readonly long _countOfCurrentlyDefinedAgentUsers;
        /// <summary>
        /// Maximum minus currently defined agents. It is negative when more agents are defined than
        /// the license allows, and IsAgentLicensingCountValid clamps that case to zero.
        /// </summary>
        private readonly long _countOfUnallocatedAgentLicenses;
        private readonly string _agentUserTextDescriptionForLicenseModel;
        private readonly string _licenseModelTextDescriptionForLicenseModel;
        private readonly ITracingInteractor _tracingInteractor;

        /// <summary>
        /// Called only from the failing path. There the count to validate exceeds max(unallocated,
        /// 0), and so also exceeds the effective count, which makes the result greater than zero.
        /// </summary>
        private long CalculateLicensingGapCountForCurrentDefinedAgentCount(long currentDefinedAgentCount) 
        {
            _tracingInteractor.WriteVerboseTraceEvent("CalculateLicensingGapCountForCurrentDefinedAgentCount executed with currentDefinedAgentCount = {0}.", Obverel.Domain.Common.Globals.Globals.TraceEventID.RuleEvaluatorTracingEvent, currentDefinedAgentCount);

            return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
                () => 
                {
                    // Example: maximum 10, defined 8 and 3 to validate give an effective count of
                    // 2 and a gap of 1. With 12 defined, the effective count is -2 and the gap is
                    // 5, so over-allocation adds to the gap.
                    var effectiveLicenseCount = _countOfMaximumAgentsFromApplicationLicense - currentDefinedAgentCount;
                    return (_countOfAgentUsersToValidate <= effectiveLicenseCount) ? 0 : (_countOfAgentUsersToValidate - effectiveLicenseCount);
                }, Obverel.Domain.Common.Globals.Globals.TraceEventID.RuleEvaluatorTracingEvent
            );
        }

        private string GenerateApplicationLicenseDescription() 
        {
            return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
                () => 
                {
                    return _licenseModelTextDescriptionForLicenseModel;
                }, Obverel.Domain.Common.Globals.Globals.TraceEventID.RuleEvaluatorTracingEvent
            );
        }

        private bool IsAgentLicensingCountValid() 
        {
            return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
                () => 
                {
                    // Passes when the agents to validate fit in the unallocated licenses. A
                    // negative unallocated count counts as zero, so with over-allocation any
                    // nonzero count fails and zero still passes. Example: maximum 10, defined 8
                    // and 3 to validate fails, because 3 > 2.
                    return _countOfAgentUsersToValidate <= Math.Max(_countOfUnallocatedAgentLicenses , 0);
                }, Obverel.Domain.Common.Globals.Globals.TraceEventID.RuleEvaluatorTracingEvent
            );
        }

        private int CalculateCountOfAgentUsersToValidate() 
        {
            return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
                () => 
                {
                    // Absolute difference of the two mapping counts, so their order does not
                    // matter. Five mapped to the agent type and 2 mapped to existing agents gives
                    // 3, and so does 2 and 5. Equal counts give 0, which always passes the rule.
                    return _countOfUserModelInstancesMappedToExistingEntityUsersOfAgentUserType >= _countOfUserModelInstancesMappedToAgentUserType
                         ? (_countOfUserModelInstancesMappedToExistingEntityUsersOfAgentUserType - _countOfUserModelInstancesMappedToAgentUserType) 
                         : (_countOfUserModelInstancesMappedToAgentUserType - _countOfUserModelInstancesMappedToExistingEntityUsersOfAgentUserType);
                }, Obverel.Domain.Common.Globals.Globals.TraceEventID.RuleEvaluatorTracingEvent
            );
        }

        private IRuleEvaluatorResult GenerateRuleEvaluatorResultForBrokenRule() 
        {
            return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
                () => 
                {
                    // Using the stored defined count makes the gap equal the amount by which the
                    // count to validate exceeds the unallocated licenses, negative unallocated
                    // values included.
                    var examinedTotalAgentLicensingGapCount = CalculateLicensingGapCountForCurrentDefinedAgentCount(_countOfCurrentlyDefinedAgentUsers);

                    var ruleComplianceValidationResult = new ValidationResult(string.Format(_validationResultErrorMessageTemplateForBrokenLicensingRule, examinedTotalAgentLicensingGapCount));

                    var ruleComplianceValidationErrorMessage = string.Format(_errorContainerErrorMessageTemplateForBrokenLicensingRule,
                         GenerateApplicationLicenseDescription(),
                         _countOfMaximumAgentsFromApplicationLicense,
                         _agentUserTextDescriptionForLicenseModel,
                         _countOfCurrentlyDefinedAgentUsers,
                         _countOfUnallocatedAgentLicenses,
                         _countOfUserModelInstancesMappedToAgentUserType,
                         _countOfUserModelInstancesMappedToExistingEntityUsersOfAgentUserType,
                         examinedTotalAgentLicensingGapCount);

                    // Pairs the short ValidationResult with the detailed breakdown in one result
                    // object.
                    return new RuleEvaluatorResult(ruleComplianceValidationResult, ruleComplianceValidationErrorMessage);
                }, Obverel.Domain.Common.Globals.Globals.TraceEventID.RuleEvaluatorTracingEvent
            );
        }

        public ApplicationLicenseAgentLicenseCountRuleEvaluator(int countOfUserModelInstancesMappedToAgentUserType, int countOfUserModelInstancesMappedToExistingEntityUsersOfAgentUserType, IApplicationLicense applicationLicense, ITracingInteractor tracingInteractor) 
        {
            // _tracingInteractor and both mapping counts must be assigned before
            // CalculateCountOfAgentUsersToValidate runs, because that method reads all three.
            // Placed after it, they would still be null and zero when it executes.
            _tracingInteractor = tracingInteractor;
            _countOfUserModelInstancesMappedToAgentUserType = countOfUserModelInstancesMappedToAgentUserType;
            _countOfUserModelInstancesMappedToExistingEntityUsersOfAgentUserType = countOfUserModelInstancesMappedToExistingEntityUsersOfAgentUserType;
            _countOfAgentUsersToValidate = CalculateCountOfAgentUsersToValidate();
            _countOfMaximumAgentsFromApplicationLicense = applicationLicense.AgentsCountParameter;
            _countOfCurrentlyDefinedAgentUsers = applicationLicense.CurrentDefinedAgentCount;
            // A uint minus a long yields a long, so the subtraction cannot wrap around when
            // defined agents exceed the maximum.
            _countOfUnallocatedAgentLicenses = _countOfMaximumAgentsFromApplicationLicense - _countOfCurrentlyDefinedAgentUsers;
            _agentUserTextDescriptionForLicenseModel = applicationLicense.AgentUserTextDescriptionForLicenseModel;
            _licenseModelTextDescriptionForLicenseModel = applicationLicense.LicenseModelTextDescription;
        }

        public IRuleEvaluatorResult EvaluateRule() 
        {
            return _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceSteps(
                () => 
                {
                    // A passing check uses the shared factory's result. A failing one builds its
                    // messages from the captured counts.
                    return IsAgentLicensingCountValid() 
                        ? RuleEvaluationResultFactory.CreateRuleEvaluatorResultForUnbrokenRule()
                        : GenerateRuleEvaluatorResultForBrokenRule();
                }, Obverel.Domain.Common.Globals.Globals.TraceEventID.RuleEvaluatorTracingEvent
            );
        }
    }
}
