using System.Globalization;
using System.Net.Http;
using System.Security.Cryptography;
using Google.Protobuf;
using Grpc.Core;
using IxveTo.grpc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;
using Google.Protobuf.WellKnownTypes;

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

        #region Firmware update server

        /// <summary>
        /// Setting that points firmware status and update at another update server: an http(s) URL
        /// or a local folder (or file:// URL) holding firmware_manifest.json and the packages.
        /// </summary>
        public const string FirmwareUpdateServerSetting = "IXVETO_SDK_FIRMWARE_UPDATE_URL";

        /// <summary>True when firmware_test_config.json selects the internal (S3) update bucket.</summary>
        private static bool UseInternalUpdateServerOverride()
        {
            return FirmwareUpdateConfigService.TryLoadDefaultDocument(out _)?.CanUseInternalBucket() ?? false;
        }

        /// <summary>The release track firmware_test_config.json prefers; "stable" otherwise.</summary>
        private static string GetPreferredFirmwareReleaseTrack()
        {
            string track = FirmwareUpdateConfigService.TryLoadDefaultDocument(out _)?.GetConfiguredPreferredReleaseTrack();
            return string.IsNullOrWhiteSpace(track) ? "stable" : track;
        }

        /// <summary>
        /// The update server in use: the IXVETO_SDK_FIRMWARE_UPDATE_URL setting when given, else the
        /// internal bucket of firmware_test_config.json when it is usable, else the public server.
        /// </summary>
        private static IrisMAFirmwareUpdateEndpointInfo ResolveFirmwareUpdateEndpointInfo(bool? useInternalUpdateServer = null)
        {
            string track = GetPreferredFirmwareReleaseTrack();
            string configured = Environment.GetEnvironmentVariable(FirmwareUpdateServerSetting);
            if (!string.IsNullOrWhiteSpace(configured))
            {
                string baseUrl = configured.Trim();
                return new IrisMAFirmwareUpdateEndpointInfo(baseUrl, CombineUpdateServerPath(baseUrl, FIRMWARE_MANIFEST_FILE_NAME), "Configured update server",
                    $"Firmware update server from {FirmwareUpdateServerSetting}: {baseUrl}", false, "configured", track, string.Empty);
            }

            var document = FirmwareUpdateConfigService.TryLoadDefaultDocument(out string diagnostic);
            if (document != null && (useInternalUpdateServer ?? UseInternalUpdateServerOverride()))
            {
                string baseUrl = document.GetBaseUrl();
                return new IrisMAFirmwareUpdateEndpointInfo(baseUrl, baseUrl + FIRMWARE_MANIFEST_FILE_NAME, "Internal update server",
                    $"Internal firmware bucket {baseUrl}", true, document.GetEffectiveInternalUpdateServerEnvironment(), track, diagnostic);
            }

            return new IrisMAFirmwareUpdateEndpointInfo(FirmwareUpdateConfigService.PublicUpdateServerUrl,
                FirmwareUpdateConfigService.PublicUpdateServerUrl + FIRMWARE_MANIFEST_FILE_NAME, "Public update server",
                $"Public firmware server {FirmwareUpdateConfigService.PublicUpdateServerUrl}", false,
                FirmwareUpdateConfigService.PublicUpdateServerEnvironmentName, track, diagnostic);
        }

        /// <summary>A file under the server's base: a path for a local folder, else a URL.</summary>
        private static string CombineUpdateServerPath(string baseUrl, string relative)
        {
            if (Uri.TryCreate(relative, UriKind.Absolute, out Uri absolute) && !absolute.IsFile)
            {
                return relative;
            }
            if (Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri baseUri) && !baseUri.IsFile)
            {
                return new Uri(new Uri(baseUrl.TrimEnd('/') + "/"), relative).ToString();
            }
            string folder = baseUri != null && baseUri.IsFile ? baseUri.LocalPath : baseUrl;
            return Path.Combine(folder, relative);
        }

        private static bool IsLocalPath(string location)
        {
            return !(Uri.TryCreate(location, UriKind.Absolute, out Uri uri) && !uri.IsFile);
        }

        /// <summary>Reads a text file (the manifest) from the update server.</summary>
        private static async Task<string> GetStringFromUrlAsync(string baseUrl, string fileName, CancellationToken cancellationToken)
        {
            string location = CombineUpdateServerPath(baseUrl, fileName);
            if (IsLocalPath(location))
            {
                return File.ReadAllText(location);
            }

            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            using (var response = await client.GetAsync(location, cancellationToken).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        /// <summary>True when the update server's manifest can be fetched (within 5 s for a web server).</summary>
        private static async Task<bool> CanReachServer(string baseUrl, CancellationToken cancellationToken)
        {
            string location = CombineUpdateServerPath(baseUrl, FIRMWARE_MANIFEST_FILE_NAME);
            if (IsLocalPath(location))
            {
                return File.Exists(location);
            }

            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                using (var response = await client.GetAsync(location, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is System.Net.WebException)
            {
                return false;
            }
        }

        /// <summary>Copies or downloads a firmware package, reporting progress through OnFWDownloadProgress.</summary>
        private async Task DownloadFirmwarePackageAsync(string baseUrl, FirmwareHistoryEntry entry, string destinationPath, CancellationToken cancellationToken)
        {
            string location = CombineUpdateServerPath(baseUrl, string.IsNullOrWhiteSpace(entry.Url) ? GetFirmwarePackageFileName(entry) : entry.Url);
            Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
            using (var output = new FileStream(destinationPath, FileMode.Create, FileAccess.Write))
            {
                if (IsLocalPath(location))
                {
                    using (var input = File.OpenRead(location))
                    {
                        await input.CopyToAsync(output, 81920, cancellationToken).ConfigureAwait(false);
                    }
                }
                else
                {
                    using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(UpdateTimeoutMinutes) })
                    using (var response = await client.GetAsync(location, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();
                        using (var input = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            await input.CopyToAsync(output, 81920, cancellationToken).ConfigureAwait(false);
                        }
                    }
                }
            }

            long length = new FileInfo(destinationPath).Length;
            OnFWDownloadProgress?.Invoke(length, length);
        }

        /// <summary>The package name used on the server and in offline folders.</summary>
        private static string GetFirmwarePackageFileName(FirmwareHistoryEntry entry)
        {
            string fromUrl = string.IsNullOrWhiteSpace(entry.Url) ? null : Path.GetFileName(entry.Url.Split('?', '#')[0]);
            return string.IsNullOrWhiteSpace(fromUrl) ? "iris-ixveto_" + entry.Version + ".tar.xz" : fromUrl;
        }

        #endregion

        #region Firmware status and update

        /// <summary>
        /// Parses a camera build date such as "2025-03-04 12:30:00 UTC" (taken as UTC).
        /// </summary>
        public static bool TryParseFirmwareBuildDate(string text, out DateTime buildDate)
        {
            string trimmed = (text ?? string.Empty).Trim();
            if (trimmed.EndsWith(" UTC", StringComparison.OrdinalIgnoreCase))
            {
                trimmed = trimmed.Substring(0, trimmed.Length - 4);
            }
            return DateTime.TryParse(trimmed, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out buildDate)
                && buildDate != DateTime.MinValue;
        }

        /// <summary>"v5.2.1-beta" gives 5.2.1; a single number gives major.0.</summary>
        private static Version ParseFirmwareVersion(string text)
        {
            string version = (text ?? string.Empty).Trim().TrimStart('v', 'V');
            int cut = version.IndexOfAny(new[] { '-', '+', ' ' });
            if (cut >= 0)
            {
                version = version.Substring(0, cut);
            }
            return version.Contains(".") ? Version.Parse(version) : new Version(int.Parse(version, CultureInfo.InvariantCulture), 0);
        }

        private async Task<string> GetHardwareIdAsync()
        {
            var response = await CallCameraAsync(nameof(GetHardwareIdAsync), c => c.GetHardwareInfoAsync(new GetHardwareInfoRequest(), deadline: DateTime.UtcNow.AddSeconds(30))).ConfigureAwait(false);
            return response.HardwareId;
        }

        /// <summary>
        /// Camera firmware against the update server's manifest. An unreachable camera gives the empty
        /// status; an unreachable server gives CanReachServer false with the camera's versions.
        /// </summary>
        private async Task<IrisHSFirmwareStatus> GetFwStatusCoreAsync(
            CancellationToken cancellationToken,
            Func<string, CancellationToken, Task<bool>> canReachServer,
            Func<string, string, CancellationToken, Task<string>> getStringFromUrlAsync,
            Func<bool> useInternalUpdateServer)
        {
            string camVersion, camBuildDate, hardwareId;
            try
            {
                camVersion = await GetVersionAsync().ConfigureAwait(false);
                camBuildDate = await GetBuildDateAsync().ConfigureAwait(false);
                hardwareId = await GetHardwareIdAsync().ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is ExternalException || ex is EntryPointNotFoundException)
            {
                return new IrisHSFirmwareStatus();
            }

            var endpoint = ResolveFirmwareUpdateEndpointInfo(useInternalUpdateServer());
            if (!await canReachServer(endpoint.BaseUrl, cancellationToken).ConfigureAwait(false))
            {
                LogStringWMethodName(nameof(GetFwStatusAsync), $"Cannot reach the update server: {endpoint.Description}");
                return new IrisHSFirmwareStatus(true, false, false, false, false, camVersion, camBuildDate, null, null);
            }

            string manifestText = await getStringFromUrlAsync(endpoint.BaseUrl, FIRMWARE_MANIFEST_FILE_NAME, cancellationToken).ConfigureAwait(false);
            var manifest = JsonConvert.DeserializeObject<FirmwareManifest>(manifestText);
            Version current = ParseFirmwareVersion(camVersion);
            var entry = GetBestCompatibleFirmwareEntry(manifest, hardwareId, current, endpoint.PreferredReleaseTrack);
            bool available = entry != null && new Version(entry.Version) > current;
            bool required = available && string.Equals(entry.Severity, "required", StringComparison.OrdinalIgnoreCase);
            string serverBuildDate = entry?.BuildDate == null
                ? null
                : entry.BuildDate.Value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " UTC";

            return new IrisHSFirmwareStatus(true, true, available, required, false, camVersion, camBuildDate, entry?.Version, serverBuildDate);
        }

        /// <summary>The newest compatible release on the update server, with its server; an error text when there is none.</summary>
        private async Task<(IrisMAFirmwareUpdateEndpointInfo Endpoint, string ManifestText, FirmwareHistoryEntry Entry, string Error)> SelectOnlineFirmwareAsync(CancellationToken cancellationToken)
        {
            var endpoint = ResolveFirmwareUpdateEndpointInfo();
            if (!await CanReachServer(endpoint.BaseUrl, cancellationToken).ConfigureAwait(false))
            {
                return (endpoint, null, null, "The update server cannot be reached.");
            }

            string manifestText = await GetStringFromUrlAsync(endpoint.BaseUrl, FIRMWARE_MANIFEST_FILE_NAME, cancellationToken).ConfigureAwait(false);
            Version current = ParseFirmwareVersion(await GetVersionAsync().ConfigureAwait(false));
            var entry = GetBestCompatibleFirmwareEntry(JsonConvert.DeserializeObject<FirmwareManifest>(manifestText),
                await GetHardwareIdAsync().ConfigureAwait(false), current, endpoint.PreferredReleaseTrack);
            if (entry == null || new Version(entry.Version) <= current)
            {
                return (endpoint, manifestText, null, "No newer compatible firmware is available.");
            }
            return (endpoint, manifestText, entry, null);
        }

        /// <summary>
        /// Downloads the newest compatible firmware from the update server, checks it against the
        /// manifest, uploads it to the camera and waits for the camera to come back with it.
        /// </summary>
        public async Task<(bool success, string? message)> UpdateFwAsync(CancellationToken cancellationToken = default)
        {
            var scope = nameof(UpdateFwAsync);
            try
            {
                var selection = await SelectOnlineFirmwareAsync(cancellationToken).ConfigureAwait(false);
                if (selection.Error != null)
                {
                    return (false, selection.Error);
                }

                string packagePath = Path.Combine(Path.GetTempPath(), GetFirmwarePackageFileName(selection.Entry));
                await DownloadFirmwarePackageAsync(selection.Endpoint.BaseUrl, selection.Entry, packagePath, cancellationToken).ConfigureAwait(false);
                if (!ValidateFirmwarePackage(new FileInfo(packagePath), selection.Entry, scope))
                {
                    return (false, "Firmware package validation failed.");
                }

                await UploadFirmwareChunksAsync(packagePath, scope, cancellationToken).ConfigureAwait(false);
                if (cancellationToken.IsCancellationRequested)
                {
                    return (false, "Firmware update canceled.");
                }

                bool result = await TriggerUpdateAndWaitForRebootAsync(selection.Entry.Version, selection.Entry.Signature ?? "", scope, cancellationToken).ConfigureAwait(false);
                return (result, result ? "Firmware update succeeded." : "Firmware update failed.");
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(scope, $"Error during firmware update: {ex.Message}", OnServerError);
                return (false, $"Error during firmware update: {ex.Message}");
            }
        }

        /// <summary>
        /// Saves the newest compatible release (package and firmware_manifest.json) into a folder under
        /// destinationDirectoryPath that UpdateFwOfflineAsync accepts.
        /// </summary>
        public async Task<(bool success, string? message, string? versionTag, string? packageDirectoryPath, string? publisherVersionSource)> DownloadFwForOfflineUpdateAsync(
            string destinationDirectoryPath,
            CancellationToken cancellationToken)
        {
            try
            {
                var selection = await SelectOnlineFirmwareAsync(cancellationToken).ConfigureAwait(false);
                if (selection.Error != null)
                {
                    return (false, selection.Error, null, null, selection.Endpoint.ManifestUrl);
                }

                string packageDirectory = Path.Combine(destinationDirectoryPath, "iris-ixveto_" + selection.Entry.Version);
                await DownloadFirmwarePackageAsync(selection.Endpoint.BaseUrl, selection.Entry,
                    Path.Combine(packageDirectory, GetFirmwarePackageFileName(selection.Entry)), cancellationToken).ConfigureAwait(false);
                File.WriteAllText(Path.Combine(packageDirectory, FIRMWARE_MANIFEST_FILE_NAME), selection.ManifestText);
                return (true, $"Firmware {selection.Entry.Version} saved to {packageDirectory}.", selection.Entry.Version, packageDirectory, selection.Endpoint.ManifestUrl);
            }
            catch (Exception ex)
            {
                HandleUnexpectedError(nameof(DownloadFwForOfflineUpdateAsync), ex.Message, OnServerError);
                return (false, $"Error downloading firmware: {ex.Message}", null, null, null);
            }
        }

        /// <summary>Size and SHA-256 of the package must match the manifest entry where it gives them.</summary>
        private bool ValidateFirmwarePackage(FileInfo file, FirmwareHistoryEntry entry, string scope)
        {
            if (entry.Size > 0 && file.Length != entry.Size)
            {
                LogStringWMethodName(scope, $"Firmware package size {file.Length} differs from the manifest's {entry.Size}.");
                return false;
            }

            if (!string.IsNullOrWhiteSpace(entry.ChecksumSha256))
            {
                using (var sha = SHA256.Create())
                using (var stream = file.OpenRead())
                {
                    string hash = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
                    if (!hash.Equals(entry.ChecksumSha256.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        LogStringWMethodName(scope, "Firmware package checksum does not match the manifest.");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>Streams the package to the camera in 1 MiB chunks; a refusal throws ExternalException.</summary>
        private async Task UploadFirmwareChunksAsync(string packageFilePath, string scope, CancellationToken cancellationToken)
        {
            if (_camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            using (var call = _camera_server_client.UploadFirmware(cancellationToken: cancellationToken))
            using (var stream = File.OpenRead(packageFilePath))
            {
                var buffer = new byte[1024 * 1024];
                long offset = 0;
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
                {
                    await call.RequestStream.WriteAsync(new FirmwareChunk
                    {
                        Data = ByteString.CopyFrom(buffer, 0, read),
                        Offset = (uint)offset,
                        IsLast = offset + read >= stream.Length
                    }).ConfigureAwait(false);
                    offset += read;
                }
                await call.RequestStream.CompleteAsync().ConfigureAwait(false);

                var response = await call.ResponseAsync.ConfigureAwait(false);
                string status = ParseFields(response.RegValue).TryGetValue("status", out string s) ? s : "999";
                if (status != "0")
                {
                    throw new ExternalException(HandleServerError(scope, status, "Firmware upload refused."));
                }
            }
        }

        /// <summary>Starts the install of the uploaded package and waits until the camera reports the new version.</summary>
        private async Task<bool> TriggerUpdateAndWaitForRebootAsync(string version, string signature, string scope, CancellationToken cancellationToken)
        {
            var response = await CallCameraAsync(scope, c => c.StartFirmwareUpdateAsync(
                new StartFirmwareUpdateRequest { Version = version, Force = false, Signature = signature },
                deadline: DateTime.UtcNow.AddSeconds(30), cancellationToken: cancellationToken)).ConfigureAwait(false);
            string status = ParseFields(response.RegValue).TryGetValue("status", out string s) ? s : "999";
            if (status != "0")
            {
                HandleServerError(scope, status, "Camera refused to start the firmware update.");
                return false;
            }

            return await WaitForCameraToRebootAsync(version, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>Waits until the camera answers again after a reboot, whatever version it reports.</summary>
        private Task<bool> WaitForRebootAsync(CancellationToken cancellationToken)
        {
            return WaitForCameraToRebootAsync(null, cancellationToken);
        }

        /// <summary>
        /// Connects every interval until the camera answers with expectedVersion (any version when
        /// null). Only cancellation ends the wait.
        /// </summary>
        private static async Task WaitForCameraResponseAsync(
            Func<CancellationToken, Task<bool>> connectAsync,
            Func<Task<string>> getVersionAsync,
            string expectedVersion,
            TimeSpan interval,
            CancellationToken cancellationToken)
        {
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    if (await connectAsync(cancellationToken).ConfigureAwait(false))
                    {
                        string version = await getVersionAsync().ConfigureAwait(false);
                        if (expectedVersion == null || version == expectedVersion)
                        {
                            return;
                        }
                    }
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    // Not back yet.
                }

                await Task.Delay(interval, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>Shuts the camera down, or reboots it and waits for it to come back.</summary>
        private async Task<bool> PowerDownAsync(bool reboot, CancellationToken token)
        {
            if (_camera_server_client == null)
            {
                throw new EntryPointNotFoundException("Not connected to camera server.");
            }

            string method = reboot ? nameof(RebootCameraAsync) : nameof(PowerDownCameraAsync);
            try
            {
                Response response;
                if (reboot)
                {
                    _cameraIsRebooting = true;
                    response = await _camera_server_client.RebootAsync(new RebootRequest { Reason = "Requested by client", Force = false },
                        deadline: DateTime.UtcNow.AddSeconds(30), cancellationToken: token).ConfigureAwait(false);
                }
                else
                {
                    _cameraIsShuttingDown = true;
                    response = await _camera_server_client.ShutdownAsync(new Empty(),
                        deadline: DateTime.UtcNow.AddSeconds(30), cancellationToken: token).ConfigureAwait(false);
                }

                if (!response.Success)
                {
                    _cameraIsRebooting = false;
                    _cameraIsShuttingDown = false;
                    HandleServerError(method, response.StatusCode.ToString(), response.Message);
                    return false;
                }

                return !reboot || await WaitForRebootAsync(token).ConfigureAwait(false);
            }
            catch (RpcException ex)
            {
                _cameraIsRebooting = false;
                _cameraIsShuttingDown = false;
                HandleRpcError(method, ex);
                return false;
            }
        }

        #endregion
    }
}
