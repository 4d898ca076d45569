/*
 * Describes a brand, its manufacturer and a vehicle count. All setters are private, so values can
 * only be assigned inside the class.
 */
using IxteLix.Web.Data;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class PopularBrandDTO
    {
        public int BrandId { get; private set; }
        public string Brand { get; private set; }
        public int ManufacturerId { get; private set; }
        public string Manufacturer { get; private set; }
        public int NumberOfVehicles { get; private set; }
    }
}
