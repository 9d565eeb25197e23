using System.Web.Http;
using Microsoft.Extensions.Logging.Abstractions;
using Obverel.API.Infrastructure;

namespace Obverel.API.Tests;

/// <summary>Test-only controller with the parameter kinds that CustomActionValueBinder binds (an id list, an enum).</summary>
public class EnumAndListTestController() : BaseController(NullLogger<BaseController>.Instance)
{
    /// <summary>
    /// A comma-separated list such as 1,2,3 binds here; a non-int element fails binding.
    /// </summary>
    [HttpGet, Route("v1/test/ids")]
    public int SumIds([FromUri] List<int> ids) => ids.Sum();

    [HttpGet, Route("v1/test/day/{day}")]
    public string Day(DayOfWeek day) => day.ToString();
}
