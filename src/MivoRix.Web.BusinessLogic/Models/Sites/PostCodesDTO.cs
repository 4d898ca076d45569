/*
 * Defines the JSON shapes exchanged with a travel-time service. PostCodesDTO,
 * DepartureSearchItemDTO, CoordinatesDTO and TransportationDTO form the request body, and
 * PostCodesInDTO, ResultsDTO, PostCodeItemDTO and PropertyItemDTO form the response.
 * Newtonsoft.Json attributes map each property to its wire name, so renaming a C# property leaves
 * the JSON unchanged but editing an attribute changes it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MivoRix.Web.BusinessLogic.Models.Sites
{
    public class PostCodesDTO
    {
        /// <summary>
        /// Leaves DepartureSearches null; only the other constructor fills it.
        /// </summary>
        public PostCodesDTO() { }

        /// <summary>
        /// Builds a request with exactly one departure search: from the given point, by driving,
        /// starting now, capped at travelTimeInSeconds, and asking only for the travel_time
        /// property.
        /// </summary>
        public PostCodesDTO(decimal latitude, decimal longitude, int travelTimeInSeconds)
        {
            this.DepartureSearches = new List<DepartureSearchItemDTO>
            {
                new DepartureSearchItemDTO
                {
                    // A new GUID string identifies this single search within the request.
                    Id = Guid.NewGuid().ToString(),
                    Coordinates = new CoordinatesDTO
                    {
                        Latitude = latitude,
                        Longitude = longitude
                    },
                    Transportation = new TransportationDTO
                    {
                        Type = "driving"
                    },
                    FormattedDepartureTime = DateTime.Now.ToString("s"),
                    TravelTimeInSeconds = travelTimeInSeconds,
                    Properties = new List<string>{"travel_time" }
                }
            };
        }

        [JsonProperty("departure_searches")]
        public List<DepartureSearchItemDTO> DepartureSearches { get; set; }
    }


    public class DepartureSearchItemDTO
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("coords")]
        public CoordinatesDTO Coordinates { get; set; }

        [JsonProperty("transportation")]
        public TransportationDTO Transportation { get; set; }

        [JsonProperty("departure_time")]
        public string FormattedDepartureTime { get; set; }

        [JsonProperty("travel_time")]
        public int TravelTimeInSeconds { get; set; }

        [JsonProperty("properties")]
        public List<string> Properties { get; set; }
    }

    public class CoordinatesDTO
    {
        [JsonProperty("lat")]
        public decimal Latitude { get; set; }

        [JsonProperty("lng")]
        public decimal Longitude { get; set; }
    }

    public class TransportationDTO
    {
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Root of the response, read by SitesService after a successful post.
    /// </summary>
    public class PostCodesInDTO
    {
        [JsonProperty("results")]
        public List<ResultsDTO> Results { get; set; }
    }

    public class ResultsDTO
    {
        [JsonProperty("search_id")]
        public string SearchId { get; set; }

        [JsonProperty("postcodes")]
        public List<PostCodeItemDTO> PostCodes { get; set; }
    }

    /// <summary>
    /// Code is a full postal code; SitesService keeps only the part before the first space as the
    /// district.
    /// </summary>
    public class PostCodeItemDTO
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("properties")]
        public List<PropertyItemDTO> Properties { get; set; }
    }

    /// <summary>
    /// Travel time in seconds; SitesService reads only the first item of each Properties list.
    /// </summary>
    public class PropertyItemDTO
    {
        [JsonProperty("travel_time")]
        public int TravelTimeInSeconds { get; set; }
    }

}
