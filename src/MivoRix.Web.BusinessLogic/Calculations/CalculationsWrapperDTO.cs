/*
 * Bundles regional, quarterly, yearly ownership and yearly charging-capability lists with chargers
 * keyed by connection type into one container. Each collection starts empty, so readers can
 * enumerate or add to it without a null check unless a caller assigns null.
 */
using IxteLix.Web.Common.Enums;
using MivoRix.Web.BusinessLogic.Calculations.DTOs;
using System.Collections.Generic;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class CalculationsWrapperDTO
    {
        public List<RegionDTO> RegionalData { get; set; } = new List<RegionDTO>();
        public List<QuarterDTO> QuarterlySales { get; set; } = new List<QuarterDTO>();
        public List<ElectricVehiclesOwnershipDTO> YearlyElectricVehiclesOwnership { get; set; } = new List<ElectricVehiclesOwnershipDTO>();
        public List<ChargingCapabilitiesDTO> YearlyChargingCapabilities { get; set; } = new List<ChargingCapabilitiesDTO>();
        /// <summary>
        /// Dictionary keys are unique, so there is at most one ChargerDTO per connection type.
        /// </summary>
        public Dictionary<ChargerConnectionEnum, ChargerDTO> Chargers { get; set; } = new Dictionary<ChargerConnectionEnum, ChargerDTO>();
    }
}
