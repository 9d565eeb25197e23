// Stand-in for SecurityDriven.Inferno (not served): wraps a byte array as an ArraySegment.
namespace SecurityDriven.Inferno;

public static class ArraySegmentExtensions
{
    public static ArraySegment<byte> AsArraySegment(this byte[] array) => new(array);
}
