namespace Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces
{
    /// <summary>
    /// Marks an Active Directory mapping that is resolved against a user by the common
    /// group / distinguished-name resolvers.
    /// </summary>
    public interface IUsableWithCommonMappingResolvers
    {
    }
}
