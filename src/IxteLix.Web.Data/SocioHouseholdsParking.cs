/*
 * Holds one decimal for each of the same seven property types that SocioHousehold counts, with no
 * district and no total.
 */
namespace IxteLix.Web.Data
{
    public class SocioHouseholdsParking
    {
        public int Id { get; set; }
        public decimal Detached { get; set; }
        public decimal SemiDetached { get; set; }
        public decimal Terraced { get; set; }
        public decimal FlatPurposeBuilt { get; set; }
        public decimal FlatConversion { get; set; }
        public decimal FlatWithinCommercialBuilding { get; set; }
        public decimal CaravanOrTemporary { get; set; }
    }
}
