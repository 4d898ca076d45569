/*
 * A stored charge point with postcode, usage cost, creation date and an optional postal district.
 * IxteLixContext links its connections through Uuid as principal key. The collection starts empty,
 * so a new point can take connections before it is saved.
 */
using System;
using System.Collections.Generic;

namespace IxteLix.Web.Data
{
    public class ChargersApi
    {
        public int Id { get; set; }
        public string Uuid { get; set; }
        public string PostCode { get; set; }
        public string UsageCost { get; set; }
        public DateTime DateCreated { get; set; }
        public int? PostalDistrictId { get; set; }
        public PostalDistrict PostalDistrict { get; set; }
        public ICollection<ChargerConnection> ChargerConnections { get; set; } = new List<ChargerConnection>();
    }
}
