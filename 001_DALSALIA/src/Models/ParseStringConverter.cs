/*
 * Reads and writes long values that travel as JSON strings, turning "42" into 42 and 42 back into
 * "42".
 */
using System;
using Newtonsoft.Json;

namespace DALSALIA.Models
{
    internal class ParseStringConverter : JsonConverter
    {
        /// <summary>
        /// One shared instance is enough because the converter keeps no state.
        /// </summary>
        public static readonly ParseStringConverter Singleton = new ParseStringConverter();

        public override bool CanConvert(Type t)
        {
            // Applies only to long and long?; any other type is left to Json.NET's default
            // handling.
            return t == typeof(long) || t == typeof(long?);
        }

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            // A JSON null becomes null, which suits long? but has no long value to give.
            if (reader.TokenType == JsonToken.Null)
                return null;

            var value = serializer.Deserialize<string>(reader);
            long l;

            // Int64.TryParse accepts only whole numbers within the long range, so "4.2", "abc" or
            // "99999999999999999999" all reach the throw.
            if (Int64.TryParse(value, out l))
                return l;

            throw new Exception("Cannot unmarshal type long");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }

            var value = (long)untypedValue;
            // The number is written as a string token, so round trips keep the quoted form.
            serializer.Serialize(writer, value.ToString());
        }
    }
}
