/*
 * Plain data record of one audited change: who made it and when, the table, field and row key
 * changed, the old and new values, a change type number and an action id.
 */
using System;

namespace Obverel.Domain.Business.Authentication.Passwords.Models
{
    public class AdminAuditHistory
    {
        #region Properties
        public Guid Id { get; set; }
        public string InitiatingUserId { get; set; }
        public DateTime AuditDate { get; set; }
        public int ChangeTypeId { get; set; }
        public string ChangedTable { get; set; }
        public string ChangedField { get; set; }
        public string RowKey { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public Guid ActionId { get; set; }
        #endregion
    }
}
