namespace Obverel.Domain.Models;

/// <summary>Class for Error objects returned from service methods.</summary>
/// <seealso cref="Information"/>
public class Error : Information
{
}
