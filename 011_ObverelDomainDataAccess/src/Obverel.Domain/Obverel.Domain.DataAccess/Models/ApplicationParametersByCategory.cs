/*
 * Wraps one application parameter and its raw text value. At construction it works out whether the
 * value exists and whether it reads as enabled. All four values sit in readonly fields behind
 * getter-only properties, so an instance does not change after it is built.
 */
using Obverel.Domain.Common.Globals;

namespace Obverel.Domain.DataAccess.Models;

public class ApplicationFeatureParameterModel
{
    private readonly string _applicationParameterTextValue;
    private readonly Globals.ApplicationParameter _applicationParameterForFeature;
    private readonly bool _isApplicationParameterForFeatureDefined;
    private readonly bool _isApplicationFeatureEnabled;

    public Globals.ApplicationParameter ApplicationParameterForFeature
    {
        get
        {
            return _applicationParameterForFeature;
        }
    }

    public string ApplicationParameterTextValue
    {
        get
        {
            return _applicationParameterTextValue;
        }
    }

    public bool IsApplicationParameterForFeatureDefined
    {
        get
        {
            return _isApplicationParameterForFeatureDefined;
        }
    }

    public bool IsApplicationFeatureEnabled
    {
        get
        {
            return _isApplicationFeatureEnabled;
        }
    }

    public ApplicationFeatureParameterModel(Globals.ApplicationParameter applicationParameterForFeature, string applicationParameterTextValue) {
        _applicationParameterForFeature = applicationParameterForFeature;
        _applicationParameterTextValue = applicationParameterTextValue;
        // Only a null text value counts as not defined, so an empty string still counts as
        // defined.
        _isApplicationParameterForFeatureDefined = applicationParameterTextValue is not null;
        // The && short-circuits, so the enabled-state check runs only when a value exists, and an
        // undefined parameter is always disabled.
        _isApplicationFeatureEnabled = _isApplicationParameterForFeatureDefined && Common.Utilities.Utilities.DoesApplicationParameterValueRepresentAnEnabledState(_applicationParameterTextValue);
    }
}
