/*
 * Builds a read-only map from label parameter names to their configured text, HTML-decoded.
 * GetLabels fills a new dictionary on every call by passing thirteen label parameters to
 * AddParameterToDictionary, which reads each value through the injected parameter interactor; the
 * interactor is the only shared state.
 */
using Obverel.Domain.Business.Labels.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using static Obverel.Domain.Encoding.LegacyEncoding;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obverel.Domain.Business.Labels
{
	public class LabelInteractor : ILabelInteractor
	{
		private readonly IApplicationParameterInteractor _parameterInteractor;
		public LabelInteractor(IApplicationParameterInteractor parameterInteractor)
		{
			// A null interactor is rejected here, so the lookups later can use it without checks.
			_parameterInteractor = parameterInteractor ?? throw new ArgumentNullException(nameof(parameterInteractor));
		}
		/// <summary>
		/// The key is the enum member's ToString name, and a parameter with no value falls back to
		/// an empty string before decoding; Dictionary.Add throws on a duplicate key, so listing
		/// the same parameter twice in GetLabels would throw.
		/// </summary>
		private void AddParameterToDictionary(IDictionary<string, string> parametersDictionary,
			Globals.ApplicationParameter parameter)
		{
			parametersDictionary.Add(
				parameter.ToString(),
				HtmlOnlyEncoder.Decode(_parameterInteractor
					.GetApplicationParameterValueOrDefaultAsString(parameter, ""))
			);
		}

		public IReadOnlyDictionary<string, string> GetLabels()
		{
			var dictionary = new Dictionary<string, string>();
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_Case);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_CaseClaim);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_CaseClaimContract);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_CaseClaimContractLine);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_CaseClaimReplacementDevice);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_CaseDevice);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_Contract);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_ContractLine);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_ContractLineRenewalParent);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_ContractLineRenewalParentContractLine);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_Customer);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_Device);
			AddParameterToDictionary(dictionary, Globals.ApplicationParameter.ParamLab_DeviceInContractLine);
			// The wrapper stops callers from adding or changing entries in the dictionary built by
			// this call.
			return new ReadOnlyDictionary<string, string>(dictionary);
		}
	}
}
