/*
 * Stores one workstation audit: a main row in InvAuditItems, then the drives, network adapters,
 * printers, running processes, startup entries and installed programs that belong to it, each in
 * its own child table linked through InvAuditItemId. CreateAssetAudit must run the main insert
 * first, because every child insert needs the key it returns. The six private helpers share one
 * pattern. Each projects its items into anonymous objects whose property names are the column
 * names, compiles a SqlKata insert, and executes it on the shared connection one row at a time.
 * GetAuditSummary reads aggregate figures from a stored procedure.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.Models.AssetManagement;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement
{
    /// <summary>
    /// Both constructor arguments go to DapperRepository, which supplies the _connection field and
    /// the Compile method used throughout this class.
    /// </summary>
    public class AssetAuditRepository : DapperRepository, IAssetAuditRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssetAuditRepository"/> class.
        /// </summary>
        /// <param name="connection">The database connection.</param>
        /// <param name="logger">The logger.</param>
        public AssetAuditRepository(IDbConnection connection, ILogger<AssetAuditRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// The main insert and the child inserts run one after another, each awaited before the
        /// next starts. No transaction is opened in this method, so if one insert throws, the rows
        /// already written stay and the later collections are not inserted.
        /// </summary>
        public async Task CreateAssetAudit(AssetAudit audit, string initiatingUserId)
        {
            // Each property of the anonymous object becomes a column of the same name, so renaming
            // a model property changes the column targeted. returnId: true makes SqlKata append a
            // query for the generated identity, so the compiled SQL yields the new row's key.
            SqlResult insertMainQuery = Compile(
                new Query("InvAuditItems")
                .AsInsert(new
                {
                    audit.ComputerName,
                    audit.Owner,
                    audit.Organization,
                    audit.CurrentUser,
                    audit.CurrentUserSid,
                    audit.OsVersion,
                    audit.OsBuild,
                    audit.OsServicePack,
                    audit.BrowserName,
                    audit.BrowserVersion,
                    audit.MailClient,
                    audit.MailPath,
                    audit.MailVersion,
                    audit.Memory,
                    audit.ProcessorVendor,
                    audit.ProcessorType,
                    audit.ProcessorMhz,
                    audit.NicCount,
                    audit.NicName,
                    audit.NicDescription,
                    audit.MacAddress,
                    audit.IpAddress,
                    audit.AuditDate,
                    audit.Updated,
                    audit.OnHold,
                    audit.AssetTag,
                    audit.Manufacturer,
                    audit.Model,
                    audit.SerialNumber,
                    audit.TrakPcVersion,
                    audit.ProcessorCount,
                    audit.ProcessorMaxMhz,
                    audit.BiosVendor,
                    audit.BiosVersion,
                    audit.BiosDate,
                    audit.MotherboardManufacturer,
                    audit.MotherboardName,
                    audit.MotherboardVersion,
                    audit.MotherboardSerial,
                    audit.EnclosureVendor,
                    audit.EnclosureSerial,
                    audit.EnclosureTag,
                    audit.DisplayName,
                    audit.DisplayVendor,
                    audit.DisplayDriver,
                    audit.DisplayVersion,
                    audit.Archived,
                    audit.AppliedToInvItemId,
                    audit.ComputerDescription,
                    audit.EnclosureType,
                    audit.Source
                }, returnId: true));

            // QuerySingleAsync expects exactly one row, the key produced by returnId, and throws
            // if the statement returns none or several.
            int auditId = await _connection.QuerySingleAsync<int>(insertMainQuery.Sql, insertMainQuery.NamedBindings);

            // Each collection is passed as it is. An empty one inserts nothing, while a null one
            // makes Select throw and stops the remaining inserts.
            await InsertAuditDrives(audit.Drives, auditId);
            // The same auditId goes to every helper, so all child rows from one call point at the
            // one parent row.
            await InsertAuditNics(audit.Nics, auditId);
            await InsertAuditPrinters(audit.Printers, auditId);
            await InsertAuditProcesses(audit.Processes, auditId);
            await InsertAuditStartupItems(audit.Startup, auditId);
            await InsertAuditInstalledPrograms(audit.InstalledPrograms, auditId);
        }

        public async Task<AuditSummary> GetAuditSummary()
        {
            // Runs the stored procedure with no parameters. QuerySingleAsync maps the single
            // result row to AuditSummary by column name and throws if the procedure returns no
            // rows or more than one.
            return await _connection.QuerySingleAsync<AuditSummary>("sp_InvAuditItems_Summary", commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Inserts the audit drives.
        /// </summary>
        /// <param name="drives">The drives.</param>
        /// <param name="auditId">The audit identifier.</param>
        private async Task InsertAuditDrives(IEnumerable<AssetAudit.Drive> drives, int auditId)
        {
            // Select is lazy: the anonymous rows are built one at a time as the loop below
            // enumerates them, and each is stamped with the parent key as InvAuditItemId.
            var drivesToInsert = drives.Select(d =>
                new
                {
                    InvAuditItemId = auditId,
                    d.Letter,
                    d.Type,
                    d.VolumeName,
                    d.Serial,
                    d.FileSystem,
                    d.SizeMb,
                    d.FreeMb,
                    d.AuditDate,
                    d.Updated,
                    d.Archived
                });

            foreach (var drive in drivesToInsert)
            {
                // The false argument is returnId, so no identity query is appended and
                // ExecuteAsync only runs the insert.
                SqlResult insertDriveQuery = Compile(
                    new Query("InvAuditItemsDrives")
                    .AsInsert(drive, false));
                // Each drive takes its own round trip: an audit with 5 drives issues 5 separate
                // INSERT statements.
                await _connection.ExecuteAsync(insertDriveQuery.Sql, insertDriveQuery.NamedBindings);
            }
        }

        /// <summary>
        /// Inserts the audit nics.
        /// </summary>
        /// <param name="nics">The nics.</param>
        /// <param name="auditId">The audit identifier.</param>
        private async Task InsertAuditNics(IEnumerable<AssetAudit.Nic> nics, int auditId)
        {
            // Same shape as the drive rows; every property name here must exist as a column in
            // InvAuditItemsNics.
            var nicsToInsert = nics.Select(n =>
                new
                {
                    InvAuditItemId = auditId,
                    n.Name,
                    n.Description,
                    n.MacAddress,
                    n.IpAddress,
                    n.AuditDate,
                    n.Updated,
                    n.Archived
                });

            foreach (var nic in nicsToInsert)
            {
                SqlResult insertNicQuery = Compile(
                    new Query("InvAuditItemsNics")
                    .AsInsert(nic, false));
                await _connection.ExecuteAsync(insertNicQuery.Sql, insertNicQuery.NamedBindings);
            }
        }

        /// <summary>
        /// Inserts the audit printers.
        /// </summary>
        /// <param name="printers">The printers.</param>
        /// <param name="auditId">The audit identifier.</param>
        private async Task InsertAuditPrinters(IEnumerable<AssetAudit.Printer> printers, int auditId)
        {
            var printersToInsert = printers.Select(p =>
                new
                {
                    InvAuditItemId = auditId,
                    p.Name,
                    p.Port,
                    p.Location,
                    p.AuditDate,
                    p.Updated,
                    p.Archived
                });

            foreach (var printer in printersToInsert)
            {
                // A new Query is built per row because AsInsert takes one object. The compiled SQL
                // text is the same for every printer, and only the bindings differ.
                SqlResult insertPrinterQuery = Compile(
                    new Query("InvAuditItemsPrinters")
                    .AsInsert(printer, false));
                await _connection.ExecuteAsync(insertPrinterQuery.Sql, insertPrinterQuery.NamedBindings);
            }
        }

        /// <summary>
        /// Inserts the audit processes.
        /// </summary>
        /// <param name="processes">The processes.</param>
        /// <param name="auditId">The audit identifier.</param>
        private async Task InsertAuditProcesses(IEnumerable<AssetAudit.Process> processes, int auditId)
        {
            var processesToInsert = processes.Select(p =>
                new
                {
                    InvAuditItemId = auditId,
                    p.Exe,
                    p.Priority,
                    p.AuditDate,
                    p.Updated,
                    p.Archived
                });

            foreach (var process in processesToInsert)
            {
                SqlResult insertProcessQuery = Compile(
                    new Query("InvAuditItemsProcesses")
                    .AsInsert(process, false));
                await _connection.ExecuteAsync(insertProcessQuery.Sql, insertProcessQuery.NamedBindings);
            }
        }

        /// <summary>
        /// Inserts the audit startup items.
        /// </summary>
        /// <param name="processes">The processes.</param>
        /// <param name="auditId">The audit identifier.</param>
        private async Task InsertAuditStartupItems(IEnumerable<AssetAudit.StartupProcess> processes, int auditId)
        {
            // These rows go to InvAuditItemsStartup, a table separate from the
            // InvAuditItemsProcesses rows written by InsertAuditProcesses.
            var processesToInsert = processes.Select(p =>
                new
                {
                    InvAuditItemId = auditId,
                    p.Entry,
                    p.Source,
                    p.Path,
                    p.Manufacturer,
                    p.Description,
                    p.AuditDate,
                    p.Updated,
                    p.Archived
                });

            // Each startup entry is inserted and awaited before the next is compiled, so rows are
            // written in the order the collection yields them.
            foreach (var process in processesToInsert)
            {
                SqlResult insertProcessQuery = Compile(
                    new Query("InvAuditItemsStartup")
                    .AsInsert(process, false));
                await _connection.ExecuteAsync(insertProcessQuery.Sql, insertProcessQuery.NamedBindings);
            }
        }

        /// <summary>
        /// Inserts the audit installed programs.
        /// </summary>
        /// <param name="programs">The programs.</param>
        /// <param name="auditId">The audit identifier.</param>
        private async Task InsertAuditInstalledPrograms(IEnumerable<AssetAudit.Software> programs, int auditId)
        {
            // Software rows go to InvAuditItemsSW; each anonymous property, from RegistryName to
            // Archived, must exist as a column there.
            var programsToInsert = programs.Select(p =>
                new
                {
                    InvAuditItemId = auditId,
                    p.RegistryName,
                    p.Frequency,
                    p.LastUsed,
                    p.Size,
                    p.InstallDate,
                    p.AuditDate,
                    p.Updated,
                    p.Archived
                });

            foreach (var proggie in programsToInsert)
            {
                SqlResult insertStartupQuery = Compile(
                    new Query("InvAuditItemsSW")
                    .AsInsert(proggie, false));
                await _connection.ExecuteAsync(insertStartupQuery.Sql, insertStartupQuery.NamedBindings);
            }
        }
    }
}
