/*
 * Converts JSON text to and from a map of string keys to OpenSectionsModel arrays, with both
 * directions sharing one set of serializer settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DALSALIA.Models
{
    public class BlockSectionModel
    {
        public static Dictionary<string, OpenSectionsModel[]> FromJson(string json) => JsonConvert.DeserializeObject<Dictionary<string, OpenSectionsModel[]>>(json, Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this Dictionary<string, OpenSectionsModel[]> self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Names starting with $ are not read as metadata. Date-like strings stay plain strings
        /// unless a DateTime member asks for one; that member is then read as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            }
        };
    }
}
