using System;

namespace IxveTo.Sdk {
    /// <summary>
    /// Firmware status returned by IrisHS(Gemini) in Iris Get FW query mode
    /// </summary>
    public class IrisHSFirmwareStatus {
        public readonly bool CanReachCamera;
        public readonly bool CanReachServer;
        /// <summary>Client-evaluated availability for this exact hardware. The independent fwreq flag is an advisory minimum baseline.</summary>
        public readonly bool FwAvailable;
        /// <summary>Original fwreq compatibility flag, including delegation after empty informational fwov.</summary>
        public readonly bool FwRequired;
        public readonly bool AppRequired;
        public readonly string CamVersion;
        public readonly string CamBuildDate;
        public readonly string ServerVersion;
        public readonly string ServerBuildDate;

        /// <summary>
        /// Every flag is false and every string is null here. The other constructor always stores
        /// empty strings instead.
        /// </summary>
        public IrisHSFirmwareStatus() {
            // empty by default to represent inability to reach camera
        }

        public IrisHSFirmwareStatus(bool canReachCamera, bool canReachServer, bool fwAvailable, bool fwRequired, bool appRequired,
            string camVersion, string camBuildDate, string serverVersion, string serverBuildDate) {
            CanReachCamera = canReachCamera;
            CanReachServer = canReachServer;
            // An offer is never reported without a reachable server, even if fwAvailable was
            // passed as true. For example, (fwAvailable: true, canReachServer: false) stores
            // false.
            FwAvailable = fwAvailable && canReachServer;
            // Stored as given, so FwRequired can be true while FwAvailable is false.
            FwRequired = fwRequired;
            AppRequired = appRequired;
            CamVersion = camVersion ?? string.Empty;
            CamBuildDate = camBuildDate ?? string.Empty;
            ServerVersion = serverVersion ?? string.Empty;
            ServerBuildDate = serverBuildDate ?? string.Empty;
        }

        public bool HasValidBuildDate {
            get {
                DateTime unused;
                // Only parse success matters here. The parsed date is discarded.
                return IrisMA.TryParseFirmwareBuildDate(CamBuildDate, out unused);
            }
        }

        /// <summary>
        /// Online updates need both camera and server reachable. AppRequired blocks both update
        /// kinds.
        /// </summary>
        public bool CanStartOnlineUpdate => CanReachCamera && CanReachServer && !AppRequired;
        /// <summary>
        /// Offline updates ignore server reachability.
        /// </summary>
        public bool CanStartOfflineUpdate => CanReachCamera && !AppRequired;

        /// <summary>Requires current multipart status plus a valid same-hardware offer and no mandatory flag.</summary>
        public bool HasLatestCompatibleFirmware =>
            CanReachCamera
            && CanReachServer
            && HasValidBuildDate
            && !string.IsNullOrEmpty(ServerVersion)
            && !AppRequired
            && !FwAvailable
            && !FwRequired;
    }

    public class IrisHSLicenseInfo {
        public readonly string ServerModel;
        public readonly string ServerSerial;
        public readonly string ServerUUID;
        public readonly string ServerLicInfo;
        public readonly bool IsValid;
        public readonly bool IsAuthorized;

        /// <summary>
        /// Both flags are false and every string is null until the full constructor is used.
        /// </summary>
        public IrisHSLicenseInfo() {
            // empty as default
        }

        /// <summary>
        /// Null strings become empty. The flags are stored exactly as given.
        /// </summary>
        public IrisHSLicenseInfo(string model, string serial, string uuid, string licInfo, bool isValid, bool isAuthorized) {
            ServerModel = model ?? string.Empty;
            ServerSerial = serial ?? string.Empty;
            ServerUUID = uuid ?? string.Empty;
            ServerLicInfo = licInfo ?? string.Empty;
            IsValid = isValid;
            IsAuthorized = isAuthorized;
        }
    }
}
