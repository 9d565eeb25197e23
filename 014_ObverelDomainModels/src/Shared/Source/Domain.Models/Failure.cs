/*
 * An Error subtype used for unrecoverable failures; HandleException adds one.
 */
namespace Obverel.Domain.Models;

public class Failure : Error
{
}
