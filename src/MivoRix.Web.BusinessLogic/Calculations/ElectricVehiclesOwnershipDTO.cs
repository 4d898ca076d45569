/*
 * Holds one year's private and company electric vehicle counts with a growth figure for each
 * ownership type.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class ElectricVehiclesOwnershipDTO
    {
        public int Year { get; set; }
        public int PrivateVehiclesCount { get; set; }
        public int CompanyVehiclesCount { get; set; }
        public decimal ElectricVehiclesPrivateOwnershipGrowth { get; set; }
        public decimal ElectricVehiclesCompanyOwnershipGrowth { get; set; }
    }
}
