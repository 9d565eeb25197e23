/*
 * Immutable pair of a customer id and an HTML-email flag, set once at construction through
 * get-only properties.
 */
namespace Obverel.Domain.DataAccess.Models;

public class CsvEmailParameters
{
    public string CustomerId { get; }

    public bool UseHtmlEmail { get; }

    public CsvEmailParameters(string customerId, bool useHtmlEmail) {
        CustomerId = customerId;
        UseHtmlEmail = useHtmlEmail;
    }
}
