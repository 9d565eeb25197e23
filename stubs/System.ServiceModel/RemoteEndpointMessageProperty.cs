// Stand-in for System.ServiceModel.Channels.RemoteEndpointMessageProperty (WCF server, not on .NET 10): the
// address of the remote client that a self-host puts in the request properties under Name.
namespace System.ServiceModel.Channels;

public sealed class RemoteEndpointMessageProperty
{
    public const string Name = "System.ServiceModel.Channels.RemoteEndpointMessageProperty";

    public RemoteEndpointMessageProperty(string address)
    {
        Address = address;
    }

    public string Address { get; }
}
