/*
 * A site with name, address, postcode, drive time, parking figures, charging bays, asset and asset
 * type, and drive-time districts. Id is the key, and SiteId is a separate nullable number.
 * PostalCodeId, AssetId and AssetTypeId are required. SiteDriveTimeDistricts fills only when
 * loaded.
 */
using System.Collections.Generic;

namespace IxteLix.Web.Data
{
    public class Site
    {
        public int Id { get; set; }
        public int? SiteId { get; set; }
        public string SiteName { get; set; }
        public string Address { get; set; }
        public int PostalCodeId { get; set; }
        public int DriveTime { get; set; }
        public int NumParkingSpaces { get; set; }
        public decimal ParkingOccupacy { get; set; }
        public int ChargingBays { get; set; }
        public int AssetId { get; set; }
        public int AssetTypeId { get; set; }
        public Asset Asset { get; set; }
        public AssetType AssetType { get; set; }
        public PostalCode PostalCode { get; set; }
        public ICollection<SiteDriveTimeDistrict> SiteDriveTimeDistricts { get; set; } = new List<SiteDriveTimeDistrict>();
    }
}
