/*
 * Wraps a value of any type with a flag that records whether a value was set, so a stored null is
 * distinct from no value at all. Implicit conversions wrap and unwrap values, and unwrapping an
 * empty instance throws.
 */
namespace Obverel.Domain.Common.Infrastructure
{
    public struct Optional<TType>
    {
        public Optional(TType value)
        {
            this._value = value;
            this.HasValue = true;
        }

        public TType Value
        {
            get
            {
                if (this.HasValue)
                {
                    return this._value;
                }

                // Reading an unset instance, such as NoValue or default, throws instead of
                // returning default(TType).
                throw new System.ArgumentNullException();
            }
        }

        public bool HasValue { get; }

        public static implicit operator Optional<TType>( TType value )
        {
            return new Optional<TType>( value );
        }

        public static implicit operator TType( Optional<TType> t )
        {
            return t.Value;
        }

        /// <summary>
        /// Never assigned, so it is the default struct with HasValue false.
        /// </summary>
        public static readonly Optional<TType> NoValue;

        public override string ToString()
        {
            if (! this.HasValue)
            {
                return "No Value Set";
            }

            

            // A set value may still be null; for example, new Optional<string>(null) prints
            // "Null".
            if (this.Value == null)
            {
                return "Null";
            }

            return this.Value.ToString();
        }

        private readonly TType _value;
    }
}
