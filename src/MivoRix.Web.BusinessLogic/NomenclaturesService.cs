/*
 * Serves reference data for charging stations, companies, assets, asset types and system
 * parameters, all through the one injected repository. Charging data is refreshed by fetching a
 * JSON list from an HTTP endpoint, mapping each station and its connections into two flat DTO
 * lists, serializing them as XML without declaration or namespaces, and passing that XML with the
 * user id and current time to the ImportChargers stored procedure. Company and asset writes first
 * run a validation step that rejects blank names and names held by another record. System
 * parameter edits load tracked entities inside one transaction and update only values that
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxteLix.Web.Data;
using Newtonsoft.Json;
using System.Data.SqlClient;
using IxteLix.Web.Common;
using System.Xml.Serialization;
using System.IO;
using System.Net.Http;
using System.Net;
using System.Xml;

namespace MivoRix.Web.BusinessLogic
{
    public class NomenclaturesService : INomenclaturesService
    {
        /// <summary>
        /// The only dependency; every query, write and the stored procedure call in this class go
        /// through it.
        /// </summary>
        private readonly IRepository _repository;

        public NomenclaturesService(IRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// The match is a prefix match, so a postal code of "AB1" also returns stations whose post
        /// code starts "AB12".
        /// </summary>
        public List<ChargersApi> GetChargers(string postalCode)
        {
            return _repository.SetNoTracking<ChargersApi>().Where(record => record.PostCode.StartsWith(postalCode)).ToList();
        }

        /// <summary>
        /// Connection status titles that make a station count as usable in GetChargerStations.
        /// "Unknown" is also the title GetChargersLiveData writes for a connection with no status
        /// type, so such connections still qualify.
        /// </summary>
        private readonly List<string> chargersStatuses = new List<string>
        {
            "Unknown",
            "Partly Operational (Mixed)",
            "Operational",
            "Currently Available (Automated Status)"
        };

        public List<ChargersApi> GetChargerStations()
        {
            // A station is kept when at least one of its connections has a listed status. Include
            // still loads all of that station's connections, including those with other statuses.
            return _repository.SetNoTracking<ChargersApi>().Include(record => record.ChargerConnections).Where(record => record.ChargerConnections.Any(conn => chargersStatuses.Contains(conn.ConnectionStatusTitle))).ToList();
        }

        public ImportStatu GetChargersStatus(out int numberOfChargers)
        {
            // The count and the status lookup are two separate queries. The returned ImportStatu
            // is the row whose ParamName is "ChargersData", with its user loaded, or null if there
            // is no such row.
            numberOfChargers = _repository.SetNoTracking<ChargersApi>().Count();
            return _repository.SetNoTracking<ImportStatu>().Include(x => x.AspNetUser).FirstOrDefault(x => x.ParamName == "ChargersData");
        }

        /// <summary>
        /// Runs the whole refresh: fetch from the API, map to DTOs, serialize to XML, then hand the
        /// XML to ImportChargers with the calling user's id.
        /// </summary>
        public void ReloadChargersFromAPI(string userId)
        {
            using (var strWriter = new StringWriter())
            {
                // Leaving out the XML declaration, and passing the empty namespace set below,
                // keeps @Data down to the bare serialized elements.
                using (var xmlWriter = XmlWriter.Create(strWriter, new XmlWriterSettings { Indent = false, OmitXmlDeclaration = true }))
                {
                    var serializer = new XmlSerializer(typeof(ChargersDTO));
                    serializer.Serialize(xmlWriter, GetChargersLiveData(), new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
                    // @Timestamp is the server's local time from DateTime.Now, not UTC.
                    _repository.Execute("ImportChargers @UserId, @Data, @Timestamp",
                                                            new SqlParameter("@UserId", userId),
                                                            new SqlParameter("@Data", strWriter.ToString()),
                                                            new SqlParameter("@Timestamp", DateTime.Now));
                }
            }
        }

        /// <summary>
        /// Flattens the API response into one list of chargers and one list of connections. Missing
        /// sub-objects become empty strings, and a missing address gives latitude and longitude of
        /// 0.
        /// </summary>
        private ChargersDTO GetChargersLiveData()
        {
            var chargersResponse = GetChargersFromAPI();
            var data = new ChargersDTO
            {
                Chargers = new List<ChargerDTO>(),
                Connections = new List<ChargerConnectionDTO>()
            };

            foreach (var apiCharger in chargersResponse)
            {
                string addressInfoPostCode = null;
                string addressInfoPostDistrict = null;
                // Post code and district are set only when a post code exists; otherwise both stay
                // null. The district is the text before the first space, so "AB12 3CD" gives
                // "AB12", and a post code with no space gives the whole string.
                if (apiCharger.AddressInfo != null && apiCharger.AddressInfo.Postcode != null)
                {
                    addressInfoPostCode = apiCharger.AddressInfo.Postcode;
                    addressInfoPostDistrict = addressInfoPostCode.Split(' ')[0];
                }

                var charger = new ChargerDTO
                {
                    Id = apiCharger.Id,
                    Uuid = apiCharger.Uuid,
                    OperatorInfoTitle = apiCharger.OperatorInfo == null ? string.Empty : apiCharger.OperatorInfo.Title,
                    
                    UsageCost = apiCharger.UsageCost,
                    AddressInfo1 = apiCharger.AddressInfo == null ? string.Empty : apiCharger.AddressInfo.AddressLine1,
                    AddressInfo2 = apiCharger.AddressInfo == null ? string.Empty : apiCharger.AddressInfo.AddressLine2,
                    Town = apiCharger.AddressInfo == null ? string.Empty : apiCharger.AddressInfo.Town,
                    PostCode = addressInfoPostCode,
                    PostDistrict = addressInfoPostDistrict,
                    Lat = Convert.ToDecimal(apiCharger.AddressInfo == null ? 0 : apiCharger.AddressInfo.Latitude),
                    Long = Convert.ToDecimal(apiCharger.AddressInfo == null ? 0 : apiCharger.AddressInfo.Longitude),
                    GeneralComments = apiCharger.GeneralComments,
                    StatusTypeTitle = apiCharger.StatusType == null ? string.Empty : apiCharger.StatusType.Title,
                    DateLastStatusUpdate = apiCharger.DateLastStatusUpdate,
                    DateCreated = apiCharger.DateCreated,
                    DateLastVerified = apiCharger.DateLastVerified
                };

                foreach (var conn in apiCharger.Connections)
                {
                    // Connections go into a separate flat list, so ChargerUuId is the only link
                    // back to the owning charger.
                    var connection = new ChargerConnectionDTO
                    {
                        ConnectionTypeFormalName = conn.ConnectionType == null ? string.Empty : conn.ConnectionType.FormalName,
                        ConnectionTypeTitle = conn.ConnectionType == null ? string.Empty : conn.ConnectionType.Title,
                        ConnectionStatusTitle = conn.StatusType == null ? "Unknown" : conn.StatusType.Title,
                        ConnectionAmps = Convert.ToDecimal(conn.Amps),
                        ConnectionVoltage = Convert.ToDecimal(conn.Voltage),
                        ConnectionPowerkW = Convert.ToDecimal(conn.PowerKW),
                        ConnectionCurrentTypeTitle = conn.CurrentType == null ? string.Empty : conn.CurrentType.Title,
                        Quantity = conn.Quantity ?? 0,
                        ChargerUuId = charger.Uuid,
                    };
                    
                    // Speed bands by power. 0 kW leaves ConnectionSpeed unset. Below 7 kW is SLOW,
                    // 7 to 22 kW inclusive is FAST, and above 22 kW is RAPID. For example, 3.7
                    // gives SLOW, 22 gives FAST and 50 gives RAPID.
                    if (connection.ConnectionPowerkW != 0)
                    {
                        connection.ConnectionSpeed = "SLOW CHARGER";

                        if (connection.ConnectionPowerkW >= 7 && connection.ConnectionPowerkW <= 22)
                        {
                            connection.ConnectionSpeed = "FAST CHARGER";
                        }
                        else if (connection.ConnectionPowerkW > 22)
                        {
                            connection.ConnectionSpeed = "RAPID CHARGER";
                        }
                    }

                    data.Connections.Add(connection);
                }

                // Each charger is added after its connections, and both lists keep the API's
                // order.
                data.Chargers.Add(charger);
            }

            return data;
        }

        /// <summary>
        /// Blocks on the HTTP call with .Result. Any exception during the request or parse is
        /// wrapped with the inner exception kept. A response other than 200 falls through to the
        /// exception after the try block, so callers always get either a parsed list or an
        /// exception.
        /// </summary>
        private List<ChargersApiResponse> GetChargersFromAPI()
        {
            using (var httpClient = new HttpClient())
            {
                try
                {
                    var httpResponseMessage = httpClient.GetAsync(EvConstants.ChargersApiAddress).Result;
                    

                    if (httpResponseMessage.StatusCode == HttpStatusCode.OK)
                    {
                        return JsonConvert.DeserializeObject<List<ChargersApiResponse>>(httpResponseMessage.Content.ReadAsStringAsync().Result);
                    }
                }
                catch (Exception exception)
                {
                    throw new Exception("No response from Chargers API", exception);
                }
                throw new Exception("No response from Chargers API");
            }
        }

        public List<Company> GetCompanies()
        {
            // Companies come back sorted by name with their assets loaded.
            return _repository.SetNoTracking<Company>().Include(record => record.Assets).OrderBy(record => record.Name).ToList();
        }

        public Company GetCompany(int id, params string[] includes)
        {
            // includes are navigation paths passed to Include. The result is null when no company
            // has the id.
            return _repository.SetNoTracking<Company>().Include(includes).FirstOrDefault(record => record.Id == id);
        }

        public void AddCompany(string name)
        {
            Company company = new Company
            {
                Name = name
            };

            // The new company still has its default Id here, so the duplicate check compares its
            // name against every record with a different id.
            ValidateCompany(company);

            _repository.Add(company);
        }

        public void EditCompany(int id, string name)
        {
            Company company = _repository.GetById<Company>(id);

            company.Name = name;

            ValidateCompany(company);

            _repository.Update(company);
        }

        /// <summary>
        /// The check excludes the record's own Id, so saving an edited company under its current
        /// name passes.
        /// </summary>
        private void ValidateCompany(Company company)
        {
            if (string.IsNullOrWhiteSpace(company.Name))
            {
                throw new Exception("Company name cannot be empty.");
            }
            else if (_repository.SetNoTracking<Company>().Any(record => record.Id != company.Id && record.Name == company.Name))
            {
                throw new Exception("Company '" + company.Name + "' already exists in the system.");
            }
        }

        public Asset GetAsset(int id)
        {
            // Loads the owning company with the asset. Returns null if the id is not found.
            return _repository.SetNoTracking<Asset>().Include("Company").FirstOrDefault(record => record.Id == id);
        }

        public int AddAsset(int companyId, string name)
        {
            Asset asset = new Asset
            {
                CompanyId = companyId,
                AssetName = name
            };

            ValidateAsset(asset);

            _repository.Add(asset);

            // Returns the Id read from the entity after the repository's Add.
            return asset.Id;
        }

        public void EditAsset(int id, string name)
        {
            Asset asset = _repository.GetById<Asset>(id);

            asset.AssetName = name;

            ValidateAsset(asset);

            _repository.Update(asset);
        }

        /// <summary>
        /// Asset names must be unique across all assets, whatever their CompanyId. The messages
        /// call an asset a client.
        /// </summary>
        private void ValidateAsset(Asset asset)
        {
            if (string.IsNullOrWhiteSpace(asset.AssetName))
            {
                throw new Exception("Client name cannot be empty.");
            }
            else if (_repository.SetNoTracking<Asset>().Any(record => record.Id != asset.Id && record.AssetName == asset.AssetName))
            {
                throw new Exception("Client '" + asset.AssetName + "' already exists in the system.");
            }
        }

        public List<Asset> GetAssets()
        {
            return _repository.SetNoTracking<Asset>().OrderBy(record => record.AssetName).ToList();
        }

        public List<AssetType> GetAssetTypes()
        {
            return _repository.SetNoTracking<AssetType>().ToList();
        }

        public List<SysParamGroup> GetSysParamGroups(params string[] includes)
        {
            return _repository.SetNoTracking<SysParamGroup>().Include(includes).ToList();
        }

        public SysParamGroup GetSysParamGroup(int groupId, params string[] includes)
        {
            return _repository.SetNoTracking<SysParamGroup>().Include(includes).FirstOrDefault(record => record.Id == groupId);
        }

        public List<SysParam> GetSysParams(int groupId)
        {
            return _repository.SetNoTracking<SysParam>().Where(x => x.SysParamGroupId == groupId).ToList();
        }

        /// <summary>
        /// Uses the tracked Set so the loaded entities can be changed and updated. Entries whose
        /// value is unchanged are skipped. Commit runs only after every entry has been processed,
        /// so an exception in the loop leaves the transaction uncommitted.
        /// </summary>
        public void EditSysParams(Dictionary<int, decimal> records)
        {
            using (var transaction = _repository.BeginTransaction())
            {
                foreach (var record in records)
                {
                    var param = _repository.Set<SysParam>().FirstOrDefault(x => x.Id == record.Key);

                    if (param.ParamValue != record.Value)
                    {
                        param.ParamValue = record.Value;
                        _repository.Update(param);
                    }                    
                }

                transaction.Commit();
            }
        }
    }
}
