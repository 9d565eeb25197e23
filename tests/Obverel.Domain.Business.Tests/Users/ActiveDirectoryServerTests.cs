/*
 * Checks that deleting an Active Directory server removes only the scheduled imports tied to that
 * server's parameters id, and then removes its LDAP settings. Every repository is an NSubstitute
 * fake. The transaction manager fake runs the work it is handed, so the deletion steps really
 * execute and can be verified.
 */
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Obverel.Domain.Business.ActiveDirectory;
using Obverel.Domain.Business.ActiveDirectory.Factories.Interfaces;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.IdentityManagement;
using Obverel.Domain.Transactions;
using Xunit;

namespace Obverel.Domain.Business.Tests.Users;

/// <summary>Removing an Active Directory server and what belongs to it; the database is faked.</summary>
public class ActiveDirectoryServerTests
{
    [Fact]
    public async Task Deleting_a_server_deletes_its_scheduled_imports_only()
    {
        var transactions = Substitute.For<ITransactionManager>();
        // Without this the fake would return a default task and never invoke the delegate, so none
        // of the deletes inside the transaction would be recorded.
        transactions.PerformActionInTransactionAsync(Arg.Any<Func<Task>>()).Returns(ci => ci.Arg<Func<Task>>()());
        var mappings = Substitute.For<IActiveDirectoryImportMappingRepository>();
        mappings.GetAllObveRelToADMappings(1).Returns(new Dictionary<string, Dictionary<string, ViewActiveDirectoryImportMapping>>());
        var imports = Substitute.For<IActiveDirectoryScheduledImportRepository>();
        // Schedule 10 belongs to parameters id 1, the server deleted below, while schedule 20
        // belongs to id 2 and must survive.
        imports.GetAll().Returns(new[] { new ViewActiveDirectoryScheduledImport { ScheduleID = 10, ADParametersID = 1 }, new ViewActiveDirectoryScheduledImport { ScheduleID = 20, ADParametersID = 2 } });
        var settings = Substitute.For<ILdapSettingsRepository>();
        var server = new ActiveDirectoryServer(settings, Substitute.For<ILdapServerFactory>(), transactions, mappings, imports, NullLogger<ActiveDirectoryServer>.Instance);

        await server.Delete(1, "admin");

        await imports.Received(1).Delete(10, "admin");
        await imports.DidNotReceive().Delete(20, Arg.Any<string>());
        await settings.Received(1).Delete(1, "admin");
    }
}
