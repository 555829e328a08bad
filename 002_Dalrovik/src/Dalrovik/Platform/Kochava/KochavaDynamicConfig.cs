/*
 * Holds identity links that ToJson serializes under "identity_links", for example
 * {"identity_links":{"a":"b"}}.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrovik.Platform.Kochava {
    public class KochavaDynamicConfig {
        [JsonProperty ("identity_links")]
        public Dictionary<string, string> m_identityLinks = new Dictionary<string, string> ();

        public KochavaDynamicConfig () {

        }

        public string ToJson() {
            return JsonConvert.SerializeObject(this);
        }
    }
}
