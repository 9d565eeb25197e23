/*
 * Two ways a Microsoft application authenticates; Secret is 0 and Certificate 1.
 */
namespace Obverel.Domain.Models.Microsoft
{
    public enum MicrosoftApplicationAuthMethod
    {
        Secret,
        Certificate
    }
}
