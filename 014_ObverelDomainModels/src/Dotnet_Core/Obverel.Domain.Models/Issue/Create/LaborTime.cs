/*
 * Stores labor as whole hours and minutes. For 2 h 30 min, TotalHours is 2.5 and CalculatedDays is
 * 2.5 / 24, about 0.104.
 */
namespace Obverel.Domain.Models.Issue.Create 
{
	public class LaborTime
    {
        public int Hours { get; set; }
        public int Minutes { get; set; }
        public float TotalHours => Hours + (Minutes / 60.0f);
        public float CalculatedDays => (Hours + (Minutes / 60.0f)) / 24.0f;
        public int? ContractId { get; set; }
    }
}
