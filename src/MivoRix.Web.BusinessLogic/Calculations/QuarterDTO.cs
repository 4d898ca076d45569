/*
 * Describes one quarter's date range with sales, charging bays and the growth of each. Year is
 * taken from StartDate, not EndDate. RegionalData has no initial value, so it is null until
 * assigned.
 */
using MivoRix.Web.BusinessLogic.Calculations.DTOs;
using System;
using System.Collections.Generic;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class QuarterDTO
    {
        public int Index { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Sales { get; set; }
        public decimal SalesGrowth { get; set; }
        public int ChargingBays { get; set; }
        public decimal ChargingBaysGrowth { get; set; }
        public int Year { get { return StartDate.Year; } }
        public List<RegionDTO> RegionalData { get; set; }
    }
}
