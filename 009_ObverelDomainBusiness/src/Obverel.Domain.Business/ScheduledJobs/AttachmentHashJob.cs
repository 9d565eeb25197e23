/*
 * Computes SHA-256 hashes of stored attachment files and records each hash through the repository
 * with hash version 1. As a Quartz job, it reads a List<int> of attachment ids from the merged job
 * data and hashes exactly those. If that list is absent, it searches for unhashed attachments and
 * works through them until a time budget runs out. Both paths end in UpdateAttachmentHash, which
 * skips attachments that are null or already carry a hash version. Failures are caught and logged
 * per attachment, so one unreadable file does not stop the rest.
 */
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Common.Wrappers.Interfaces;
using Microsoft.Extensions.Logging;
using Quartz;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ScheduledJobs
{
    public class AttachmentHashJob(
        IAttachmentIOWrapper attachmentIOWrapper,
        IIssueAttachmentRepository issueAttachmentRepository,
        ILogger<AttachmentHashJob> logger,
        IFileSystemWrapper fileSystemWrapper)
        : IJob
    {
        private readonly IAttachmentIOWrapper _attachmentIOWrapper = attachmentIOWrapper;
        private readonly IIssueAttachmentRepository _issueAttachmentRepository = issueAttachmentRepository;
        private readonly IFileSystemWrapper _fileSystemWrapper = fileSystemWrapper;
        private readonly ILogger<AttachmentHashJob> _logger = logger;

        /// <summary>
        /// Time budget for the batch path: the loop checks it before starting each attachment, so a
        /// hash already in progress finishes even past 10 seconds.
        /// </summary>
        private static readonly TimeSpan _maxBackgroundRunningTime = TimeSpan.FromSeconds(10);
        
        /// <summary>
        /// The triggered job, its trigger and the recurring job all sit in the "DataMigration"
        /// group and differ only by name.
        /// </summary>
        public static readonly JobKey TriggeredJobKey = new("AttachmentHashJob", "DataMigration");
        public static readonly TriggerKey TriggerKey = new("AttachmentHashTrigger", "DataMigration");

        public static readonly JobKey ScheduledJobKey = new("RecurringAttachmentHashJob", "DataMigration");
        
        /// <summary>
        /// Name of the job-data entry that holds the ids to hash; its value must be a
        /// List&lt;int&gt; for the targeted path to run.
        /// </summary>
        public static string JobDataKey = "attachmentIds";
        
        public async Task Execute(IJobExecutionContext context)
        {
            // The "as" cast yields null for a missing entry or any other collection type (an int[]
            // for example), which sends the job to the batch path. An empty list hashes nothing
            // and skips the batch path.
            var attachmentIds = context.MergedJobDataMap.Get(JobDataKey) as List<int>;
            if (attachmentIds is not null)
            {
                foreach (var attachmentId in attachmentIds)
                {
                    await TryUpdateAttachmentHash(attachmentId);
                }
            }
            else
            {
                await TryUpdateOldAttachments();
            }
        }

        private async Task TryUpdateOldAttachments()
        {
            try
            {
                // Only the first page of up to 100 unhashed rows is fetched. Rows hashed in this
                // run move to version 1 and drop out of the filter, so later runs reach the
                // remaining ones.
                var attachments = await _issueAttachmentRepository.Search(new PrivateableAttachmentFilter
                {
                    FileHashVersion = (IntFilter)0, // get any attachments that don't have a hash version generated
                    PageSize = 100,
                    PageNumber = 1
                });

                await UpdateOldAttachments(attachments.Items);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating attachment hash for attachments");
            }
        }

        private async Task UpdateOldAttachments(IList<PrivateableQueriedAttachment> attachments)
        {
            var timer = Stopwatch.StartNew();
            // every attachment is fairly rare so after a few seconds back off and let other stuff run for a while
            for (var i = 0; i < attachments.Count && timer.Elapsed < _maxBackgroundRunningTime; i++)
            {
                try
                {
                    // The try/catch is per item, so a missing file only logs its own id and the
                    // loop continues.
                    await UpdateAttachmentHash(attachments[i], attachments[i].Id);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error updating attachment hash for attachmentId: {attachmentId}", attachments[i].Id);
                }
            }
        }

        private async Task TryUpdateAttachmentHash(int attachmentId)
        {
            try
            {
                _logger.LogTrace("Starting to update attachment hash for attachmentId: {attachmentId}", attachmentId);
                // A lookup that finds nothing is passed on as null and is handled by the null
                // check in UpdateAttachmentHash.
                var attachment = await _issueAttachmentRepository.GetAttachment(new PrivateableAttachmentFilter{ AttachmentId = (IntFilter)attachmentId});
                await UpdateAttachmentHash(attachment, attachmentId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating attachment hash for attachmentId: {attachmentId}", attachmentId);
            }
        }

        private async Task UpdateAttachmentHash(PrivateableQueriedAttachment attachment, int attachmentId)
        {
            // Version 0 marks an attachment as not yet hashed. Checking it here as well makes a
            // targeted id that is already hashed a no-op.
            if (attachment != null && attachment.FileHashVersion == 0)
            {
                // The whole file is read into memory. Its path is the attachment folder combined
                // with the stored FileName.
                var hash = GetFileHash(_fileSystemWrapper.GetFileBytes(Path.Combine(_attachmentIOWrapper.GetAttachmentFolderPath(), attachment.FileName)));
                _logger.LogTrace("attachment ({attachmentId}) has a hash of: {hash}", attachmentId, hash);
                // Version 1 records that the stored hash is an uppercase hex SHA-256 of the file
                // bytes.
                await _issueAttachmentRepository.UpdateHash(attachmentId, hash, 1);
            }
            else
            {
                _logger.LogTrace("attachment ({attachmentId}) does not exist or already has a hash", attachmentId);
            }
        }

        private static string GetFileHash(byte[] attachmentBytes)
        {
            using var sha256 = SHA256.Create();

            var hash = sha256.ComputeHash(attachmentBytes);

            // BitConverter gives dash-separated uppercase pairs, so bytes {0xAB, 0x01} become
            // "AB-01" and then "AB01". A 32-byte digest ends as 64 hex characters.
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }
    }
}
