/*
 * Serializes a map charger under short JSON names: Lat as x, Long as y, NumberOfBays as n and Type
 * as t. Newtonsoft.Json can still set the private setters because of JsonProperty.
 */
using Newtonsoft.Json;
using System;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class MapChargerDTO
    {
        [JsonProperty("x")]
        public decimal Lat { get; private set; }
        [JsonProperty("y")]
        public decimal Long { get; private set; }
        [JsonProperty("n")]
        public int NumberOfBays { get; private set; }
        [JsonProperty("t")]
        public int Type { get; private set; }
    }
}
