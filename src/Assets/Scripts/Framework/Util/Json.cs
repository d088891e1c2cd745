/*
 * Thin wrappers over Newtonsoft JsonConvert with default settings, used by LocalizationProvider to
 * read its string table.
 */
using Newtonsoft.Json;

namespace Assets.Scripts.Framework.Util
{
    public static class Json
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
