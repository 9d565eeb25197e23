/*
 * Holds the SQL sort keywords DESC and ASC as static strings.
 */
namespace Obverel.Domain.DataAccess.Models;

public static class SortDirections
{
    public static string Descending = "DESC";

    public static string Ascending = "ASC";
}
