/*
 * Export formats numbered from 1; the default value 0 names no format.
 */
namespace Obverel.Domain.Models.Export
{
    public enum ExportType : int
    {
        Excel2007 = 1,
        Csv = 2,
        Html = 3
    }
}
