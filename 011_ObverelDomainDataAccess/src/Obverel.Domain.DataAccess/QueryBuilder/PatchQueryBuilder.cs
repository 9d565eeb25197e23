/*
 * Builds a column-to-value dictionary for an UPDATE from a patch request. Each Add*Column call
 * looks up the operation for one path; when one exists it adds the column, using the removal value
 * for Remove and the operation's typed value otherwise, and when none exists the dictionary is
 * left unchanged. Calls chain fluently, and async overloads let a column's string value be fetched
 * from an int. Entries go in through IDictionary.Add, so adding the same column twice throws
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;

namespace Obverel.Domain.DataAccess.QueryBuilder
{
    internal static class PatchQueryBuilder
    {
        /// <summary>
        /// Adds the audit columns without looking at the patch, stamped with local time; calling it
        /// twice, or after those keys exist, throws.
        /// </summary>
        public static IDictionary<string, object> AddModifiedBy(this IDictionary<string, object> list, string initiatingUserId)
        {
            list.Add("ModifiedBy", initiatingUserId);
            list.Add("ModifiedDate", DateTime.Now);
            return list;
        }

        /// <summary>
        /// Remove stores an empty string. Any other op passes the operation's IntValue to
        /// queryValue and stores the awaited string, e.g. IntValue 3 → queryValue(3).
        /// </summary>
        public static System.Threading.Tasks.Task<IDictionary<string, object>> AddStringFromIntColumn(this IDictionary<string, object> list, IPatch request, string columnName, string path, Func<int, System.Threading.Tasks.Task<string>> queryValue)
        {
            return UpdateIfPatchExists(list, request, path, async (l, operation) =>
            {
                if (operation.Op == PatchOperation.Remove)
                {
                    l.Add(columnName, string.Empty);
                }
                else
                {
                    l.Add(columnName, await queryValue.Invoke(operation.IntValue));
                }

                return l;
            });
        }

        /// <summary>
        /// Overload for chaining after an earlier async step; the previous dictionary is awaited
        /// only if this path has an operation, otherwise the incoming task is returned as is.
        /// </summary>
        public static System.Threading.Tasks.Task<IDictionary<string, object>> AddStringFromIntColumn(this System.Threading.Tasks.Task<IDictionary<string, object>> list, IPatch request, string columnName, string path, Func<int, System.Threading.Tasks.Task<string>> queryValue)
        {
            return UpdateIfPatchExists(list, request, path, async (l, operation) =>
            {
                var resolvedList = await l;
                if (operation.Op == PatchOperation.Remove)
                {
                    resolvedList.Add(columnName, string.Empty);
                }
                else
                {
                    resolvedList.Add(columnName, await queryValue.Invoke(operation.IntValue));
                }

                return resolvedList;
            });
        }

        /// <summary>
        /// Remove stores null; other ops store BoolValue.
        /// </summary>
        public static IDictionary<string, object> AddBoolColumn(this IDictionary<string, object> list, IPatch request, string columnName, string path)
        {
            return UpdateIfPatchExists(list, request, path, (l, operation) => AddColumn(l, operation.Op, columnName,
                operation.BoolValue, null));
        }

        public static IDictionary<string, object> AddDateColumn(this IDictionary<string, object> list, IPatch request, string columnName, string path)
        {
            return UpdateIfPatchExists(list, request, path, (l, operation) => AddColumn(l, operation.Op, columnName,
                operation.DateValue, null));
        }

        public static IDictionary<string, object> AddIntColumn(this IDictionary<string, object> list, IPatch request, string columnName, string path)
        {
            return UpdateIfPatchExists(list, request, path, (l, operation) => AddColumn(l, operation.Op, columnName,
                operation.IntValue, null));
        }

        /// <summary>
        /// Encode runs on StringValue before the op is checked, even for Remove, but for Remove its
        /// result is discarded and an empty string is stored.
        /// </summary>
        public static IDictionary<string, object> AddStringColumn(this IDictionary<string, object> list, IPatch request, string columnName, string path, Encoder encoder)
        {
            return UpdateIfPatchExists(list, request, path, (l, operation) => AddColumn(l, operation.Op, columnName,
                encoder.Encode(operation.StringValue), string.Empty));
        }

        /// <summary>
        /// The three UpdateIfPatchExists overloads share one rule: with no operation for the path,
        /// the input is passed back unchanged; otherwise the add callback builds the result.
        /// </summary>
        private static IDictionary<string, object> UpdateIfPatchExists(this IDictionary<string, object> list, IPatch request, string path, Func<IDictionary<string, object>, PatchRequest, IDictionary<string, object>> add)
        {
            var operation = request.GetPatchRequest(path);
            if (operation == null)
            {
                return list;
            }

            return add(list, operation);
        }

        private static System.Threading.Tasks.Task<IDictionary<string, object>> UpdateIfPatchExists(this System.Threading.Tasks.Task<IDictionary<string, object>> list, IPatch request, string path, Func<System.Threading.Tasks.Task<IDictionary<string, object>>, PatchRequest, System.Threading.Tasks.Task<IDictionary<string, object>>> add)
        {
            var operation = request.GetPatchRequest(path);
            if (operation == null)
            {
                return list;
            }

            return add(list, operation);
        }

        private static System.Threading.Tasks.Task<IDictionary<string, object>> UpdateIfPatchExists(this IDictionary<string, object> list, IPatch request, string path, Func<IDictionary<string, object>, PatchRequest, System.Threading.Tasks.Task<IDictionary<string, object>>> add)
        {
            var operation = request.GetPatchRequest(path);
            if (operation == null)
            {
                // Wraps the unchanged dictionary in a completed task, so the async chain continues
                // even when the path is absent.
                return System.Threading.Tasks.Task.FromResult(list);
            }

            return add(list, operation);
        }

        private static IDictionary<string, object> AddColumn(this IDictionary<string, object> list, PatchOperation op, string columnName, object addValue, object removeValue)
        {
            list.Add(columnName, op == PatchOperation.Remove ? removeValue : addValue);
            return list;
        }

        /// <summary>
        /// Paths match case-insensitively and only the first matching operation is used; later
        /// operations on the same path are ignored, and null is returned when none match.
        /// </summary>
        private static PatchRequest GetPatchRequest(this IPatch request, string path)
        {
            return request.Operations.FirstOrDefault(x => x.Path.Equals(path, StringComparison.OrdinalIgnoreCase));
        }
    }
}
