/*
 * Turns a fraction into a percentage rounded to the given digits; for example, 0.12345m with 2
 * gives 12.34, since Math.Round rounds midpoints to even.
 */
using System;

namespace IxteLix.Web.Common
{
    public static class DecimalExtensions
    {
        public static decimal ToPercentage(this decimal value, int digits)
        {
            return Math.Round(value * 100, digits);
        }
    }
}
