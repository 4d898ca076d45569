namespace MivoRix.Web.BusinessLogic.Calculations
{
    /// <summary>
    /// One yearly value: Year identifies it and Value holds the amount.
    /// </summary>
    public class TonsCO2SavedUpAYear
    {
        public decimal Value { get; set; }
        public int Year { get; set; }
    }
}
