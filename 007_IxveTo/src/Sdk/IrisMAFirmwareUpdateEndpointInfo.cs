/*
 * Holds a read-only description of a firmware update endpoint: URLs, display text, whether an
 * internal bucket is used, the server environment, the preferred release track and a diagnostic
 * message. The full constructor fills every field. The obsolete overload forwards to it. Both turn
 * null strings into empty ones.
 */
using System;

namespace IxveTo.Sdk {
    /// <summary>Describes the firmware update endpoint used by IrisMA.</summary>
    public class IrisMAFirmwareUpdateEndpointInfo {
				public readonly string BaseUrl;
				public readonly string ManifestUrl;
        public readonly string SummaryText;
        public readonly string Description;
        public readonly bool UsesInternalBucket;
        /// <summary>Logical server environment used to derive HTTPS update endpoints.</summary>
        public readonly string UpdateServerEnvironment;
        /// <summary>Deprecated compatibility property containing the logical server environment.</summary>
        [System.Obsolete("Use UpdateServerEnvironment instead.")]
        public readonly string Channel;
        /// <summary>Preferred default release track for the server environment.</summary>
        public readonly string PreferredReleaseTrack;
        public readonly string DiagnosticMessage;

        /// <summary>
        /// Unlike the other constructors, this one leaves every string field null and
        /// UsesInternalBucket false.
        /// </summary>
        public IrisMAFirmwareUpdateEndpointInfo() { }

        /// <summary>
        /// Passes channel on as updateServerEnvironment and an empty preferred release track. For
        /// example, channel "x" gives UpdateServerEnvironment "x", Channel "x" and
        /// PreferredReleaseTrack "".
        /// </summary>
        [System.Obsolete("Use the constructor overload that accepts updateServerEnvironment and preferredReleaseTrack.")]
        public IrisMAFirmwareUpdateEndpointInfo(string baseUrl, string manifestUrl, string summaryText, string description, bool usesInternalBucket, string channel, string diagnosticMessage)
            : this(baseUrl, manifestUrl, summaryText, description, usesInternalBucket, channel, string.Empty, diagnosticMessage)
        {
        }

        public IrisMAFirmwareUpdateEndpointInfo(string baseUrl, string manifestUrl, string summaryText, string description, bool usesInternalBucket, string updateServerEnvironment, string preferredReleaseTrack, string diagnosticMessage) {
						this.BaseUrl = baseUrl ?? string.Empty;
						this.ManifestUrl = manifestUrl ?? string.Empty;
            this.SummaryText = summaryText ?? string.Empty;
            this.Description = description ?? string.Empty;
            this.UsesInternalBucket = usesInternalBucket;
            this.UpdateServerEnvironment = updateServerEnvironment ?? string.Empty;
            // Copies the environment after null has become empty, so Channel and
            // UpdateServerEnvironment always match once this constructor has run.
            this.Channel = this.UpdateServerEnvironment;
            this.PreferredReleaseTrack = preferredReleaseTrack ?? string.Empty;
            this.DiagnosticMessage = diagnosticMessage ?? string.Empty;
        }
    }
}
