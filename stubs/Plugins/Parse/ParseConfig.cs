// Stand-in for the Parse SDK's remote config: fetches {"params": {...}} from CONFIG_URL over HTTP (http_proxy honoured).
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    public class ParseConfig
    {
        public const string CONFIG_URL = "http://parse.example/config";

        private readonly JObject _params;

        private ParseConfig(JObject parameters)
        {
            _params = parameters;
        }

        // The last config fetched; empty until a fetch succeeds.
        public static ParseConfig CurrentConfig { get; private set; } = new ParseConfig(new JObject());

        // Faults when the document cannot be fetched or read; CurrentConfig then stays as it was.
        public static async Task<ParseConfig> GetAsync()
        {
            using (HttpClient client = new HttpClient())
            {
                string document = await client.GetStringAsync(CONFIG_URL).ConfigureAwait(false);
                CurrentConfig = new ParseConfig((JObject)JObject.Parse(document)["params"]);
            }
            return CurrentConfig;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            JToken token;
            if (_params.TryGetValue(key, out token))
            {
                try
                {
                    value = token.ToObject<T>();
                    return true;
                }
                catch (Exception)
                {
                }
            }
            value = default(T);
            return false;
        }
    }
}
