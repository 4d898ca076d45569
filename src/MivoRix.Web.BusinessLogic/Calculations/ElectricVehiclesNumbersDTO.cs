/*
 * Counts electric vehicles of three types, optionally limited to a set of districts and scaled by
 * a coefficient. When both quarters are given, each type's total covers registrations up to the
 * current quarter's end, and its growth compares registrations within the two quarters. Growth
 * comes from the inherited CalculationHelper.Growth and is stored as a percentage. Unite adds
 * another instance's type totals into this one.
 */
using IxteLix.Web.Common.Enums;
using IxteLix.Web.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class ElectricVehiclesNumbersDTO : CalculationHelper
    {
        public ElectricVehiclesNumbersDTO(List<Vehicle> vehicles, QuarterDTO currentQuarter = null, QuarterDTO previousQuarter = null, List<int> distictIds = null, decimal? coefficient = null)
        {
            // Quarter figures are computed only when both quarters are supplied. Passing just one
            // quarter is treated as passing none.
            bool calculateQuarter = (currentQuarter != null && previousQuarter != null);

            // A null coefficient becomes 1, leaving counts unscaled.
            coefficient = coefficient ?? 1;

            var selectedVehicles = vehicles;
            if (distictIds != null)
            {
                // Keeps vehicles whose PostalDistrictId is in the list. An empty list removes
                // every vehicle, while null applies no filter.
                selectedVehicles = selectedVehicles.Where(record => distictIds.Contains(record.PostalDistrictId)).ToList();
            }

            // A type with no vehicles has no key, so its total and growth stay at zero.
            var vehiclesByType = selectedVehicles.GroupBy(record => record.VehicleElectrictTypeId).ToDictionary(record => record.Key, record => record.ToList());
            List<Vehicle> data;
            if (vehiclesByType.TryGetValue((int)ElectrictTypesEnum.PureElectric, out data))
            {
                // Convert.ToInt32 on a decimal rounds to the nearest value, with halves going to
                // even: 5 vehicles with a coefficient of 0.5 gives 2.5, which becomes 2.
                this.TotalPureElectric = Convert.ToInt32(data.Count * coefficient.Value);
                if (calculateQuarter)
                {
                    // In quarter mode this replaces the full count with vehicles registered on or
                    // before the quarter's EndDate, still scaled by the coefficient.
                    this.TotalPureElectric = Convert.ToInt32(data.Count(record => record.RegisterDate <= currentQuarter.EndDate) * coefficient.Value);
                    
                    // Both quarter bounds are inclusive. These counts are not scaled, so the
                    // coefficient never affects growth.
                    var current = data.Count(record => currentQuarter.StartDate <= record.RegisterDate && record.RegisterDate <= currentQuarter.EndDate);
                    var previous = data.Count(record => previousQuarter.StartDate <= record.RegisterDate && record.RegisterDate <= previousQuarter.EndDate);

                    // Example: current 6 and previous 4 gives 6/4 - 1 = 0.5, stored as 50.
                    // Previous 0 with current 3 gives 100, and both 0 gives 0.
                    this.PureElectricGrowth = Growth(current, previous) * 100;
                }
            }

            // These are the same scaled-total and quarter-growth steps, applied to plug-in
            // hybrids.
            if (vehiclesByType.TryGetValue((int)ElectrictTypesEnum.PlugInHybrid, out data))
            {
                this.TotalPluginHybrid = Convert.ToInt32(data.Count * coefficient.Value);
                if (calculateQuarter)
                {
                    this.TotalPluginHybrid = Convert.ToInt32(data.Count(record => record.RegisterDate <= currentQuarter.EndDate) * coefficient.Value);

                    var current = data.Count(record => currentQuarter.StartDate <= record.RegisterDate && record.RegisterDate <= currentQuarter.EndDate);
                    var previous = data.Count(record => previousQuarter.StartDate <= record.RegisterDate && record.RegisterDate <= previousQuarter.EndDate);

                    this.PluginHybridGrowth = Growth(current, previous) * 100;
                }
            }

            // These are the same scaled-total and quarter-growth steps, applied to range
            // extenders.
            if (vehiclesByType.TryGetValue((int)ElectrictTypesEnum.RangeExtender, out data))
            {
                this.TotalRangeExtender = Convert.ToInt32(data.Count * coefficient.Value);
                if (calculateQuarter)
                {
                    this.TotalRangeExtender = Convert.ToInt32(data.Count(record => record.RegisterDate <= currentQuarter.EndDate) * coefficient.Value);

                    var current = data.Count(record => currentQuarter.StartDate <= record.RegisterDate && record.RegisterDate <= currentQuarter.EndDate);
                    var previous = data.Count(record => previousQuarter.StartDate <= record.RegisterDate && record.RegisterDate <= previousQuarter.EndDate);

                    this.RangeExtenderGrowth = Growth(current, previous) * 100;
                }
            }
        }

        /// <summary>
        /// Recomputed on every read from the three type totals.
        /// </summary>
        public int Total { get { return TotalPureElectric + TotalPluginHybrid + TotalRangeExtender; } }
        public int TotalPureElectric { get; private set; }
        public int TotalPluginHybrid { get; private set; }
        public int TotalRangeExtender { get; private set; }

        public decimal PureElectricGrowth { get; private set; }
        public decimal PluginHybridGrowth { get; private set; }
        public decimal RangeExtenderGrowth { get; private set; }

        /// <summary>
        /// Only the three totals are added, for example 10 + 5 = 15 pure electric. The growth
        /// values remain this instance's own. The numbers argument must not be null.
        /// </summary>
        public void Unite(ElectricVehiclesNumbersDTO numbers)
        {
            this.TotalPureElectric = this.TotalPureElectric + numbers.TotalPureElectric;
            this.TotalPluginHybrid = this.TotalPluginHybrid + numbers.TotalPluginHybrid;
            this.TotalRangeExtender = this.TotalRangeExtender + numbers.TotalRangeExtender;
        }
    }
}
