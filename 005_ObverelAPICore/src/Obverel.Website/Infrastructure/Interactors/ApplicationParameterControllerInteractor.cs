/*
 * Reads and writes named application parameters through a parameter repository. Every read goes
 * through RetrieveParameterValueOrDefault, which either queries the repository for one row or
 * looks the name up in a lazily built, case-insensitive dictionary of all parameters. Typed
 * getters parse that string with a TryParse delegate and fall back to the caller's default when
 * the value is missing or does not parse. SetApplicationParameter updates or inserts a row and
 * then clears the cached dictionary, so the next cached read reloads it. The feature-state and
 * license-count methods throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using ObveRel.API.Core.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.Parameters;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Security;
using Obverel.Domain.Models;
using static Obverel.Domain.Common.Globals.Globals;
using static Obverel.Domain.Common.Utilities.Utilities;
namespace Obverel.Website.Mvc.Infrastructure.Interactors
{
    public class ApplicationParameterControllerInteractor : ControllerRepositoryInteractor<Parameter>, IApplicationParameterInteractor
    {
        #region Constructors
        public ApplicationParameterControllerInteractor(IRepositoryAsync<Parameter> parameterRepository) : base(parameterRepository)
        {
        }
        #endregion

        /// <summary>
        /// Snapshot of all parameters; it is null until first read and is reset to null after each
        /// write through this instance.
        /// </summary>
        private IReadOnlyDictionary<string, string> _currentlyDefinedApplicationParameters;
        public IReadOnlyDictionary<string, string> CurrentlyDefinedApplicationParameters
        {
            get
            {
                if (_currentlyDefinedApplicationParameters == null)
                {
                    // Loaded once and wrapped read-only, so repository changes made outside
                    // SetApplicationParameter are not seen until the field is cleared.
                    _currentlyDefinedApplicationParameters = new ReadOnlyDictionary<string, string>(GetCurrentParameters());
                }
                return _currentlyDefinedApplicationParameters;
            }
        }

        #region Private Methods
        private IDictionary<string, string> GetCurrentParameters()
        {
            // Rows with a null or empty name are dropped. Keys compare ignoring case, so "Timeout"
            // and "TIMEOUT" are one key, and ToDictionary throws if two rows differ only by case.
            return PerformRepositoryQuery(CurrentRepository, (IRepositoryAsync<Parameter> repository) => (IDictionary<string, string>)repository.Select().Where((kvp) => kvp.ParameterName != null && kvp.ParameterName != string.Empty).ToDictionary((kvp) => kvp.ParameterName, (kvp) => kvp.ParameterValue, StringComparer.OrdinalIgnoreCase));
        }
        private string RetrieveParameterValueOrDefault(string parameterName, bool shouldBypassCache = false)
        {
            try
            {
                if (shouldBypassCache)
                {
                    // The bypass path leaves the name match to the repository query, and
                    // SingleOrDefault throws when several rows match, which the catch turns into
                    // null.
                    return this.PerformRepositoryQuery((repository) => repository.SingleOrDefault((filter) => filter.ParameterName == parameterName)?.ParameterValue);
                }
                else
                {
                    // A null name makes TryGetValue throw, which also ends in the catch below.
                    return CurrentlyDefinedApplicationParameters.TryGetValue(parameterName, out var value) ? value : null;
                }
            }
            catch
            {
                // Any failure is reported the same as a missing parameter, so callers receive
                // their default value.
                return null;
            }
        }
        #endregion

        #region Public Methods
        public void SetApplicationParameter(ApplicationParameter parameter, string value, string initiatingUserId)
        {
            this.PerformRepositoryAction((repo) =>
            {
                // The enum member's name is the stored parameter name; an existing row is updated
                // and a new one is inserted otherwise.
                if (repo.Exists((p) => p.ParameterName == parameter.ToString()))
                {
                    repo.UpdateAndSave(new Parameter() { ParameterName = parameter.ToString(), ParameterValue = value, ModifiedBy = initiatingUserId });
                }
                else
                {
                    repo.InsertAndSave(new Parameter() { ParameterName = parameter.ToString(), ParameterValue = value, ModifiedBy = initiatingUserId });
                }
            });
            // Cleared after the write, so the next cached read rebuilds from the repository and
            // sees the new value.
            _currentlyDefinedApplicationParameters = null; // Flush any parameter caching.
        }
        #endregion

        public Task<ApplicationFeatureState> GetApplicationFeatureState()
        {
            throw new NotSupportedException();
        }

        public Task<int> GetRemainingAgentLicenseCount()
        {
            throw new NotSupportedException();
        }

        #region Getting Parameters
        public TValue GetConvertedApplicationParameterValueOrDefault<TValue>(string parameterName, TryParseFunc<TValue> parameterValueTryParser, TValue defaultValue, bool shouldBypassCache = false)
        {
            var valueAsString = RetrieveParameterValueOrDefault(parameterName, shouldBypassCache);
            // A missing value skips the parser. A present but unparseable one, such as "abc" with
            // int.TryParse, also ends at defaultValue.
            if (valueAsString == null)
            {
                return defaultValue;
            }
            return parameterValueTryParser(valueAsString, out TValue convertedValue) ? convertedValue : defaultValue;
        }

        public string GetApplicationParameterValueOrDefaultAsString(ApplicationParameter parameter, string defaultValue = null, bool shouldBypassCache = false, bool createIfParameterDoesntExist = false)
        {
            // Only a null lookup result is replaced, so an empty stored string is returned as an
            // empty string.
            return RetrieveParameterValueOrDefault(parameter.ToString(), shouldBypassCache) ?? defaultValue;

        }
        public string GetApplicationParameterValueOrDefaultAsString(string parameterName, string defaultValue = null, bool shouldBypassCache = false)
        {
            return RetrieveParameterValueOrDefault(parameterName, shouldBypassCache) ?? defaultValue;
        }

        public bool GetApplicationParameterValueOrDefaultAsBoolean(string parameterName, bool defaultValue = default, bool shouldBypassCache = false)
        {
            // bool.TryParse accepts "true" or "false" in any case; anything else yields
            // defaultValue.
            return this.GetConvertedApplicationParameterValueOrDefault(parameterName, bool.TryParse, defaultValue, shouldBypassCache);
        }
        public bool GetApplicationParameterValueOrDefaultAsBoolean(ApplicationParameter parameter, bool defaultValue = default, bool shouldBypassCache = false, bool createIfParameterDoesntExist = false)
        {
            return this.GetConvertedApplicationParameterValueOrDefault(parameter.ToString(), bool.TryParse, defaultValue, shouldBypassCache);
        }

        public DateTime? GetApplicationParameterValueOrDefaultAsDateTime(string parameterName, DateTime? defaultValue = default, bool shouldBypassCache = false)
        {
            // With no caller default, DateTime.MinValue marks that nothing was parsed.
            DateTime _defaultValue = defaultValue ?? DateTime.MinValue;
            var convertedValue = this.GetConvertedApplicationParameterValueOrDefault(parameterName, DateTime.TryParse, _defaultValue, shouldBypassCache);
            // Without a default, a missing or unparseable value gives MinValue and then null, and
            // a stored MinValue also becomes null. With a default, the result is never null.
            return defaultValue.HasValue || convertedValue != DateTime.MinValue ? (DateTime?)convertedValue : default;
        }
        public DateTime? GetApplicationParameterValueOrDefaultAsDateTime(ApplicationParameter parameter, DateTime? defaultValue = default, bool shouldBypassCache = false)
        {
            // Uses the enum member's name as the parameter name.
            return GetApplicationParameterValueOrDefaultAsDateTime(parameter.ToString(), defaultValue, shouldBypassCache);
        }

        public int GetApplicationParameterValueOrDefaultAsInt32(string parameterName, int defaultValue = default, bool shouldBypassCache = false)
        {
            // Parsed with int.TryParse, so "42" gives 42, while "4.2" or an out-of-range value
            // gives defaultValue.
            return this.GetConvertedApplicationParameterValueOrDefault(parameterName, int.TryParse, defaultValue, shouldBypassCache);
        }
        public int GetApplicationParameterValueOrDefaultAsInt32(ApplicationParameter parameter, int defaultValue = default, bool shouldBypassCache = false)
        {
            return this.GetConvertedApplicationParameterValueOrDefault(parameter.ToString(), int.TryParse, defaultValue, shouldBypassCache);
        }

        public double GetApplicationParameterValueOrDefaultAsDouble(string parameterName, double defaultValue = default, bool shouldBypassCache = false)
        {
            // double.TryParse uses the current culture, so the expected decimal separator depends
            // on the thread's culture.
            return this.GetConvertedApplicationParameterValueOrDefault(parameterName, double.TryParse, defaultValue, shouldBypassCache);
        }
        #endregion
    }
}
