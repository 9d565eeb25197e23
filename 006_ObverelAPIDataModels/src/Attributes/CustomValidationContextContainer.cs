/*
 * Holds the member and container names for one validation run and resolves which class name that
 * run should report. A caller builds it with the two names, may pass in a property bag through
 * SetValidationContextPropertyBag, then calls
 * DetermineMostSpecificClassNameForValidationOperation. A string stored in the bag under
 * "ClassNameUnderValidation" takes precedence over the container name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obverel.API.Data.Models.Infrastructure.Attributes {
    public class CustomValidationContextContainer {
        private IReadOnlyDictionary<Object, Object> _validationContextPropertyBag;
        public String MemberNameForValidation {get;}

        public String ContainerNameForValidation {get;}

        public CustomValidationContextContainer(string memberNameForValidation, string containerNameForValidation) {
            MemberNameForValidation = memberNameForValidation;
            ContainerNameForValidation = containerNameForValidation;
        }

        public void SetValidationContextPropertyBag(IDictionary<Object, Object> validationContextServiceProviderItemsDictionary) {
            if (validationContextServiceProviderItemsDictionary != null) {
                // The entries are copied into a new dictionary before wrapping, so later changes
                // to the caller's dictionary do not show up here. A null argument leaves any
                // earlier snapshot in place.
                _validationContextPropertyBag = new ReadOnlyDictionary<Object, Object>(validationContextServiceProviderItemsDictionary.ToDictionary(kvp => kvp.Key, kvp => kvp.Value));
            }
        }

        public string DetermineMostSpecificClassNameForValidationOperation() {
            object value = null;
            var isClassNameUnderValidationContainedInPropertyBag = _validationContextPropertyBag != null && _validationContextPropertyBag.TryGetValue("ClassNameUnderValidation", out value);
            // The container name is the fallback whenever no usable string is found. For example,
            // with no bag, a missing key, or a value of 42 (which `as string` turns into null),
            // the result is ContainerNameForValidation.
            return (isClassNameUnderValidationContainedInPropertyBag ? value as string : ContainerNameForValidation) ?? ContainerNameForValidation;
        }
    }
}
