/*
 * Declares downloads of program files for a user, each returned as a byte array inside a
 * service-layer response. The three scan methods also return a file name with the content, while
 * the three trak methods return bytes only.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Assets.Interfaces {
    public interface ZenmeRelAssetInteractor {
        Task<ServiceLayerResponse<byte[]>> GetTrakPc(IUserIds initiatingUser);
        Task<ServiceLayerResponse<byte[]>> GetTrakMac(IUserIds initiatingUser);
        Task<ServiceLayerResponse<byte[]>> GetLegacyTrakPc(IUserIds initiatingUser);
        /// <summary>
        /// The tuple members are named, so callers can read fileContent and fileName directly.
        /// </summary>
        Task<ServiceLayerResponse<(byte[] fileContent, string fileName)>> GetLegacyScanPc(IUserIds initiatingUser);
        Task<ServiceLayerResponse<(byte[] fileContent, string fileName)>> GetScanPc(IUserIds initiatingUser);
        Task<ServiceLayerResponse<(byte[] fileContent, string fileName)>> GetScanMac(IUserIds initiatingUser);
    }
}
