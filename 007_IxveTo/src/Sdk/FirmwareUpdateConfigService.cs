/*
 * Reads and writes a JSON firmware test configuration file and uses it to choose between the
 * public update endpoint and an internal S3 bucket. The service resolves the file path once, at
 * construction. Each getter re-reads the file through ReadDocumentAsync, and each setter loads the
 * existing document (or a fresh default one), changes one or two fields and rewrites the whole
 * file. FirmwareUpdateConfigDocument maps the JSON keys, falls back from current keys to older
 * alias keys and supplies defaults for region, bucket and environment. The static TryLoadDocument
 * path catches read and parse errors and reports what it found through a diagnostic message
 * instead.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxveTo.Sdk
{
    public sealed class FirmwareUpdateConfigService
    {
        /// <summary>
        /// AppContext data name whose string value, when set and not blank, replaces the default
        /// config path in ResolveConfigFilePath.
        /// </summary>
        internal const string ConfigFilePathOverrideAppContextKey = "IxveTo.Sdk.FirmwareUpdateConfigPath";
        /// <summary>
        /// List offered by GetAvailableUpdateServerEnvironmentsAsync; the setters do not check
        /// values against it, so values such as 'dev/feature-x' are accepted too.
        /// </summary>
        private static readonly IReadOnlyList<string> _defaultUpdateServerEnvironmentOptions = new[]
        {
            "public",
            "dev",
            "test"
        };
        /// <summary>
        /// Release track names offered to callers; SetPreferredReleaseTrackAsync and SaveAsync
        /// accept any string and do not check it against this list.
        /// </summary>
        private static readonly IReadOnlyList<string> _defaultPreferredReleaseTrackOptions = new[]
        {
            "alpha",
            "beta",
            "stable",
            "pre-release"
        };
        public const string PublicUpdateServerEnvironmentName = "public";
        public const string DevUpdateServerEnvironmentName = "dev";
        public const string DefaultInternalUpdateServerEnvironmentName = "test";
        public const string DefaultAwsRegion = "us-east-2";
        public const string DefaultAwsBucket = "example-firmware-update-internal";
        public const string PublicUpdateServerUrl = "https://firmware-updates.example/firmware-software/";

        public static IReadOnlyList<string> DefaultUpdateServerEnvironmentOptions => _defaultUpdateServerEnvironmentOptions;
        public static IReadOnlyList<string> SupportedPreferredReleaseTracks => _defaultPreferredReleaseTrackOptions;

        /// <summary>
        /// A null or blank path falls back to ResolveConfigFilePath; otherwise the trimmed path is
        /// made absolute against the current directory, so ' cfg.json ' resolves to cfg.json inside
        /// the working directory.
        /// </summary>
        public FirmwareUpdateConfigService(string? configFilePath = null)
        {
            ConfigFilePath = string.IsNullOrWhiteSpace(configFilePath)
                ? ResolveConfigFilePath()
                : Path.GetFullPath(configFilePath.Trim());
        }

        public string ConfigFilePath { get; }

        /// <summary>
        /// Checked on every access, so a file created or deleted after construction is seen by the
        /// next call.
        /// </summary>
        public bool InternalConfigJsonExists => File.Exists(ConfigFilePath);

        /// <summary>
        /// Unlike the getters, a missing file is not an error here: it yields a state with empty
        /// values, FileExists false and a status message. When the file exists, read or JSON errors
        /// from ReadDocumentAsync propagate to the caller.
        /// </summary>
        public async Task<FirmwareUpdateConfigState> LoadAsync(CancellationToken cancellationToken = default)
        {
            if (!InternalConfigJsonExists)
            {
                return new FirmwareUpdateConfigState(
                    ConfigFilePath,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    false,
                    false,
                    $"No test config file found at {ConfigFilePath}.");
            }

            var document = await ReadDocumentAsync(cancellationToken).ConfigureAwait(false);
            var hasAwsCredentials = document.HasAwsCredentials();
            var statusMessage = hasAwsCredentials
                ? $"Loaded test config from {ConfigFilePath}."
                : $"Loaded test config from {ConfigFilePath}, but AWS credentials are missing so dev folders cannot be listed.";

            return new FirmwareUpdateConfigState(
                ConfigFilePath,
                document.GetConfiguredAwsBucket(),
                document.GetConfiguredUpdateServerEnvironment(),
                document.GetConfiguredPreferredReleaseTrack(),
                true,
                hasAwsCredentials,
                statusMessage);
        }

        /// <summary>
        /// Both values are trimmed, with blanks stored as empty strings, and written in one
        /// read-modify-write; the other mapped fields survive because the whole document is
        /// reloaded first.
        /// </summary>
        public async Task SaveAsync(string? updateServerEnvironment, string? preferredReleaseTrack, CancellationToken cancellationToken = default)
        {
            var document = await ReadWritableDocumentAsync(cancellationToken).ConfigureAwait(false);
            document.UpdateServerEnvironment = Normalize(updateServerEnvironment);
            document.PreferredReleaseTrack = Normalize(preferredReleaseTrack);
            await WriteDocumentAsync(document, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Throws InvalidOperationException if the file is missing, because ReadDocumentAsync
        /// requires it; GetUpdateServerEnvironmentAsync and GetPreferredReleaseTrackAsync behave
        /// the same way.
        /// </summary>
        public async Task<string> GetAwsBucketAsync(CancellationToken cancellationToken = default)
        {
            var document = await ReadDocumentAsync(cancellationToken).ConfigureAwait(false);
            return document.GetConfiguredAwsBucket();
        }

        /// <summary>
        /// Creates the file if it does not exist, starting from a default document. A blank value
        /// is stored as an empty string, which GetResolvedAwsBucket later maps back to the default
        /// bucket.
        /// </summary>
        public async Task SetAwsBucketAsync(string? awsBucket, CancellationToken cancellationToken = default)
        {
            var document = await ReadWritableDocumentAsync(cancellationToken).ConfigureAwait(false);
            document.AwsBucket = Normalize(awsBucket);
            await WriteDocumentAsync(document, cancellationToken).ConfigureAwait(false);
        }

        public async Task<string> GetUpdateServerEnvironmentAsync(CancellationToken cancellationToken = default)
        {
            var document = await ReadDocumentAsync(cancellationToken).ConfigureAwait(false);
            return document.GetConfiguredUpdateServerEnvironment();
        }

        /// <summary>
        /// A value such as 'dev/feature-x' is stored as given after trimming;
        /// GetUpdateServerEnvironmentBase and GetUpdateServerEnvironmentBranch split it later.
        /// </summary>
        public async Task SetUpdateServerEnvironmentAsync(string? updateServerEnvironment, CancellationToken cancellationToken = default)
        {
            var document = await ReadWritableDocumentAsync(cancellationToken).ConfigureAwait(false);
            document.UpdateServerEnvironment = Normalize(updateServerEnvironment);
            await WriteDocumentAsync(document, cancellationToken).ConfigureAwait(false);
        }

        public async Task<string> GetPreferredReleaseTrackAsync(CancellationToken cancellationToken = default)
        {
            var document = await ReadDocumentAsync(cancellationToken).ConfigureAwait(false);
            return document.GetConfiguredPreferredReleaseTrack();
        }

        public async Task SetPreferredReleaseTrackAsync(string? preferredReleaseTrack, CancellationToken cancellationToken = default)
        {
            var document = await ReadWritableDocumentAsync(cancellationToken).ConfigureAwait(false);
            document.PreferredReleaseTrack = Normalize(preferredReleaseTrack);
            await WriteDocumentAsync(document, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a sorted, case-insensitively de-duplicated union of the default bucket, the
        /// configured bucket and, when credentials exist, every bucket the account can list.
        /// Without a config file only the default is returned and no S3 call is made.
        /// </summary>
        public async Task<IReadOnlyList<string>> GetAvailableAwsBucketsAsync(CancellationToken cancellationToken = default)
        {
            if (!InternalConfigJsonExists)
            {
                return new[] { DefaultAwsBucket };
            }

            var document = await ReadDocumentAsync(cancellationToken).ConfigureAwait(false);
            // Seeded with the default bucket so it appears even when the S3 listing omits it.
            var buckets = new SortedSet<string>(StringComparer.OrdinalIgnoreCase) { DefaultAwsBucket };
            var configuredBucket = document.GetConfiguredAwsBucket();
            if (!string.IsNullOrWhiteSpace(configuredBucket))
            {
                buckets.Add(configuredBucket);
            }

            if (!document.HasAwsCredentials())
            {
                return buckets.ToArray();
            }

            using var amazonS3Client = CreateS3Client(document);
            // Listing errors, such as rejected credentials, are not caught and reach the caller.
            var listBucketsResponse = await amazonS3Client.ListBucketsAsync(cancellationToken).ConfigureAwait(false);
            // A null Buckets collection is treated as empty; blank names are skipped and the rest
            // trimmed before the set drops duplicates.
            foreach (var bucket in listBucketsResponse.Buckets ?? Enumerable.Empty<S3Bucket>())
            {
                if (!string.IsNullOrWhiteSpace(bucket.BucketName))
                {
                    buckets.Add(bucket.BucketName.Trim());
                }
            }

            return buckets.ToArray();
        }

        /// <summary>
        /// Completes synchronously; the token is checked only once, before the result is produced,
        /// and the result is a new array built from the static list.
        /// </summary>
        public Task<IReadOnlyList<string>> GetAvailableUpdateServerEnvironmentsAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult<IReadOnlyList<string>>(_defaultUpdateServerEnvironmentOptions.ToArray());
        }

        public Task<IReadOnlyList<string>> GetAvailablePreferredReleaseTracksAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(_defaultPreferredReleaseTrackOptions);
        }

        /// <summary>
        /// Lists the immediate subfolders under 'dev/' in the resolved bucket as bare names, so a
        /// key 'dev/feature-x/fw.bin' yields 'feature-x'. A missing file or missing credentials
        /// give an empty list instead of an error.
        /// </summary>
        public async Task<IReadOnlyList<string>> GetAvailableDevBranchFoldersAsync(CancellationToken cancellationToken = default)
        {
            if (!InternalConfigJsonExists)
            {
                return Array.Empty<string>();
            }

            var document = await ReadDocumentAsync(cancellationToken).ConfigureAwait(false);
            if (!document.HasAwsCredentials())
            {
                return Array.Empty<string>();
            }

            using var amazonS3Client = CreateS3Client(document);
            return await ListCommonPrefixesAsync(amazonS3Client, document.GetResolvedAwsBucket(), "dev/", cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Resolution order is the AppContext override, then a Documents subfolder of the user
        /// profile, then the MyDocuments special folder; it throws only when none of these yields a
        /// directory.
        /// </summary>
        internal static string ResolveConfigFilePath()
        {
            if (AppContext.GetData(ConfigFilePathOverrideAppContextKey) is string overridePath &&
                !string.IsNullOrWhiteSpace(overridePath))
            {
                return Path.GetFullPath(overridePath.Trim());
            }

            // ExpandEnvironmentVariables leaves an undefined variable untouched, so a result equal
            // to the literal '%userprofile%' means the variable is not set and the special-folder
            // lookup is used instead.
            var configuredUserProfile = Environment.ExpandEnvironmentVariables("%userprofile%");
            var userProfileDirectory = string.IsNullOrWhiteSpace(configuredUserProfile) || string.Equals(configuredUserProfile, "%userprofile%", StringComparison.OrdinalIgnoreCase)
                ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)
                : configuredUserProfile;

            if (!string.IsNullOrWhiteSpace(userProfileDirectory))
            {
                return Path.Combine(userProfileDirectory, "Documents", "ExampleVendor", "firmware_test_config.json");
            }

            var documentsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (!string.IsNullOrWhiteSpace(documentsDirectory))
            {
                return Path.Combine(documentsDirectory, "ExampleVendor", "firmware_test_config.json");
            }

            throw new InvalidOperationException("Unable to resolve the current user's Documents directory for firmware_test_config.json.");
        }

        /// <summary>
        /// Returns the part before the first '/', trimmed: 'dev/feature-x' gives 'dev', 'public'
        /// gives 'public', and null or blank gives an empty string.
        /// </summary>
        public static string GetUpdateServerEnvironmentBase(string? updateServerEnvironment)
        {
            var normalized = Normalize(updateServerEnvironment);
            if (string.IsNullOrWhiteSpace(normalized))
            {
                return string.Empty;
            }

            var separatorIndex = normalized.IndexOf('/');
            return separatorIndex < 0 ? normalized : normalized[..separatorIndex].Trim();
        }

        /// <summary>
        /// Returns the trimmed text after a leading 'dev/', matched case-insensitively: '
        /// DEV/feature-x ' gives 'feature-x', while 'test/x' or a bare 'dev' gives an empty string.
        /// </summary>
        public static string GetUpdateServerEnvironmentBranch(string? updateServerEnvironment)
        {
            var normalized = Normalize(updateServerEnvironment);
            if (!normalized.StartsWith($"{DevUpdateServerEnvironmentName}/", StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            return normalized[(DevUpdateServerEnvironmentName.Length + 1)..].Trim();
        }

        /// <summary>
        /// ResolveConfigFilePath runs outside TryLoadDocument's try block, so an unresolvable path
        /// still throws here.
        /// </summary>
        internal static FirmwareUpdateConfigDocument? TryLoadDefaultDocument(out string diagnosticMessage)
        {
            return TryLoadDocument(ResolveConfigFilePath(), out diagnosticMessage);
        }

        /// <summary>
        /// Any exception while reading or parsing is caught and turned into a null result with a
        /// diagnostic. A non-null document is returned even when it selects the public server or
        /// lacks AWS fields, so callers must still check UsesPublicUpdateServer and
        /// CanUseInternalBucket.
        /// </summary>
        internal static FirmwareUpdateConfigDocument? TryLoadDocument(string configFilePath, out string diagnosticMessage)
        {
            try
            {
                if (!File.Exists(configFilePath))
                {
                    diagnosticMessage = $"No firmware_test_config.json override was found at {configFilePath}. Using the SDK public firmware endpoint.";
                    return null;
                }

                var rawConfiguration = File.ReadAllText(configFilePath);
                FirmwareUpdateConfigDocument? configuration;

                try
                {
                    configuration = JsonConvert.DeserializeObject<FirmwareUpdateConfigDocument>(rawConfiguration);
                }
                catch (JsonException jsonException)
                {
                    diagnosticMessage = $"Invalid JSON format in test bucket config file {configFilePath}: {jsonException.Message}. Using the SDK public firmware endpoint.";
                    return null;
                }

                // DeserializeObject gives null for input such as the JSON literal null, which is
                // not a usable object.
                if (configuration is null)
                {
                    diagnosticMessage = $"Ignoring test bucket config file {configFilePath} because it does not contain a JSON object. Using the SDK public firmware endpoint.";
                    return null;
                }

                // Checked in this order: an environment whose base is 'public' wins even when the
                // AWS fields are complete; otherwise the internal bucket is reported active only
                // when CanUseInternalBucket holds.
                diagnosticMessage = configuration.UsesPublicUpdateServer()
                    ? $"Firmware override config {configFilePath} selected the SDK public firmware endpoint."
                    : configuration.CanUseInternalBucket()
                    ? $"Internal firmware override active from {configFilePath} with update server environment '{configuration.GetEffectiveInternalUpdateServerEnvironment()}'."
                        : $"Loaded test bucket config file {configFilePath}, but required AWS fields are missing. Using the SDK public firmware endpoint.";

                return configuration;
            }
            catch (Exception exception)
            {
                diagnosticMessage = $"Error reading test bucket config {configFilePath}: {exception.Message}. Using the SDK public firmware endpoint.";
                return null;
            }
        }

        /// <summary>
        /// Opens the file for shared reading with asynchronous I/O; cancellation is checked only
        /// before and after the read, not during it. Parse failures, and a null result, become
        /// InvalidOperationException, with the JSON exception kept as inner; I/O errors propagate
        /// unchanged.
        /// </summary>
        private async Task<FirmwareUpdateConfigDocument> ReadDocumentAsync(CancellationToken cancellationToken)
        {
            if (!InternalConfigJsonExists)
            {
                throw new InvalidOperationException($"No test config file found at {ConfigFilePath}.");
            }

            try
            {
                using var stream = new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 4096, useAsync: true);
                using var reader = new StreamReader(stream);
                cancellationToken.ThrowIfCancellationRequested();
                string rawJson = await reader.ReadToEndAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                return JsonConvert.DeserializeObject<FirmwareUpdateConfigDocument>(rawJson)
                    ?? throw new InvalidOperationException($"The test config file at {ConfigFilePath} must contain a JSON object.");
            }
            catch (JsonException jsonException)
            {
                throw new InvalidOperationException($"The test config file at {ConfigFilePath} contains invalid JSON: {jsonException.Message}", jsonException);
            }
        }

        /// <summary>
        /// Lets setters create a new file: a missing file yields a document holding only the class
        /// defaults instead of throwing.
        /// </summary>
        private async Task<FirmwareUpdateConfigDocument> ReadWritableDocumentAsync(CancellationToken cancellationToken)
        {
            if (!InternalConfigJsonExists)
            {
                return new FirmwareUpdateConfigDocument();
            }

            return await ReadDocumentAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Rewrites the whole file, creating its directory if needed. Values read from legacy keys
        /// are copied into the current keys before the legacy keys are dropped, so saving migrates
        /// old files: after SetAwsBucketAsync on a file holding only 'channel': 'dev', the file has
        /// 'update_server_environment': 'dev' and no 'channel'.
        /// </summary>
        private async Task WriteDocumentAsync(FirmwareUpdateConfigDocument document, CancellationToken cancellationToken)
        {
            var directory = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrWhiteSpace(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var normalizedDocument = JObject.FromObject(document);
            // Only a null current field triggers the copy; a setter stores an empty string for a
            // blank value, which skips this and so clears the setting rather than reviving the
            // legacy value.
            if (document.UpdateServerEnvironment is null && document.GetConfiguredUpdateServerEnvironment().Length != 0)
            {
                normalizedDocument["update_server_environment"] = document.GetConfiguredUpdateServerEnvironment();
            }

            if (document.PreferredReleaseTrack is null && document.GetConfiguredPreferredReleaseTrack().Length != 0)
            {
                normalizedDocument["preferred_release_track"] = document.GetConfiguredPreferredReleaseTrack();
            }
            // FromObject also emits the private legacy properties because they carry JsonProperty
            // attributes, so their keys are removed to leave only the current names.
            normalizedDocument.Remove("channel");
            normalizedDocument.Remove("preferred_release_channel");
            normalizedDocument.Remove("preferredChannel");
            string serializedJson = normalizedDocument.ToString(Formatting.Indented) + Environment.NewLine;

            // FileMode.Create replaces any existing content, and FileShare.None keeps other
            // readers and writers out until the stream is closed.
            using var stream = new FileStream(ConfigFilePath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 4096, useAsync: true);
            using var writer = new StreamWriter(stream);
            cancellationToken.ThrowIfCancellationRequested();
            await writer.WriteAsync(serializedJson).ConfigureAwait(false);
            await writer.FlushAsync().ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// The client is built from trimmed credentials and the resolved region, which falls back
        /// to the default when blank; the caller owns and disposes it.
        /// </summary>
        private static AmazonS3Client CreateS3Client(FirmwareUpdateConfigDocument document)
        {
            if (!document.HasAwsCredentials())
            {
                throw new InvalidOperationException("The test config must include AWS credentials before internal bucket options can be listed.");
            }

            // The null-forgiving operators rest on the HasAwsCredentials check above, which
            // requires both values to be non-blank.
            var credentials = new BasicAWSCredentials(document.AwsAccessKeyId!.Trim(), document.AwsSecretAccessKey!.Trim());
            return new AmazonS3Client(credentials, RegionEndpoint.GetBySystemName(document.GetResolvedAwsRegion()));
        }

        /// <summary>
        /// Pages through ListObjectsV2 with '/' as the delimiter so S3 groups keys into common
        /// prefixes one level below the requested prefix, then collects the folder names in a
        /// case-insensitive sorted set.
        /// </summary>
        private static async Task<IReadOnlyList<string>> ListCommonPrefixesAsync(AmazonS3Client amazonS3Client, string bucketName, string prefix, CancellationToken cancellationToken)
        {
            // S3 prefixes are matched literally against keys, so a leading slash is removed:
            // '/dev/' becomes 'dev/'.
            string normalizedPrefix = Normalize(prefix).TrimStart('/');
            var prefixes = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            string? continuationToken = null;

            do
            {
                var response = await amazonS3Client.ListObjectsV2Async(new ListObjectsV2Request
                {
                    BucketName = bucketName,
                    Prefix = normalizedPrefix,
                    Delimiter = "/",
                    ContinuationToken = continuationToken
                }, cancellationToken).ConfigureAwait(false);

                foreach (string commonPrefix in response.CommonPrefixes ?? Enumerable.Empty<string>())
                {
                    // The requested prefix and surrounding slashes are cut off, so
                    // 'dev/feature-x/' becomes 'feature-x'; a prefix not starting with it is only
                    // trimmed of slashes.
                    string folderName = normalizedPrefix.Length > 0 && commonPrefix.StartsWith(normalizedPrefix, StringComparison.OrdinalIgnoreCase)
                        ? commonPrefix[normalizedPrefix.Length..].Trim('/')
                        : commonPrefix.Trim('/');

                    if (!string.IsNullOrWhiteSpace(folderName))
                    {
                        prefixes.Add(folderName);
                    }
                }

                // Paging ends when the response is not truncated; a null IsTruncated counts as
                // finished.
                continuationToken = response.IsTruncated == true ? response.NextContinuationToken : null;
            }
            while (!string.IsNullOrWhiteSpace(continuationToken));

            return prefixes.ToArray();
        }

        private static string Normalize(string? value)
        {
            return string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
        }
    }

    /// <summary>
    /// Immutable snapshot returned by LoadAsync; each null string argument is stored as an empty
    /// string, so its string properties are never null.
    /// </summary>
    public sealed class FirmwareUpdateConfigState
    {
        public FirmwareUpdateConfigState(
            string configFilePath,
            string awsBucket,
            string updateServerEnvironment,
            string preferredReleaseTrack,
            bool fileExists,
            bool hasAwsCredentials,
            string statusMessage)
        {
            ConfigFilePath = configFilePath ?? string.Empty;
            AwsBucket = awsBucket ?? string.Empty;
            UpdateServerEnvironment = updateServerEnvironment ?? string.Empty;
            PreferredReleaseTrack = preferredReleaseTrack ?? string.Empty;
            FileExists = fileExists;
            HasAwsCredentials = hasAwsCredentials;
            StatusMessage = statusMessage ?? string.Empty;
        }

        public string ConfigFilePath { get; }
        public string AwsBucket { get; }
        public string UpdateServerEnvironment { get; }
        public string PreferredReleaseTrack { get; }
        public bool FileExists { get; }
        public bool HasAwsCredentials { get; }
        public string StatusMessage { get; }
    }

    /// <summary>
    /// JSON shape of the config file. Current keys take priority over the legacy aliases read into
    /// the private properties, and region and bucket start at the service defaults, so a file that
    /// omits them still resolves to those values.
    /// </summary>
    internal sealed class FirmwareUpdateConfigDocument
    {
        [JsonProperty("aws_access_key_id")]
        public string? AwsAccessKeyId { get; set; }

        [JsonProperty("aws_secret_access_key")]
        public string? AwsSecretAccessKey { get; set; }

        [JsonProperty("aws_region")]
        public string AwsRegion { get; set; } = FirmwareUpdateConfigService.DefaultAwsRegion;

        [JsonProperty("aws_bucket")]
        public string AwsBucket { get; set; } = FirmwareUpdateConfigService.DefaultAwsBucket;

        [JsonProperty("update_server_environment")]
        public string? UpdateServerEnvironment { get; set; }

        [JsonProperty("channel")]
        private string? LegacyUpdateServerEnvironment { get; set; }

        [JsonProperty("preferred_release_track")]
        public string? PreferredReleaseTrack { get; set; }

        [JsonProperty("preferred_release_channel")]
        private string? LegacyPreferredReleaseTrack { get; set; }

        [JsonProperty("preferredChannel")]
        private string? CamelCasePreferredReleaseTrack { get; set; }

        /// <summary>
        /// May return an empty string, unlike GetResolvedAwsBucket, which substitutes the default:
        /// 'aws_bucket': '  ' gives '' here but the default bucket there.
        /// </summary>
        public string GetConfiguredAwsBucket()
        {
            return Normalize(AwsBucket);
        }

        public string GetResolvedAwsBucket()
        {
            var configuredBucket = GetConfiguredAwsBucket();
            return string.IsNullOrWhiteSpace(configuredBucket)
                ? FirmwareUpdateConfigService.DefaultAwsBucket
                : configuredBucket;
        }

        public string GetResolvedAwsRegion()
        {
            var configuredRegion = Normalize(AwsRegion);
            return string.IsNullOrWhiteSpace(configuredRegion)
                ? FirmwareUpdateConfigService.DefaultAwsRegion
                : configuredRegion;
        }

        /// <summary>
        /// The current key wins when non-blank; otherwise the legacy 'channel' value is used, or an
        /// empty string when both are blank.
        /// </summary>
        public string GetConfiguredUpdateServerEnvironment()
        {
            var configuredUpdateServerEnvironment = Normalize(UpdateServerEnvironment);
            return !string.IsNullOrWhiteSpace(configuredUpdateServerEnvironment)
                ? configuredUpdateServerEnvironment
                : Normalize(LegacyUpdateServerEnvironment);
        }

        /// <summary>
        /// A blank environment means the internal default 'test', so a file with credentials but no
        /// environment still points at the internal bucket.
        /// </summary>
        public string GetEffectiveInternalUpdateServerEnvironment()
        {
            var configuredUpdateServerEnvironment = GetConfiguredUpdateServerEnvironment();
            return !string.IsNullOrWhiteSpace(configuredUpdateServerEnvironment)
                ? configuredUpdateServerEnvironment
                : FirmwareUpdateConfigService.DefaultInternalUpdateServerEnvironmentName;
        }

        /// <summary>
        /// Fallback order is preferred_release_track, then preferred_release_channel, then
        /// preferredChannel; the first non-blank value wins, and all blank gives an empty string.
        /// </summary>
        public string GetConfiguredPreferredReleaseTrack()
        {
            var configuredPreferredReleaseTrack = Normalize(PreferredReleaseTrack);
            if (!string.IsNullOrWhiteSpace(configuredPreferredReleaseTrack))
            {
                return configuredPreferredReleaseTrack;
            }

            configuredPreferredReleaseTrack = Normalize(LegacyPreferredReleaseTrack);
            if (!string.IsNullOrWhiteSpace(configuredPreferredReleaseTrack))
            {
                return configuredPreferredReleaseTrack;
            }

            return Normalize(CamelCasePreferredReleaseTrack);
        }

        /// <summary>
        /// Both keys must be non-blank after trimming; either one alone is not enough.
        /// </summary>
        public bool HasAwsCredentials()
        {
            return !string.IsNullOrWhiteSpace(Normalize(AwsAccessKeyId)) &&
                   !string.IsNullOrWhiteSpace(Normalize(AwsSecretAccessKey));
        }

        /// <summary>
        /// Compares only the segment before any '/', case-insensitively, so 'public' and
        /// 'PUBLIC/anything' both select the public server.
        /// </summary>
        public bool UsesPublicUpdateServer()
        {
            return FirmwareUpdateConfigService.GetUpdateServerEnvironmentBase(GetConfiguredUpdateServerEnvironment())
                .Equals(FirmwareUpdateConfigService.PublicUpdateServerEnvironmentName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Because region, bucket and environment fall back to non-empty defaults, this in effect
        /// requires non-blank credentials and a non-public environment.
        /// </summary>
        public bool CanUseInternalBucket()
        {
            return HasAwsCredentials() &&
                   !UsesPublicUpdateServer() &&
                   !string.IsNullOrWhiteSpace(GetResolvedAwsRegion()) &&
                   !string.IsNullOrWhiteSpace(GetResolvedAwsBucket()) &&
                   !string.IsNullOrWhiteSpace(GetEffectiveInternalUpdateServerEnvironment());
        }

        /// <summary>
        /// Combines the bucket and region into the regional S3 host name and appends the
        /// environment with outer slashes trimmed and one trailing slash, so '/dev/x/' becomes the
        /// path 'dev/x/'.
        /// </summary>
        public string GetBaseUrl()
        {
            return $"https://{GetResolvedAwsBucket()}.s3.{GetResolvedAwsRegion()}.amazonaws.com/{GetEffectiveInternalUpdateServerEnvironment().Trim('/')}/";
        }

        private static string Normalize(string? value)
        {
            return string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
        }
    }
}
