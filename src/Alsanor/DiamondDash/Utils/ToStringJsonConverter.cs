/*
 * Json.NET converter that writes string values verbatim as raw JSON, without quotes or escaping,
 * so a string already holding JSON text is embedded as JSON; it never reads.
 */
using System;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Utils
{
    public class ToStringJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteRawValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(string).IsAssignableFrom(objectType);
        }

        public override bool CanRead => false;
    }
}
