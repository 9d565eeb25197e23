/*
 * Maps the IemProcessingTimeLimits element to a type with no members, so nothing inside it is
 * read.
 */
using System.Xml.Serialization;

namespace Obverel.Services.Email.Common.Configuration
{
    [XmlType("IemProcessingTimeLimits")]
    public class IemProcessingTimeLimits
    {
    }
}
