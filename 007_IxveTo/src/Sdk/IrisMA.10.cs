using System.Globalization;
using System.Net.Http;
using System.Security.Cryptography;
using Google.Protobuf;
using Grpc.Core;
using IxveTo.grpc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxveTo.Sdk
{
    public partial class IrisMA : IIxveTo, IDisposable
    {
        #region Firmware manifest

        /// <summary>
        /// firmware_manifest.json: the release history the update server (or an offline package
        /// folder) publishes.
        /// </summary>
        public class FirmwareManifest
        {
            [JsonProperty("history")]
            public FirmwareHistoryEntry[] History { get; set; }
        }

        public partial class FirmwareHistoryEntry
        {
            [JsonProperty("version")]
            public string Version { get; set; }

            [JsonProperty("api_level")]
            public int ApiLevel { get; set; }
        }

        #endregion
    }
}
