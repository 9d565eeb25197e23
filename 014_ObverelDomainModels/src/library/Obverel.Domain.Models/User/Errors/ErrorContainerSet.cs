using Obverel.Domain.Models.User.Errors.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#nullable enable

namespace Obverel.Domain.Models.User.Errors
{
    /// <summary>
    /// An immutable collection of <see cref="IErrorContainer"/>
    /// objects (an error container "set").
    /// </summary>
    public class ErrorContainerSet : ReadOnlyCollection<IErrorContainer>
    {
        /// <summary>
        /// A static instance of <see cref="ErrorContainerSet"/> containing
        /// no error containers.
        /// (Use the semantic "empty" when you would otherwise use null.)
        /// </summary>
        public static ErrorContainerSet Empty { get; } = new ErrorContainerSet(null as IList<IErrorContainer>);

        /// <summary>
        /// Copies the sequence into a new list, so later changes to the source do not show through.
        /// Null gives an empty set.
        /// </summary>
        public ErrorContainerSet(IEnumerable<IErrorContainer>? errors)
            : base((errors ?? Enumerable.Empty<IErrorContainer>()).ToList())
        {

        }

        /// <summary>
        /// Wraps the given list without copying, so later changes to that list show through this
        /// set. Null gives an empty set.
        /// </summary>
        public ErrorContainerSet(IList<IErrorContainer>? errors)
            : base(errors ?? Array.Empty<IErrorContainer>())
        {

        }

        public override string ToString()
        {
            if (Count == 0)
                return string.Empty;

            return string.Join(
                  Environment.NewLine
                , this.Select(x => x.ToString()).Distinct());
        }

        public static ErrorContainerSet FromSingleErrorContainer(
              IErrorContainer errorContainer)
        {
            return new ErrorContainerSet(new IErrorContainer[] { errorContainer });
        }
    }
}
