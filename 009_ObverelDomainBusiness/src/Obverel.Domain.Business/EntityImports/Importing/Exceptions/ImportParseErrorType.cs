/*
 * Classifies an import parse failure as a header, data or file-format problem.
 */
namespace Obverel.Domain.Business.EntityImports.Importing.Exceptions;

public enum ImportParseErrorType
{
    InvalidHeader,
    InvalidData,
    InvalidFileFormat
}
