using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Metadata;
using System.Web.Http.ModelBinding;
using Obverel.Resources.Globalization;
using ResourceStrings = Obverel.Resources.Globalization.ApplicationResourceManager.ResourceString;
using ApplicationResourceDeployment = Obverel.Resources.Globalization.ApplicationResourceManager.ApplicationResourceDeployment;
using System.Web.Http.ValueProviders;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// Contains additional logic required to handle the binding parameters on the back end and return proper error categories to the front end
    /// </summary>
    /// <remarks>
    /// The HttpParameterBinding behavior was modified to return a client error when the value of a parameter is of the wrong type.
    /// 
    /// When a request handler is present, a List&lt;int&gt; parameter of a GET action is described to the default binder as a single integer
    /// parameter by means of the FakeInt32HttpParameterDescriptor.
    /// 
    /// Otherwise a List&lt;int&gt; parameter of a GET action is bound by the ListOfInt32ModelBinder, which translates a comma delimited list of integers
    /// into a list of integers, and every other parameter is bound by the CustomHttpParameterBinding, which reports invalid values as client errors
    /// during the model validation phase rather than failing with an unhandled exception.
    /// </remarks>
    public class CustomActionValueBinder : DefaultActionValueBinder
    {
        /// <summary>
        /// Exactly one of three bindings is returned: the default binding over an int-typed
        /// descriptor, the ListOfInt32ModelBinder, or the default binding wrapped in
        /// CustomHttpParameterBinding.
        /// </summary>
        protected override HttpParameterBinding GetParameterBinding(HttpParameterDescriptor parameter)
        {
            // HttpContext.Current is dereferenced directly, so this method requires an ASP.NET
            // request context. Which branch runs depends on whether a handler is already set for
            // that request.
            if (HttpContext.Current.CurrentHandler != null)
            {
                HttpParameterDescriptor fakeInt32ModelParameterDescriptor = null;

                // Both tests must hold: the action accepts GET and the parameter type is exactly
                // List<int>. IList<int>, int[] or a subclass of List<int> take the default path.
                if (parameter.ActionDescriptor.SupportedHttpMethods.Contains(HttpMethod.Get) && parameter.ParameterType == typeof(List<int>))
                {
                    // Same name and action as the real parameter, but reported as int, so the
                    // default binder treats it as a single simple value.
                    fakeInt32ModelParameterDescriptor = new FakeInt32HttpParameterDescriptor(parameter.ParameterName, parameter.ActionDescriptor);
                }

                // The ?? operator keeps the original descriptor for every other parameter.
                // Bindings from this branch are never wrapped in CustomHttpParameterBinding.
                return base.GetParameterBinding(fakeInt32ModelParameterDescriptor ?? parameter);
            }
            else
            {
                if (parameter.ActionDescriptor.SupportedHttpMethods.Contains(HttpMethod.Get) && parameter.ParameterType == typeof(List<int>))
                {
                    // Query values such as "1,2,3" become a list. Malformed input throws instead
                    // of recording a model error.
                    return parameter.BindWithAttribute(new ModelBinderAttribute(typeof(ListOfInt32ModelBinder)));
                }
                else
                {
                    // The wrapper reuses the default binding and only adds the invalid-value check
                    // after it runs.
                    return new CustomHttpParameterBinding(base.GetParameterBinding(parameter));
                }
            }
        }
    }

    /// <summary>
    /// An HttpParameterBinding which handles invalid data types which return a client error when they are received from the client side.
    /// </summary>
    public class CustomHttpParameterBinding : HttpParameterBinding
    {
        private readonly HttpParameterBinding _httpParameterBinding;

        /// <summary>
        /// An HttpParameterBinding which handles invalid data types which returns a client error when they are received from the client side.
        /// </summary>
        /// <param name="httpParameterBinding">The default parameter binding which performs the actual binding.</param>
        public CustomHttpParameterBinding(HttpParameterBinding httpParameterBinding)
          : base(httpParameterBinding.Descriptor)
        {
            _httpParameterBinding = httpParameterBinding;
        }

        /// <summary>
        /// This type contains a custom implementation of the ExecuteBindingAsync method to use with the HttpParameterBinding.
        /// </summary>
        /// <param name="metadataProvider">Provided for categorically describing the models in the system.</param>
        /// <param name="actionContext">Provided for accessing information about the action to be executed.</param>
        /// <param name="cancellationToken">Provided for handling the cancellation of asynchronous calls.</param>
        /// <remarks>
        /// This custom implementation of the ExecuteBindingAsync method runs the wrapped binding asynchronously and then
        /// determines if the binding, when it does not read the request body, has produced an invalid model. If so it throws
        /// an HttpParameterBindingException describing the attempted value, the parameter name and the expected type name.
        /// </remarks>
        public override async Task ExecuteBindingAsync(ModelMetadataProvider metadataProvider, HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            // The wrapped binding must finish first, because the ModelState errors checked below
            // are only recorded by it.
            await _httpParameterBinding.ExecuteBindingAsync(metadataProvider, actionContext, cancellationToken);

            string descriptorName = _httpParameterBinding.Descriptor.ParameterName;

            // Body-reading bindings are left alone, so only values bound from the URI are checked.
            // The ModelState key used is the parameter name.
            if (!_httpParameterBinding.WillReadBody && actionContext.ModelState.IsValidField(descriptorName) == false)
            {
                ModelState parameterModelState;
                // Null when ModelState has no entry or no raw value for the parameter. The message
                // is then formatted with a null attempted value.
                string attemptedValue = actionContext.ModelState.TryGetValue(descriptorName, out parameterModelState) && parameterModelState != null && parameterModelState.Value != null
                    ? parameterModelState.Value.AttemptedValue
                    : null;
                // Type.Name is the short name without namespace, e.g. "Int32" for int and
                // "Nullable`1" for int?.
                var type = _httpParameterBinding.Descriptor.ParameterType;
                
                // Throwing stops binding, rather than leaving an invalid value for the action to
                // inspect.
                throw new HttpParameterBindingException(ApplicationResourceManager.GetFormattedResourceString
            	  (ResourceStrings.ReferenceData_WebAPI_BindingException_InvalidDataType_AttemptedValue_ParameterName_AttemptedTypeName, ApplicationResourceDeployment.ObverelSaaS, attemptedValue, descriptorName, type.Name));
            }
        }
    }

    /// <summary>
    /// Derived from <see cref="System.Web.Http.Controllers.HttpParameterDescriptor"/>
    /// </summary>
    public class FakeInt32HttpParameterDescriptor : HttpParameterDescriptor
    {
        private readonly string _parameterName;

        public FakeInt32HttpParameterDescriptor(string parameterName, HttpActionDescriptor actionDescriptor)
            : base(actionDescriptor)
        {
            _parameterName = parameterName;
        }

        public override string ParameterName
        {
            get { return this._parameterName; }
        }

        /// <summary>
        /// Always int, whatever the real parameter type. This makes the default binder pick its URI
        /// binding for simple types instead of reading the body as it would for List&lt;int&gt;.
        /// </summary>
        public override Type ParameterType
        {
            get { return typeof(int); }
        }
    }

    /// <summary>
    /// Binds a GET parameter from a comma-delimited string, e.g. "4,8,15" becomes [4, 8, 15].
    /// </summary>
    public class ListOfInt32ModelBinder : IModelBinder
    {
        /// <summary>
        /// Only digits separated by single commas are accepted: "1,2,3" matches, while "1, 2",
        /// "1,,2", "-1", ",1" and "" do not.
        /// </summary>
        private const string _regexPatternForDelimitedListOfIntegers = @"^\d+(,\d+)*$";
        private static readonly char[] _integerListDelimiters = new char[] { ',' };
        /// <summary>
        /// Built lazily without locking. Concurrent first calls may each build an instance, and the
        /// last assignment is kept.
        /// </summary>
        private static Regex _integerRegExForMatchingDelimitedSequenceOfIntegers;

        private static char[] IntegerListDelimiters
        {
            get { return _integerListDelimiters; }
        }

        private static Regex IntegerRegEx
        {
            get
            {
                return _integerRegExForMatchingDelimitedSequenceOfIntegers ?? (_integerRegExForMatchingDelimitedSequenceOfIntegers = new Regex(_regexPatternForDelimitedListOfIntegers, RegexOptions.Compiled));
            }
        }

        public Boolean BindModel(HttpActionContext actionContext, ModelBindingContext bindingContext)
        {
            ValueProviderResult val = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);

            // A missing key returns false and leaves the model unbound. An empty value is not
            // missing and fails the pattern below.
            if (val != null && val.AttemptedValue != null)
            {
                if (IntegerRegEx.IsMatch(val.AttemptedValue))
                {
                    try
                    {
                        // The pattern already excludes empty entries, so RemoveEmptyEntries drops
                        // nothing and every piece reaches int.Parse as a digit run.
                        bindingContext.Model = val.AttemptedValue.Split(IntegerListDelimiters, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();

                        return true;
                    }
                    catch (OverflowException)
                    {
                        // Digit runs past int.MaxValue, e.g. "2147483648", pass the pattern but
                        // overflow here. The overflow is reported as a range error.
                        throw new ListOfInt32FormatException(ApplicationResourceManager.GetResourceString(ApplicationResourceManager.ResourceString.ReferenceData_WebAPI_BindingException_DataTypeIsValid_ButOutOfRangeForTargetParameter_UnknownError, ApplicationResourceDeployment.ObverelSaaS));
                    }
                }
                else
                {
                    throw new ListOfInt32FormatException(ApplicationResourceManager.GetResourceString(ApplicationResourceManager.ResourceString.ReferenceData_WebAPI_BindingException_DelimitedInput, ApplicationResourceDeployment.ObverelSaaS));
                }
            }
            else
            {
                return false;
            }
        }
    }
}
