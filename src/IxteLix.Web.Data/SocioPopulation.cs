/*
 * The number of people in one district, given by the required DistrictId.
 */
namespace IxteLix.Web.Data
{
    public class SocioPopulation
    {
        public int Id { get; set; }
        public int DistrictId { get; set; }
        public int People { get; set; }
    }
}
