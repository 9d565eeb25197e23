/*
 * Describes an email attachment by display name, full path and raw byte contents.
 */
namespace Obverel.Domain.Business.OutgoingEmail.Interfaces
{
    public interface IAttachment
    {
        string DisplayFileName { get; }
        string FullPath { get; }
        byte[] Contents { get; }
    }
}
