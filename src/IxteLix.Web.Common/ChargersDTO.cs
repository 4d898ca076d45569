/*
 * Pairs the charge point list with one flat list of connections across all of them.
 */
using System.Collections.Generic;

namespace IxteLix.Web.Common
{
    public class ChargersDTO
    {
        public List<ChargerDTO> Chargers { get; set; }
        public List<ChargerConnectionDTO> Connections { get; set; }
    }
}
