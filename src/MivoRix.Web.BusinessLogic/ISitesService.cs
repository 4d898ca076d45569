/*
 * Contract for listing and reading sites, adding or editing a site's location, drive time, parking
 * and charging details, and reading postal codes from a stream.
 */
using IxteLix.Web.Data;
using System.Collections.Generic;
using System.IO;

namespace MivoRix.Web.BusinessLogic
{
    public interface ISitesService
    {
        List<Site> GetSites(params string[] includes);
        Site GetSite(int id, params string[] includes);
        List<string> ReadPostalCodes(Stream stream);
        /// <summary>
        /// AddSite returns an int, and siteId here is nullable, unlike EditSite's required id.
        /// </summary>
        int AddSite(int? siteId, string name, string address, string postalCode, int driveTime, int numParkingSpaces, decimal parkingOccupacy, int chargingBays, int assetId, int assetTypeId);
        void EditSite(int id, int? siteId, string name, string address, string postalCode, int driveTime, int numParkingSpaces, decimal parkingOccupacy, int chargingBays, int assetId, int assetTypeId);
    }
}
