/*
 * Packs the SMTP result codes of sent emails into a two-column DataTable and wraps it as the
 * single stored procedure parameter named @SentMessagesCollection. GenerateReturnCodeDataTable
 * builds the table, and its result is what
 * GenerateStoredProcedureParametersForUpdatingEmailAfterSend takes.
 */
using Obverel.Domain.Business.OutgoingEmail.Models;
using Obverel.Domain.Common.ExtensionMethods;
using System.Collections.Generic;
using System.Data;

namespace Obverel.Services.Email.Outgoing.Business.Interactors
{
    internal class DataTableInteractor
    {
        public static IDictionary<string, object> GenerateStoredProcedureParametersForUpdatingEmailAfterSend(DataTable dataTableForSentEmailReturnCodes)
        {
            return new Dictionary<string, object>
            {
                { "@SentMessagesCollection", dataTableForSentEmailReturnCodes }
            };
        }

        public static DataTable GenerateReturnCodeDataTable(IEnumerable<SentOutgoingEmailResultCodeContainer> sentEmailReturnCodes)
        {
            DataTable collectionForReturnCodeDataTable = CreateReturnCodeDataTable();

            return PopulateReturnCodeDataTable(sentEmailReturnCodes, collectionForReturnCodeDataTable);
        }

        private static DataTable PopulateReturnCodeDataTable(IEnumerable<SentOutgoingEmailResultCodeContainer> sentEmailReturnCodes, DataTable returnCodeDataTable)
        {
            sentEmailReturnCodes.ForEachWithIndex((emailRow, index) => {
                // Rows.Add fills columns by position, so MessageID lands in ID and
                // SmtpOperationResultCode in SmallIntValue. An empty input yields a table with
                // columns but no rows.
                returnCodeDataTable.Rows.Add(emailRow.MessageID, emailRow.SmtpOperationResultCode);
            });

            return returnCodeDataTable;
        }

        private static DataTable CreateReturnCodeDataTable()
        {
            // The column names, order and types (int, short) fix the row layout that
            // PopulateReturnCodeDataTable relies on.
            return new DataTable
            {
                Columns =
                {
                    { "ID", typeof(int) },
                    { "SmallIntValue", typeof(short) }
                }
            };
        }
    }
}
