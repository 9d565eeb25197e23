/// <summary>
/// Lists the four keys that API token searches can be sorted by.
/// </summary>
public enum ApiTokenSortOptions
{
	UserName,
	Name,
	ExpirationDate,
    ModifiedDate
}
