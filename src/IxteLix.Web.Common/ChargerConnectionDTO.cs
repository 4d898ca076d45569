/*
 * Carries one connection of a charge point as plain values: type, status and current titles, amps,
 * voltage, power in kW, quantity and speed, tied to its charger by ChargerUuId.
 */
namespace IxteLix.Web.Common
{
    public class ChargerConnectionDTO
    {
        public string ConnectionTypeFormalName { get; set; }
        public string ConnectionTypeTitle { get; set; }
        public string ConnectionStatusTitle { get; set; }
        public decimal ConnectionAmps { get; set; }
        public decimal ConnectionVoltage { get; set; }
        public decimal ConnectionPowerkW { get; set; }
        public string ConnectionCurrentTypeTitle { get; set; }
        public int Quantity { get; set; }
        public string ChargerUuId { get; set; }
        public string ConnectionSpeed { get; set; }
    }
}
