/*
 * Average sessions per charger for one quarter, named by QuarterYear and QuarterIndex together.
 */
namespace IxteLix.Web.Data
{
    public class QuarterlySessionsPerCharger
    {
        public int Id { get; set; }
        public int QuarterYear { get; set; }
        public int QuarterIndex { get; set; }
        public decimal SessionsPerCharger { get; set; }
    }
}
