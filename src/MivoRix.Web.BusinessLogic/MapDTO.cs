/*
 * Map data: optional coordinates (Lat and Long may be null), charger markers and EV counts per
 * district.
 */
using System.Collections.Generic;
using MivoRix.Web.BusinessLogic.Calculations;

namespace MivoRix.Web.BusinessLogic
{
    public class MapDTO
    {
        public decimal? Lat { get; set; }
        public decimal? Long { get; set; }
        public List<MapChargerDTO> Chargers { get; set; }
        public List<DistrictEVsIndex> DistrictEVsConcentration { get; set; }

        /// <summary>
        /// One district's name with the number of EVs in it.
        /// </summary>
        public class DistrictEVsIndex
        {
            public string District { get; set; }
            public int NumberEVs { get; set; }
        }
    }
}
