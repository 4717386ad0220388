/*
 * Models an update-check response: a result code, optional release and beta entries, and an
 * upgrade flag, with helpers that combine the two entries.
 */
namespace ForceUpdate {

    public class UpdateInfo {
        public string   version;
        public int      versionCode;
        public string   downloadUrl;
        public string   title;
        public string   message;
        public bool     useMarket;
        public bool     forceUpdate;
        public bool     silentUpdate;
    }

    public class ForceUpdateInfo {
        public int          result;
        public UpdateInfo   releaseInfo;
        public UpdateInfo   betaInfo;
        public bool         canUpgrade;

        /// <summary>
        /// True when either entry exists and asks for a forced update; a null entry counts as not
        /// forcing.
        /// </summary>
        public bool IsForceUpdate() {
            return (betaInfo != null && betaInfo.forceUpdate) || (releaseInfo != null && releaseInfo.forceUpdate);
        }

        public bool IsCanUpdate() {
            return canUpgrade;
        }

        public bool IsSilentUpdate() {
            return (betaInfo != null && betaInfo.silentUpdate) || (releaseInfo != null && releaseInfo.silentUpdate);
        }

        /// <summary>
        /// Prefers the beta entry and falls back to release, so the result is null only when both
        /// entries are null.
        /// </summary>
        public UpdateInfo UpdateInfo() {
            if(betaInfo == null) {
                return releaseInfo;
            }
            return betaInfo;
        }
    }
}
