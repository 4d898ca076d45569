/*
 * A stored connection, joined to its charge point by matching ChargerUuId against ChargersApi.Uuid
 * rather than an int id; Quantity may be null.
 */
namespace IxteLix.Web.Data
{
    public class ChargerConnection
    {
        public int Id { get; set; }
        public string ChargerUuId { get; set; }
        public string ConnectionStatusTitle { get; set; }
        public decimal ConnectionPowerkW { get; set; }
        public int? Quantity { get; set; }
    }
}
