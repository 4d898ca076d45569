namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class CalculationHelper
    {
        /// <summary>
        /// Returns 0 instead of throwing DivideByZeroException when the divisor is zero, so
        /// Divide(5, 0) is 0.
        /// </summary>
        public decimal Divide(decimal number, decimal devisor)
        {
            if(devisor == decimal.Zero)
            {
                return decimal.Zero;
            }
            return number/devisor;
        }

        // Growth of current over previous as a fraction; from nothing it is 1 (0 when both are nothing).
        public decimal Growth(decimal current, decimal previous)
        {
            if(previous == decimal.Zero)
            {
                return System.Math.Sign(current);
            }
            return current/previous - 1;
        }
    }
}
