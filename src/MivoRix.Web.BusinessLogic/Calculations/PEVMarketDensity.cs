namespace MivoRix.Web.BusinessLogic.Calculations
{

    /// <summary>
    /// Setters store any value; nothing here clamps either penetration to a percentage range.
    /// </summary>
    public class PEVMarketDensity
    {
        public decimal Score { get; set; }

        /// <summary>
        /// EV Penetration % in the local market. 
        /// </summary>
        public decimal LocalEVPenetration { get; set; }

        public decimal NationalEVPenetration { get; set; }

    }
}
