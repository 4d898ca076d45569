/*
 * Contract for reference data: companies and their assets, asset types, charger stations and their
 * import from an external API, and system parameter groups with their editable values.
 */
using IxteLix.Web.Data;
using System.Collections.Generic;

namespace MivoRix.Web.BusinessLogic
{
    public interface INomenclaturesService
    {
        List<Company> GetCompanies();
        /// <summary>
        /// The params array lets callers pass any number of include names, or none, as separate
        /// arguments.
        /// </summary>
        Company GetCompany(int id, params string[] includes);
        void AddCompany(string name);
        void EditCompany(int id, string name);

        Asset GetAsset(int id);
        int AddAsset(int companyId, string name);
        void EditAsset(int id, string name);
        List<Asset> GetAssets();

        List<AssetType> GetAssetTypes();

        List<ChargersApi> GetChargers(string postalCode);
        List<ChargersApi> GetChargerStations();
        /// <summary>
        /// Returns an import status and also hands back the charger count through the out
        /// parameter.
        /// </summary>
        ImportStatu GetChargersStatus(out int numberOfChargers);
        void ReloadChargersFromAPI(string userId);

        List<SysParamGroup> GetSysParamGroups(params string[] includes);
        SysParamGroup GetSysParamGroup(int groupId, params string[] includes);
        List<SysParam> GetSysParams(int groupId);
        void EditSysParams(Dictionary<int, decimal> records);
    }
}
