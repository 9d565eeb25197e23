// Stand-in for System.Web.Configuration.CustomErrorsSection (System.Web is not on .NET 10): the
// <system.web><customErrors mode="..."/> configuration section.
using System.Configuration;

namespace System.Web.Configuration;

public enum CustomErrorsMode
{
    RemoteOnly,
    On,
    Off
}

public sealed class CustomErrorsSection : ConfigurationSection
{
    [ConfigurationProperty("mode", DefaultValue = CustomErrorsMode.RemoteOnly)]
    public CustomErrorsMode Mode
    {
        get => (CustomErrorsMode)this["mode"];
        set => this["mode"] = value;
    }
}
