/*
 * Unit tests for the dashboard rules of CalculationsService, run on in-memory entities. They cover
 * quarterly sales and charging bays across a year boundary, regional totals, charger counts by
 * connection type, cost and creation year, ownership and AC capability, charger usage, CO2 saved,
 * battery size, vehicle age and the market growth index. Expected values are worked by hand from
 * the small data sets built in each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxteLix.Web.Common.Enums;
using IxteLix.Web.Data;
using MivoRix.Web.BusinessLogic.Calculations;
using Xunit;

namespace MivoRix.Web.BusinessLogic.Tests
{
    public class CalculationsServiceDashboardRulesTests
    {
        private readonly CalculationsService _service = new CalculationsService();

        /// <summary>
        /// Builds a charger with the given cost text and creation date. A null regionId leaves
        /// PostalDistrict null, which keeps the charger out of the regional counts (charger c
        /// below). Each connection's ChargerUuId is set to the charger's uuid before the list is
        /// copied.
        /// </summary>
        private static ChargersApi Charger(string uuid, string usageCost, DateTime created, int? regionId, params ChargerConnection[] connections)
        {
            var district = regionId == null ? null : new PostalDistrict { RegionId = regionId, Region = new Region { Id = regionId.Value, Name = "Region " + regionId } };
            foreach (var connection in connections)
            {
                connection.ChargerUuId = uuid;
            }
            return new ChargersApi { Uuid = uuid, UsageCost = usageCost, DateCreated = created, PostalDistrict = district, ChargerConnections = connections.ToList() };
        }

        /// <summary>
        /// Connections default to the Operational status. The tests pass other status titles to
        /// show which ones still count as bays.
        /// </summary>
        private static ChargerConnection Connection(int id, decimal kw, int quantity, string status = "Operational")
        {
            return new ChargerConnection { Id = id, ConnectionPowerkW = kw, Quantity = quantity, ConnectionStatusTitle = status };
        }

        [Fact]
        public void Quarterly_sales_bays_and_yearly_totals_are_counted_across_a_year_boundary()
        {
            var region = new PostalDistrict { RegionId = 1, Region = new Region { Id = 1, Name = "Region 1" } };
            var vehicles = Make.Vehicles(2, new DateTime(2027, 2, 1)).Concat(Make.Vehicles(1, new DateTime(2026, 11, 1)))
                .Concat(Make.Vehicles(1, new DateTime(2020, 5, 1), ownership: 1)).ToList();
            vehicles.ForEach(vehicle => { vehicle.PostalDistrict = region; vehicle.ChargingCapacityAC = 7; });
            vehicles[0].ChargingCapacityAC = 11;
            // Costs: Free counts as free, null as unknown and any other text as charged, as the
            // yearly totals below show. Powers: 3.7 kW is slow, 7 and 22 kW fast, 120 and 150 kW
            // rapid Tesla and 50 kW rapid non-Tesla. The 0 kW connection of c lands in none of the
            // four totals.
            var chargers = new List<ChargersApi>
            {
                Charger("a", "Free", new DateTime(2027, 1, 10), 1,
                    Connection(1, 3.7m, 2), Connection(2, 22m, 1, "Not Operational"), Connection(3, 150m, 2), Connection(4, 50m, 3), Connection(5, 50m, 1)),
                Charger("b", null, new DateTime(2026, 11, 5), 1, Connection(6, 7m, 2), Connection(7, 22m, 1, "Partly Operational (Mixed)")),
                Charger("c", "£0.30/kWh", new DateTime(2015, 6, 1), null, Connection(8, 120m, 4, "Currently Available (Automated Status)"), Connection(9, 0m, 5))
            };

            // Year 2027, quarter 1 is the current quarter. The Region list supplies the regions
            // reported in RegionalData.
            var result = _service.CalculateQuarterlySalesRegistrationsAndYearlyVehiclesOwnershipAndCapabilities(2027, 1, new VehiclesDTO(vehicles), chargers, new List<Region> { new Region { Id = 1, Name = "Region 1" } });

            // Quarters run newest first: [0] is 2027 Q1 and [1] ends on 2026-12-31 with Index 4,
            // so the previous quarter crosses the year. Seven quarters are returned.
            Assert.Equal(new DateTime(2027, 1, 1), result.QuarterlySales[0].StartDate);
            Assert.Equal(new DateTime(2026, 12, 31), result.QuarterlySales[1].EndDate);
            Assert.Equal(4, result.QuarterlySales[1].Index);
            Assert.Equal(7, result.QuarterlySales.Count);
            // Sales count registrations inside each quarter: the two February 2027 EVs against the
            // one from November 2026, so growth is (2 − 1) / 1 = 100%.
            Assert.Equal(new[] { 2, 1 }, new[] { result.QuarterlySales[0].Sales, result.QuarterlySales[1].Sales });
            Assert.Equal(100m, result.QuarterlySales[0].SalesGrowth);
            // Charger a: 2 slow, 2 Tesla rapid and its largest non-Tesla connection (3); b: 3 fast.
            Assert.Equal(new[] { 7, 3 }, new[] { result.QuarterlySales[0].ChargingBays, result.QuarterlySales[1].ChargingBays });
            // Regional figures are cumulative: all 4 EVs of region 1, and 7 + 3 bays from chargers
            // a and b. Charger c has no district and is left out.
            Assert.Equal(new[] { 4, 10 }, new[] { result.RegionalData.Single().EVRegistrations, result.RegionalData.Single().Chargers });

            // Totals span every charger whatever its date: Tesla 6 is 2 from a plus 4 from c. The
            // not-operational 22 kW connection of a is not among the 3 fast bays.
            Assert.Equal(new[] { 2, 3, 6, 3 }, new[] { ChargerConnectionEnum.Slow, ChargerConnectionEnum.Fast, ChargerConnectionEnum.RapidTesla, ChargerConnectionEnum.RapidNonTesla }.Select(type => result.Chargers[type].Total));
            // Yearly totals are keyed by the charger's creation year and split by cost: free slow
            // bays of a in 2027, unknown-cost fast bays of b in 2026, and charged Tesla bays of c
            // in 2015. The 2015 key still holds 0 free bays.
            Assert.Equal(2, result.Chargers[ChargerConnectionEnum.Slow].YearlyFreeTotals[2027]);
            Assert.Equal(3, result.Chargers[ChargerConnectionEnum.Fast].YearlyUnknownTotals[2026]);
            Assert.Equal(4, result.Chargers[ChargerConnectionEnum.RapidTesla].YearlyChargedTotals[2015]);
            Assert.Equal(0, result.Chargers[ChargerConnectionEnum.RapidTesla].YearlyFreeTotals[2015]);
            // No fast bay is free, so the share is 0.
            Assert.Equal(0m, result.Chargers[ChargerConnectionEnum.Fast].FreePercentage);
            Assert.Equal(100m * 5 / 9, result.Chargers[ChargerConnectionEnum.RapidTesla].FreePercentage, 10);

            // The last ownership entry is 2027: the three EVs with no ownership value count as
            // private, and the one with ownership 1 counts as company.
            var ownership2027 = result.YearlyElectricVehiclesOwnership.Last();
            Assert.Equal(new[] { 3, 1 }, new[] { ownership2027.PrivateVehiclesCount, ownership2027.CompanyVehiclesCount });
            Assert.Equal(75m, ownership2027.ElectricVehiclesPrivateOwnershipGrowth);
            // (11 + 7 + 7 + 7) / 4 = 8 across all four vehicles.
            Assert.Equal(8m, result.YearlyChargingCapabilities.Last().AverageCapabilityAC);

            // No chargers at all, and EVs sold only in the current quarter.
            var empty = _service.CalculateQuarterlySalesRegistrationsAndYearlyVehiclesOwnershipAndCapabilities(2027, 1, new VehiclesDTO(vehicles.Take(2).ToList()), new List<ChargersApi>(), new List<Region> { new Region { Id = 1, Name = "Region 1" } });
            // With no chargers at all, the free share comes out as 0.
            Assert.Equal(0m, empty.Chargers[ChargerConnectionEnum.Slow].FreePercentage);
            // Growth from 0 to a positive count is 100%, and from 0 to 0 it is 0%. Sales and
            // registrations rise from none, while bays stay at none.
            Assert.Equal(new[] { 100m, 0m, 100m, 0m }, new[] { empty.QuarterlySales[0].SalesGrowth, empty.QuarterlySales[0].ChargingBaysGrowth, empty.RegionalData.Single().EVRegistrationsGrowth, empty.RegionalData.Single().ChargersGrowth });
        }

        [Fact]
        public void Charger_usage_sessions_compare_the_yearly_averages_per_quarter()
        {
            var quarters = new[] { (2024, 3, 5m), (2024, 4, 5m), (2025, 1, 10m), (2025, 2, 10m), (2025, 3, 10m), (2025, 4, 10m), (2026, 1, 15m), (2026, 2, 15m) }
                .Select(quarter => new QuarterlySessionsPerCharger { QuarterYear = quarter.Item1, QuarterIndex = quarter.Item2, SessionsPerCharger = quarter.Item3 }).ToList();

            // Quarters go in oldest first, and 2026 is the latest year present.
            var usage = _service.CalculateChargerUsageSessions(quarters);

            Assert.Equal(2026, usage.CurrentYear);
            // The 15 sessions of 2026 spread over 91.25 days, a quarter of 365.
            Assert.Equal(15m / 91.25m, usage.ChargerUsageSessionsPerDay, 10);
            // 2026 averages 15 per quarter against 10 in 2025, a 50% rise.
            Assert.Equal(50m, usage.ChargerUsageSessionsGrowthInCurrentYear);
            Assert.Equal(300m, usage.ChargerUsageSessionsGrowthInPreviousYear);
        }

        [Fact]
        public void Co2_saved_counts_evs_to_the_last_full_year_against_a_petrol_or_diesel_car()
        {
            var statistics = new List<CarStatistic>
            {
                new CarStatistic { CO2Emissions = 150, YearlyKmDriven = 12000 },
                new CarStatistic { VehicleElectrictTypeId = 1, CO2Emissions = 0, YearlyKmDriven = 10000 },
                new CarStatistic { VehicleElectrictTypeId = 2, CO2Emissions = 50, YearlyKmDriven = 10000 }
            };
            var vehicles = new VehiclesDTO(Make.Vehicles(2, new DateTime(2025, 3, 1), type: 1).Concat(Make.Vehicles(1, new DateTime(2026, 3, 1), type: 1))
                .Concat(Make.Vehicles(1, new DateTime(2024, 3, 1), type: 2)).Concat(Make.Vehicles(5, new DateTime(2024, 3, 1), type: 3)).ToList());

            // Quarter 3 of 2026 uses 2025, the last full year. Quarter 4 counts 2026 itself.
            var third = _service.CalculateTonsCO2SavedUpAYear(vehicles, statistics, 2026, 3);
            Assert.Equal(2025, third.Year);
            // Tonnes saved per EV = (150 − its type's CO2) × its type's yearly km ÷ 1,000,000. In
            // 2025, two type 1 EVs give 2 × 1.5 and the type 2 EV gives 1 × 1.0, for 4. Type 3 has
            // no statistic and adds nothing.
            Assert.Equal(4m, third.Value);

            var fourth = _service.CalculateTonsCO2SavedUpAYear(vehicles, statistics, 2026, 4);
            Assert.Equal(2026, fourth.Year);
            // The third type 1 EV, registered in 2026, adds another 1.5.
            Assert.Equal(5.5m, fourth.Value);
        }

        [Fact]
        public void Battery_size_age_and_market_growth_index_follow_the_registrations()
        {
            var end = new DateTime(2026, 12, 31);
            var vehicles = new List<Vehicle>
            {
                Make.Vehicle(new DateTime(2026, 5, 1)), Make.Vehicle(new DateTime(2025, 5, 1)), Make.Vehicle(new DateTime(2024, 5, 1)), Make.Vehicle(new DateTime(2024, 6, 1))
            };
            vehicles[0].BatterySize = 60;
            vehicles[1].BatterySize = 40;
            vehicles[2].BatterySize = 20;

            // The fourth vehicle has no battery size set and is not averaged: (60 + 40 + 20) / 3 =
            // 40. Without the 2026 car the average is 30, and 40 against 30 is 33.3% growth.
            var battery = _service.CalculateBatterySizeAverage(new VehiclesDTO(vehicles), new QuarterDTO { StartDate = new DateTime(2026, 10, 1), EndDate = end });
            Assert.Equal(40m, battery.AverageSize);
            Assert.Equal(100m / 3, battery.Growth, 10);

            var ages = new VehiclesDTO(new List<Vehicle> { Make.Vehicle(end.AddDays(-365)), Make.Vehicle(end.AddDays(-730)) });
            // Ages of one and two years average 1.5.
            Assert.Equal(1.5m, _service.CalculateAvarageAgeOfEVCars(ages, end));

            var year = DateTime.Today.Year;
            // Registrations fall in 2010, 2012 (two), 2014 and the current year. The index lists
            // only 2012 and 2014, with running totals 3 and 4, so it leaves out the first year,
            // years without registrations and the current year. DateTime.Today keeps that last
            // case current on any run date.
            var index = _service.CalculateMarketGrowthIndex(new VehiclesDTO(new List<Vehicle>
            {
                Make.Vehicle(new DateTime(2010, 1, 1)), Make.Vehicle(new DateTime(2012, 1, 1)), Make.Vehicle(new DateTime(2012, 2, 1)),
                Make.Vehicle(new DateTime(2014, 1, 1)), Make.Vehicle(new DateTime(year, 1, 1))
            }));
            Assert.Equal(new[] { 2012, 2014 }, index.Select(record => record.Year));
            Assert.Equal(new[] { 3m, 4m }, index.Select(record => record.InNationalMarket));
        }
    }
}
