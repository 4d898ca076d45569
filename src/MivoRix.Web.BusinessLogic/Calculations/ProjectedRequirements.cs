/*
 * Holds one year's projected local EV penetration and the number of charging bays required.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class ProjectedRequirements
    {
        public int Year { get; set; }
        public decimal LocalEVPenetration { get; set; }
        public int EVChargingBaysRequired { get; set; }
    }
}
