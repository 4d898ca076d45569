namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class CalculationHelper
    {
        public decimal Divide(decimal number, decimal devisor)
        {
            if(devisor == decimal.Zero)
            {
                return decimal.Zero;
            }
            return number/devisor;
        }
    }
}
