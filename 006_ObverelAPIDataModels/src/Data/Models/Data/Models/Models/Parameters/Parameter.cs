using Obverel.API.Data.Models.Infrastructure;

namespace Obverel.API.Data.Models.Models.Parameters
{
    /// <summary>
    /// One application parameter (table dbo.Parameters, mapped by <see cref="ParameterConfiguration"/>).
    /// </summary>
    public class Parameter : Entity
    {
        public string ParameterName { get; set; }

        public string ParameterValue { get; set; }

        public string ModifiedBy { get; set; }
    }
}
