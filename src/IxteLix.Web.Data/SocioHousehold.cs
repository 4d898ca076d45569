/*
 * Counts a district's households by property type. AllProperties is stored on its own, not summed
 * from the other counts, and DistrictId is nullable.
 */
namespace IxteLix.Web.Data
{
    public class SocioHousehold
    {
        public int Id { get; set; }
        public int? DistrictId { get; set; }
        public int Detached { get; set; }
        public int SemiDetached { get; set; }
        public int Terraced { get; set; }
        public int FlatPurposeBuilt { get; set; }
        public int FlatConversion { get; set; }
        public int FlatWithinCommercialBuilding { get; set; }
        public int CaravanOrTemporary { get; set; }
        public int AllProperties { get; set; }
    }
}
