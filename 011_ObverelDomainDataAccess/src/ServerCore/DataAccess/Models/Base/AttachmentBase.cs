/*
 * Shared attachment fields behind the asset, software and TrakPC attachment types, implementing
 * IAttachment. The constructor starts FileSize at 0, and CreatedDate is nullable here, unlike in
 * QueriedAttachmentBase.
 */
using System;
using Obverel.Domain.DataAccess.Models.Interfaces;

namespace Obverel.Domain.DataAccess.Models.Base
{
    public class AttachmentBase : IAttachment
    {
        
        public AttachmentBase()
        {
            FileSize = 0;
        }

        public int AttachmentID { get; set; }
        public string FileName { get; set; }
        public string OrigFileName { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public long FileSize { get; set; }
    }
}
