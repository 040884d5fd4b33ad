/*
 * A Json.NET converter that reads booleans sent as 1/0 or true/false and writes them back as
 * numbers.
 */
using System;
using Newtonsoft.Json;

namespace WeldeRex.Shared.Utility
{
    public class ServerBoolConvert : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(bool);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = reader.Value?.ToString();
            // Only "1" or a case-insensitive "true" reads as true; "0", "2", null and any other
            // text read as false.
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes 1 or 0 as a JSON number, not as a JSON boolean.
            writer.WriteValue((bool)value ? 1 : 0);
        }
    }
}

namespace WeldeRex.Shared.Command { }
namespace WeldeRex.Shared.Server { }
namespace WeldeRex.Teacher.Config { }
namespace WeldeRex.Teacher.Utility.Extensions { }
namespace WeldeRex.Teacher.Resources { }
namespace WeldeRex.Teacher.CommControls.DataTemplate { }
namespace WeldeRex.Teacher.Page.Subject { }
