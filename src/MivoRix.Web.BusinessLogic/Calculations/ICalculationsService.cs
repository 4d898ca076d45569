using MivoRix.Web.BusinessLogic.Calculations.DTOs;
using MivoRix.Web.BusinessLogic.Calculations.Visuals;
using IxteLix.Web.Data;
using System;
using System.Collections.Generic;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    /// <summary>
    /// National is 0, so a default Markets value means the national side of a local-versus-national
    /// comparison.
    /// </summary>
    public enum Markets
    {
        National = 0,
        Local = 1
    }

    /// <summary>
    /// Most scores compare a local market inside a drive time with the national market. For the
    /// density, reliance, charger density and charging speed scores, counts come as
    /// local-then-national pairs. CalculateNumberOfRegisteredVehiclesPerCharger instead takes the
    /// national pair first. All of these arguments are ints or decimals, so swapping them still
    /// compiles and only gives wrong scores. Weight dictionaries are read by the key names listed
    /// in each summary. Weights are percentages: 40, 30 and 30 sum to 100 and give the full-scale
    /// result, while a set summing to 80 scales it to 80%.
    /// </summary>
    public interface ICalculationsService
    {
        /// <summary>
        /// This is the PEVs Market Density Score
        /// </summary>
        /// <param name="totalEVsLocalMarket">Represents Number of Total EV’s within defined Drive Time </param>
        /// <param name="allCarsLocalMarket">Represents Total Number of Passenger Vehicles within Drive Time</param>
        /// <param name="totalEVsNationalMarket">Represents National EV’s numbers</param>
        /// <param name="allCarsNationalMarket">Represents National total passanger cars</param>
        PEVMarketDensity CalculatePEVDensityScore(int totalEVsLocalMarket, int allCarsLocalMarket, int totalEVsNationalMarket, int allCarsNationalMarket);
        /// <summary>
        /// This is the Market Growth Score
        /// </summary>
        MarketGrowth CalculateMarketGrowthScore(VehiclesDTO vehicles, List<int> distictIds);
        /// <summary>
        /// Takes only vehicles. The overload below also takes district ids, as
        /// CalculateMarketGrowthScore does.
        /// </summary>
        List<MarketGrowthIndex> CalculateMarketGrowthIndex(VehiclesDTO vehicles);
        /// <summary>
        /// The district id list has the same spelling and position as in
        /// CalculateMarketGrowthScore, after the vehicles.
        /// </summary>
        List<MarketGrowthIndex> CalculateMarketGrowthIndex(VehiclesDTO vehicles, List<int> distictIds);
        /// <summary>
        /// This is the Network Reliance Score
        /// </summary>
        /// <param name="totalPureElectricEVsLocalMarket">Number of pure Electrical cars from Local Market</param>
        /// <param name="totalEVsLocalMarket">Number of all Electrical cars from Local Market</param>
        /// <param name="totalPureElectricEVsNationalMarket">Number of pure Electrical cars from National Market</param>
        /// <param name="totalEVsNationalMarket">Number of all Electrical cars from National Market</param>
        NetworkReliance CalculateNetworkRelianceScore(int totalPureElectricEVsLocalMarket, int totalEVsLocalMarket, int totalPureElectricEVsNationalMarket, int totalEVsNationalMarket);
        /// <summary>
        /// This is the EV Market Score
        /// </summary>
        /// <param name="weights">
        /// Parameters from the system that represent values with which we calculate importance of the results.
        /// Importance of the results are defined in gropus of parameters.
        /// Like EV Market Score, Local Charging Natwork Score, Socio Economic Score
        /// These weights needs to represent total amount of 100. 
        /// If total amount is 80 or 120, the scores will be as if the value is 80%% or 120%
        /// Keys are: w_BenchmarkPEVDensity, w_BenchmarkMarketGrowth, w_BenchmarkPevPairing
        /// Values passed should be the arguments of the scores we are looking to Calculate
        /// </param>
        /// <param name="pevDensityScore">PEVs Market Density Score</param>
        /// <param name="marketGrowthScore">Market Growth Score</param>
        /// <param name="networkRelianceScore">Network Reliance Score</param>
        decimal CalculateEVMarketScore(Dictionary<string, decimal> weights, decimal pevDensityScore, decimal marketGrowthScore, decimal networkRelianceScore);
        /// <summary>
        /// This is the Local Charging Network Score
        /// </summary>
        /// <param name="weights">
        /// Parameters from the system that represent values with which we calculate importance of the results.
        /// Importance of the results are defined in gropus of parameters.
        /// Like EV Market Score, Local Charging Natwork Score, Socio Economic Score
        /// These weights needs to represent total amount of 100. 
        /// If total amount is 80 or 120, the scores will be as if the value is 80%% or 120%
        /// Keys are: w_BenchmarkPEVDensity, w_BenchmarkMarketGrowth, w_BenchmarkPevPairing
        /// Values passed should be the arguments of the scores we are looking to Calculate
        /// </param>
        /// <param name="chargerDensityScore">Charger Density Score</param>
        /// <param name="chargingSpeedScore">Charging Speed Score</param>
        decimal CalculateLocalChargingNetworkScore(Dictionary<string, decimal> weights, decimal chargerDensityScore, decimal chargingSpeedScore);
        /// <summary>
        /// This is the Charger Density Score
        /// </summary>
        /// <param name="totalChargersLocalMarket">Represents Total Charger Locations in the defined Drive Time</param>
        /// <param name="allEVsLocalMarket">Represents Total Number of PEV’s within defined Drive Time</param>
        /// <param name="totalChargersNationalMarket">Represents National Charger locations</param>
        /// <param name="allEVsNationalMarket">Represents National PEV’s</param>
        decimal CalculateChargerDensityScore(int totalChargersLocalMarket, int allEVsLocalMarket, int totalChargersNationalMarket, int allEVsNationalMarket);
        /// <summary>
        /// This is the Chargin Speed Score
        /// </summary>
        ChargingSpeedScore CalculateChargingSpeedScore(decimal chargerBayKwLocalMarket, int allChargingBaysLocalMarket, decimal chargerBayKwLNationalMarket, int allChargingBaysNationalMarket);
        /// <summary>
        /// Find Top 3 EV’s in each market
        /// </summary>
        List<PopularEVs> CalculateMostPopularEVs(VehiclesDTO vehicles, List<PopularBrandDTO> popularBrands, DateTime? currentQuarterEndDate = null);
        /// <summary>
        /// Find Top 3 EV’s in each market for arguments
        /// </summary>
        List<PopularEVs> CalculateMostPopularEVs(VehiclesDTO vehicles, List<PopularBrandDTO> popularBrands, List<int> districtIds, int numberOfEVsLocalMarket, int numberOfEVsNationalMarket, int totalCarsLocal, int totalCarsNational);
        /// <summary>
        /// Random calculation just to show values next to categories
        /// </summary>
        MarketIndex CalculateNumberOfRegisteredVehiclesPerCharger(int numberOfEVsNationalMarket, int numberOfChargerBaysNationalMarket, int numberOfEVsLocalMarket, int numberOfChargerBaysLocalMarket);
        /// <summary>
        /// This is the Socio Economic Score
        /// </summary>
        /// <param name="weights">
        /// Parameters from the system that represent values with which we calculate importance of the results.
        /// Importance of the results are defined in gropus of parameters.
        /// Like EV Market Score, Local Charging Natwork Score, Socio Economic Score
        /// These weights needs to represent total amount of 100. 
        /// If total amount is 80 or 120, the scores will be as if the value is 80%% or 120%
        /// Keys are: w_Income, w_Value_Comfort, w_Travel_Distance, w_Parking_Provision, w_Family_Structure
        /// </param>
        /// <param name="carNumbers">Number of River Car types in distict Ids from Local Market</param>
        /// <param name="socioNumbers">Socioeconomic data from upload</param>
        /// <param name="households">Coefficients populated by users in the systems</param>
        /// <param name="parkingCoeficients">Coefficients populated by users in the systems</param>
        /// <param name="driveTimeDestrictsDTO">Constains drive time district ids</param>
        SocioEconomicScore CalculateSocioEconomicScore(Dictionary<string, decimal> weights, CarNumbersDTO carNumbers, SocioNumbersDTO socioNumbers, List<SocioHousehold> households, SocioHouseholdsParking parkingCoeficients, DriveTimeDistrictsDTO driveTimeDestrictsDTO);
        /// <summary>
        /// This is the IxteLix Score
        /// </summary>
        /// <param name="weights">
        /// Parameters from the system that represent values with which we calculate importance of the results.
        /// Importance of the results are defined in gropus of parameters.
        /// Like EV Market Score, Local Charging Natwork Score, Socio Economic Score, Asset/Location Type
        /// These weights needs to represent total amount of 100. 
        /// If total amount is 80 or 120, the scores will be as if the value is 80%% or 120%
        /// Keys are: w_EVMarketScore, w_LocalChargingNetworkScore, w_SocioEconomicScore, w_AssetLocationType
        /// </param>
        /// <param name="evMarketScore">EV Market Score</param>
        /// <param name="localChargingNetworkScore">Local Charging Network Score</param>
        /// <param name="socioEconomicScore">Socio Economic Score</param>
        /// <param name="assetTypeScore">Score which is populated by user in the system</param>
        decimal CalculateIxteLixScore(Dictionary<string, decimal> weights, decimal evMarketScore, decimal localChargingNetworkScore, decimal socioEconomicScore, decimal assetTypeScore);
        /// <summary>
        /// Here we find the number of Chargers based on the Local Market Size EVs and EVLabs score
        /// </summary>
        /// <param name="ixteLixScore">EVLabs score</param>
        /// <param name="siteParkingSpaces">Site parking spaces</param>
        /// <param name="siteParkingOccupancy">Site parking occupancy (Actual Parking Spaces That Are Occupied/100)</param>
        /// <param name="marketProjections">Coefficients representing EV Market Score values by years which are populated by users in the systems</param>
        /// <param name="years">Next 6 (starting with current year) years</param>
        List<ProjectedRequirements> CalculateProjectedRequirements(decimal ixteLixScore, int siteParkingSpaces, decimal siteParkingOccupancy, List<EVMarketProjection> marketProjections, List<int> years);
        /// <summary>
        /// Here we calculate Tons of CO2 saved in a year
        /// </summary>
        /// <param name="vehicles">Up loaded and populated Vehicles by District</param>
        /// <param name="statistics">User populated Statistical information's</param>
        TonsCO2SavedUpAYear CalculateTonsCO2SavedUpAYear(VehiclesDTO vehicles, List<CarStatistic> statistics, int currentQuarterYear, int currentQuarterInder);
        /// <summary>
        /// Or better to say, difference between declaration and previous report's quarterly document date
        /// </summary>
        decimal CalculateAvarageAgeOfEVCars(VehiclesDTO vehicles, DateTime previousQuarterEndDate);
        /// <summary>
        /// Find Top Quartal Sales, Registrations and Brand Yearly ownership
        /// </summary>
        CalculationsWrapperDTO CalculateQuarterlySalesRegistrationsAndYearlyVehiclesOwnershipAndCapabilities(int quarterYear, int quarterIndex, VehiclesDTO vehicles, List<ChargersApi> chargerBays, List<Region> regions);
        /// <summary>
        /// Takes the quarter as a QuarterDTO. CalculateTonsCO2SavedUpAYear and the quarterly sales
        /// method instead take the year and quarter index as two separate ints.
        /// </summary>
        BatterySizeDTO CalculateBatterySizeAverage(VehiclesDTO vehicles, QuarterDTO currentQuarter);
        /// <summary>
        /// Takes only the national kW and bay count. These are the same pair passed third and
        /// fourth to CalculateChargingSpeedScore.
        /// </summary>
        decimal CalculateChargingSpeedAverage(decimal chargerBayKwLNationalMarket, int allChargingBaysNationalMarket);
        /// <summary>
        /// Works from per-quarter session records rather than from VehiclesDTO like most methods
        /// here.
        /// </summary>
        ChargersUsageDTO CalculateChargerUsageSessions(List<QuarterlySessionsPerCharger> quarters);
    }
}
