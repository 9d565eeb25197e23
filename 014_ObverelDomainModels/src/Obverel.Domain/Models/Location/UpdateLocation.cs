/*
 * Adds the numeric Iid, beside the text Id, to the location fields.
 */
namespace Obverel.Domain.Models.Location
{
    public class UpdateLocation : CreateLocation
    {
        public int Iid { get; set; }
    }
}
