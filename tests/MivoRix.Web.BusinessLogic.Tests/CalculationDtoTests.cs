/*
 * Unit tests for two calculation DTOs built straight from entity lists. ElectricVehiclesNumbersDTO
 * counts EVs by electric type, either within districts, scaled by a coefficient or bounded by
 * quarters, and can be united with another. DriveTimeDistrictsDTO groups drive-time districts by
 * segment and writes their ids as XML.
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
    public class CalculationDtoTests
    {
        [Fact]
        public void Electric_vehicle_numbers_count_by_type_within_districts_or_scaled_by_a_coefficient()
        {
            // Type 1 is pure electric, 2 plug-in hybrid and 3 range extender, as the counts below
            // show. District 1 has 2 + 1 vehicles and district 2 has 1 + 3.
            var vehicles = Make.Vehicles(2, new DateTime(2020, 1, 1), district: 1, type: 1)
                .Concat(Make.Vehicles(1, new DateTime(2020, 1, 1), district: 2, type: 1))
                .Concat(Make.Vehicles(1, new DateTime(2020, 1, 1), district: 1, type: 2))
                .Concat(Make.Vehicles(3, new DateTime(2020, 1, 1), district: 2, type: 3))
                .ToList();

            var local = new ElectricVehiclesNumbersDTO(vehicles, distictIds: new List<int> { 1 });
            // Only district 1 counts: 2 pure electric, 1 plug-in hybrid and no range extender, for
            // a Total of 3.
            Assert.Equal(new[] { 2, 1, 0, 3 }, new[] { local.TotalPureElectric, local.TotalPluginHybrid, local.TotalRangeExtender, local.Total });

            // With no districts, all vehicles count and each type's total is scaled by 0.5, then
            // rounded half to even: 3 becomes 1.5 and then 2, 1 becomes 0.5 and then 0.
            var scaled = new ElectricVehiclesNumbersDTO(vehicles, coefficient: 0.5m);
            Assert.Equal(new[] { 2, 0, 2 }, new[] { scaled.TotalPureElectric, scaled.TotalPluginHybrid, scaled.TotalRangeExtender });

            // Unite adds the other object's counts: 3 + (2 + 0 + 2) = 7.
            local.Unite(scaled);
            Assert.Equal(7, local.Total);
        }

        [Fact]
        public void Electric_vehicle_numbers_with_quarters_count_up_to_the_current_quarter_and_its_growth()
        {
            // Q4 2026 is the current quarter and Q3 the previous one. The January 2027 EV falls
            // after the current quarter.
            var current = new QuarterDTO { StartDate = new DateTime(2026, 10, 1), EndDate = new DateTime(2026, 12, 31) };
            var previous = new QuarterDTO { StartDate = new DateTime(2026, 7, 1), EndDate = new DateTime(2026, 9, 30) };
            var vehicles = Make.Vehicles(2, new DateTime(2026, 11, 1), type: 1)
                .Concat(Make.Vehicles(1, new DateTime(2026, 8, 1), type: 1))
                .Concat(Make.Vehicles(1, new DateTime(2020, 1, 1), type: 1))
                .Concat(Make.Vehicles(1, new DateTime(2027, 1, 2), type: 1))
                .Concat(Make.Vehicles(1, new DateTime(2026, 12, 1), type: 2))
                .ToList();

            var numbers = new ElectricVehiclesNumbersDTO(vehicles, current, previous);

            // Counts run to the end of the current quarter: the 2020, August and two November EVs
            // make 4, and the 2027 one is left out.
            Assert.Equal(4, numbers.TotalPureElectric);
            Assert.Equal(100m, numbers.PureElectricGrowth);
            // The single plug-in hybrid, from December, has none before it, and growth from 0
            // comes out as 100.
            Assert.Equal(100m, numbers.PluginHybridGrowth);
        }

        [Fact]
        public void Drive_time_districts_split_by_segment_and_write_the_ids_as_xml()
        {
            // SegmentMinuteId 1 lands in Segment15 and 4 in Segment60, so district 1 appears in
            // both.
            var districts = new List<SiteDriveTimeDistrict>
            {
                new SiteDriveTimeDistrict { SegmentMinuteId = 1, DistrictId = 1, PostalDistrict = new PostalDistrict { District = "SL1" } },
                new SiteDriveTimeDistrict { SegmentMinuteId = 4, DistrictId = 1, PostalDistrict = new PostalDistrict { District = "SL1" } },
                new SiteDriveTimeDistrict { SegmentMinuteId = 4, DistrictId = 7, PostalDistrict = new PostalDistrict { District = "RG1" } }
            };

            var dto = new DriveTimeDistrictsDTO(districts);

            Assert.Equal(new[] { 1 }, dto.GetDistrictIds(DriveTimeSegmentIdsEnum.Segment15));
            // A segment with no districts, or a null segment, gives null rather than an empty
            // list.
            Assert.Null(dto.GetDistrictIds(DriveTimeSegmentIdsEnum.Segment30));
            Assert.Null(dto.GetDistrictIds(null));
            // Names come from each row's PostalDistrict.
            Assert.Equal(new[] { "SL1", "RG1" }, dto.GetDistrictNames(DriveTimeSegmentIdsEnum.Segment60));
            // ToXml writes each id as an id element inside one ids element. Null gives an empty
            // ids element.
            Assert.Equal("<ids><id>1</id><id>7</id></ids>", dto.ToXml(dto.Segment60));
            Assert.Equal("<ids />", dto.ToXml(null));
            // A null district list leaves the segments null.
            Assert.Null(new DriveTimeDistrictsDTO(null).Segment60);
        }
    }
}
