/*
 * Manages sites, reading them from and writing them to the repository. Adding or editing a site
 * resolves its postal code to stored coordinates and validates the name and project reference. It
 * then asks a travel-time HTTP service which postcodes lie within an hour's drive. The answer is
 * bucketed into 15, 30, 45 and 60 minute district lists and stored as SiteDriveTimeDistrict rows
 * inside the same transaction as the site write. One lazily created HttpClient, with its API
 * headers, is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using MivoRix.Web.BusinessLogic.Models.Sites;
using IxteLix.Web.Data;
using IxteLix.Web.Common.Enums;
using AutoMapper;
using Newtonsoft.Json;

namespace MivoRix.Web.BusinessLogic
{
    public class SitesService : ISitesService
    {
        private readonly IRepository _repository;
        private readonly IMapper _mapper;

        /// <summary>
        /// Read once when the type is first used; later changes to the settings need a restart to
        /// take effect.
        /// </summary>
        private static readonly string ApiDomainHost = ConfigurationManager.AppSettings["TravelTime.DomainHost"];
        private static readonly string Endpoint = ConfigurationManager.AppSettings["TravelTime.Endpoint"];
        private static readonly string ApiKey = ConfigurationManager.AppSettings["TravelTime.ApiKey"];
        private static readonly string AppId = ConfigurationManager.AppSettings["TravelTime.ApplicationId"];


        /// <summary>
        /// Shared across all SitesService instances and created only on first use by GetHttpClient.
        /// </summary>
        private static System.Net.Http.HttpClient _httpClient;
        private static readonly object _httpClientLock = new object();

        private System.Net.Http.HttpClient GetHttpClient()
        {
            // The lock ensures that concurrent first callers create a single client and add the
            // default headers only once.
            lock (_httpClientLock)
            {
                if (_httpClient == null)
                {
                    _httpClient = new System.Net.Http.HttpClient();
                    _httpClient.BaseAddress = new Uri(Endpoint);
                    _httpClient.DefaultRequestHeaders.Accept.Clear();
                    _httpClient.DefaultRequestHeaders.Accept.Add(
                        new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                    // Overrides the Host header sent with each request with the configured host
                    // name.
                    _httpClient.DefaultRequestHeaders.Host = ApiDomainHost;
                    _httpClient.DefaultRequestHeaders.Add("X-Application-Id", AppId);
                    _httpClient.DefaultRequestHeaders.Add("X-Api-Key", ApiKey);
                }
            }
            return _httpClient;
        }

        public SitesService(IRepository repository, IMapper mapper)
        {
            _repository = repository;
            _mapper = mapper;
        }

        /// <summary>
        /// Returns untracked entities, so changes made to them are not saved through this
        /// repository.
        /// </summary>
        public List<Site> GetSites(params string[] includes)
        {
            return _repository
                .SetNoTracking<Site>()
                .Include(includes)
                .ToList();
        }

        public Site GetSite(int id, params string[] includes)
        {
            return _repository
                  .SetNoTracking<Site>()
                  .Include(includes)
                  .FirstOrDefault(record => record.Id == id);
        }

        /// <summary>
        /// Takes the text before the first space of each line and strips double quotes, then
        /// removes duplicates in first-seen order. For example, the line "AB12 3CD" yields AB12.
        /// Returns null for a null stream, and disposing the reader also disposes the stream.
        /// </summary>
        public List<string> ReadPostalCodes(Stream stream)
        {
            if (stream != null)
            {
                var postalCodes = new List<string>();
                using (var sr = new StreamReader(stream))
                {
                    while (!sr.EndOfStream)
                    {
                        var line = sr.ReadLine();
                        var lineData = line.Split(' ');
                        postalCodes.Add(lineData[0].Replace("\"",""));
                    }

                    postalCodes = postalCodes.Distinct().ToList();
                }
                return postalCodes;
            }

            return null;
        }

        /// <summary>
        /// Uses a tracked query. It throws when the code is unknown or when either coordinate is
        /// missing, so callers can read Lat.Value and Long.Value without checks.
        /// </summary>
        private PostalCode FindPostalCode(string code)
        {
            var item = _repository
                .Set<PostalCode>()
                .FirstOrDefault(x => x.Code == code);

            if (item == null)
            {
                throw new Exception($"Postal code '{code}' does not exist in the database.");
            }

            if (!item.Lat.HasValue || !item.Long.HasValue)
            {
                throw new Exception($"Postal code '{code}' does not have coordinates set in the database.");
            }

            return item;
        }


        /// <summary>
        /// The postal code is checked before any site rules, so an unknown code fails first.
        /// Drive-time rows are attached before Add so that one commit stores the site and its
        /// districts together. A failing travel-time call throws and nothing is committed.
        /// </summary>
        public int AddSite(int? siteId, string name, string address, string postalCode, int driveTime,
            int numParkingSpaces, decimal parkingOccupacy, int chargingBays, int assetId, int assetTypeId)
        {
            
            var postalCodeItem = FindPostalCode(postalCode);

            var site = new Site
            {
                SiteId = siteId,
                SiteName = name,
                Address = address,
                PostalCodeId = postalCodeItem.Id,
                DriveTime = driveTime,
                NumParkingSpaces = numParkingSpaces,
                ParkingOccupacy = parkingOccupacy,
                ChargingBays = chargingBays,
                AssetId = assetId,
                AssetTypeId = assetTypeId
            };

            ValidateSite(site);

            using (var transaction = _repository.BeginTransaction())
            {
                SetSiteDriveTimeSegments(site, postalCodeItem);
                _repository.Add(site);
                transaction.Commit();
            }

            // Read after Add and Commit have run.
            return site.Id;
        }

        /// <summary>
        /// First throws when no site has this id. Drive-time districts are recomputed only when the
        /// postal code changes, which avoids a service call on every edit.
        /// </summary>
        public void EditSite(int id, int? siteId, string name, string address, string postalCode, int driveTime,
            int numParkingSpaces, decimal parkingOccupacy, int chargingBays, int assetId, int assetTypeId)
        {
            var record = _repository.
                Set<Site>()
                .Include("SiteDriveTimeDistricts")
                .First(x => x.Id == id);
            record.SiteId = siteId;
            record.SiteName = name;
            record.Address = address;
            record.DriveTime = driveTime;
            record.NumParkingSpaces = numParkingSpaces;
            record.ParkingOccupacy = parkingOccupacy;
            record.ChargingBays = chargingBays;
            record.AssetId = assetId;
            record.AssetTypeId = assetTypeId;

            // Runs on the edited values before the postal code is resolved, so name and reference
            // errors are reported before postal code errors.
            ValidateSite(record);

            using (var transaction = _repository.BeginTransaction())
            {
                var postalCodeItem = FindPostalCode(postalCode);

                if (record.PostalCodeId != postalCodeItem.Id)
                {
                    record.PostalCodeId = postalCodeItem.Id;
                    SetSiteDriveTimeSegments(record, postalCodeItem);
                }

                _repository.Update(record);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Reads only the first other site whose name or reference matches. A name clash is
        /// therefore reported ahead of a reference clash. When no match exists, existing is null
        /// and both comparisons are false, because the name and reference were already shown to be
        /// non-null.
        /// </summary>
        private void ValidateSite(Site site)
        {
            if (string.IsNullOrWhiteSpace(site.SiteName))
            {
                throw new Exception("Site name cannot be empty.");
            }

            if (site.SiteId == null)
            {
                throw new Exception("Site Project Ref cannot be empty.");
            }

            // Excluding the site's own Id lets an edit keep its current name and reference.
            var existing = _repository
                .SetNoTracking<Site>()
                .FirstOrDefault(record => record.Id != site.Id && (record.SiteName == site.SiteName || record.SiteId == site.SiteId));

            if (existing?.SiteName == site.SiteName)
            {
                throw new Exception($"Site '{site.SiteName}' already exists in the system.");
            }

            if (existing?.SiteId == site.SiteId)
            {
                throw new Exception($"Site with Project Ref '{site.SiteId}' already exists in the system.");
            }
        }

        /// <summary>
        /// Posts a one-hour driving search from the postal code's coordinates, then turns the
        /// answer into district rows for the four segments. Any failure, including a non-success
        /// status raised inside the try, is wrapped in an exception naming the postal code, with
        /// the cause kept as its inner exception.
        /// </summary>
        private  void SetSiteDriveTimeSegments(Site site, PostalCode postalCode)
        {
            PostCodesInDTO postalCodesResult = null;
            var httpClient = GetHttpClient();
            try
            {
                // 3600 seconds matches the largest bucket of 60 minutes, so no returned postcode
                // lies beyond every segment.
                var payload = new PostCodesDTO(postalCode.Lat.Value, postalCode.Long.Value, 3600);
                var jsonPayload = JsonConvert.SerializeObject(payload);

                var buff = System.Text.Encoding.UTF8.GetBytes(jsonPayload);
                var byteContent = new System.Net.Http.ByteArrayContent(buff);
                byteContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                // Blocks on the asynchronous call, so this method completes synchronously within
                // the caller's transaction.
                var responseMessage = httpClient.PostAsync(Endpoint, byteContent).Result;
                if (responseMessage.IsSuccessStatusCode)
                {
                    var responseJson = responseMessage.Content.ReadAsStringAsync().Result;
                    postalCodesResult = JsonConvert.DeserializeObject<PostCodesInDTO>(responseJson);
                }
                else
                {
                    throw new Exception($"The travel-time service answered {(int)responseMessage.StatusCode} {responseMessage.ReasonPhrase}.");
                }
            }
            catch (Exception exception)
            {
                throw new Exception($"The drive-time districts of '{postalCode.Code}' could not be read from the travel-time service.", exception);
            }

            if (postalCodesResult != null)
            {
                var driveTimesModel = ProcessPostalCodesResult(postalCodesResult);
                if (driveTimesModel.Any())
                {
                    // Maps each district name to its id. ToDictionary throws if two districts
                    // share a name.
                    var districtDictionary = _repository
                        .SetNoTracking<PostalDistrict>()
                        .ToDictionary(x => x.District, x=> x.Id);

                    SetSiteDriveTimeSegment(site, driveTimesModel.Segment15, districtDictionary, (int)DriveTimeSegmentIdsEnum.Segment15);
                    SetSiteDriveTimeSegment(site, driveTimesModel.Segment30, districtDictionary, (int)DriveTimeSegmentIdsEnum.Segment30);
                    SetSiteDriveTimeSegment(site, driveTimesModel.Segment45, districtDictionary, (int)DriveTimeSegmentIdsEnum.Segment45);
                    SetSiteDriveTimeSegment(site, driveTimesModel.Segment60, districtDictionary, (int)DriveTimeSegmentIdsEnum.Segment60);
                }
            }
        }

        /// <summary>
        /// Buckets are cumulative: a postcode reached in 1200 seconds (20 minutes) lands in
        /// Segment30, Segment45 and Segment60 but not in Segment15. A travel time of zero or less
        /// is placed in no bucket. Each list holds a district at most once, however many of its
        /// postcodes are returned.
        /// </summary>
        private DriveTimesDTO ProcessPostalCodesResult(PostCodesInDTO postalCodes)
        {
            var result = new DriveTimesDTO();

            foreach (var resultsItem in postalCodes.Results)
            {
                foreach (var postCodeItem in resultsItem.PostCodes)
                {
                    var travelTime = postCodeItem.Properties.FirstOrDefault().TravelTimeInSeconds;
                    // The district is the postal code up to its first space; for example, "AB12
                    // 3CD" gives AB12.
                    var district = postCodeItem.Code.Split(' ')[0];

                    if (travelTime > 0 && 
                        travelTime <= (60 * 15) && 
                        !result.Segment15.Contains(district))
                    {
                        result.Segment15.Add(district);
                    }

                    if (travelTime > 0 && 
                        travelTime <= (60 * 30) && 
                        !result.Segment30.Contains(district))
                    {
                        result.Segment30.Add(district);
                    }

                    if (travelTime > 0 &&
                        travelTime <= (60 * 45) &&
                        !result.Segment45.Contains(district))
                    {
                        result.Segment45.Add(district);
                    }

                    if (travelTime > 0 && 
                        travelTime <= (60 * 60) && 
                        !result.Segment60.Contains(district))
                    {
                        result.Segment60.Add(district);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces this segment's rows: rows already on the site for segmentId are removed from
        /// the collection and deleted. Rows are then added for each district that the dictionary
        /// knows, and unknown districts are skipped. A null list leaves the existing rows
        /// untouched.
        /// </summary>
        private void SetSiteDriveTimeSegment(Site site, List<string> districtBySegment,
            Dictionary<string, int> districts, int segmentId)
        {
            if (districtBySegment != null)
            {
                // ToList copies the matches first, so removing from the collection does not
                // disturb the loop.
                var existing = site.SiteDriveTimeDistricts.Where(record => record.SegmentMinuteId == segmentId).ToList();

                foreach (var existingItem in existing)
                {
                    site.SiteDriveTimeDistricts.Remove(existingItem);
                    _repository.Delete(existingItem);
                }

                foreach (var districtItem in districtBySegment)
                {
                    if (districts.TryGetValue(districtItem, out int districtId))
                    {
                        site.SiteDriveTimeDistricts.Add(new SiteDriveTimeDistrict
                        {
                            SegmentMinuteId = segmentId,
                            DistrictId = districtId
                        });
                    }
                }
            }
        }
    }
}
