/*
 * Exposes device and build details as static properties, each computed on first read and cached in
 * a static field for the rest of the session. Unity's SystemInfo and PlatformBindings supply the
 * values. versionInfo builds on bundleVersion and platform, so its map keeps whatever
 * bundleVersion was at first read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvedex
{
    public class SystemInfoHelper
    {
        private static string m_bundleIdentifier = null;
        private static string m_bundleVersion = null;
        private static string m_deviceUniqueIdentifier = null;
        private static Dictionary<string, string> m_systemInfo = null;
        private static Dictionary<string, string> m_versionInfo = null;

        public static string bundleIdentifier
        {
            get
            {
                // A binding that returns null is queried again on the next read, since null is the
                // "not yet loaded" marker.
                if (m_bundleIdentifier == null)
                {
                    m_bundleIdentifier = PlatformBindings.GetBundleIdentifier();
                }
                return m_bundleIdentifier;
            }
        }

        public static string bundleVersion
        {
            get
            {
                if (m_bundleVersion == null)
                {
                    m_bundleVersion = PlatformBindings.GetBundleVersion();
                }
                return m_bundleVersion;
            }
        }

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (m_deviceUniqueIdentifier == null)
                {
                    // Prefixes the id with the lowercased first three letters of the platform
                    // name, for example "and:" on Android or "iph:" on IPhonePlayer.
                    m_deviceUniqueIdentifier = platform.ToString().Substring(0, 3).ToLower() + ":" + SystemInfo.deviceUniqueIdentifier;
                }
                return m_deviceUniqueIdentifier;
            }
        }

        public static RuntimePlatform platform
        {
            get { return Application.platform; }
        }

        public static Dictionary<string, string> systemInfo
        {
            get
            {
                if (m_systemInfo == null)
                {
                    // Built once; later reads return the same dictionary instance, so changes a
                    // caller makes to it persist.
                    m_systemInfo = new Dictionary<string, string>
                    {
                        {"deviceModel", SystemInfo.deviceModel},
                        {"deviceType", SystemInfo.deviceType.ToString()},
                        {"operatingSystem", SystemInfo.operatingSystem}
                    };
                }
                return m_systemInfo;
            }
        }

        public static Dictionary<string, string> versionInfo
        {
            get
            {
                if (m_versionInfo == null)
                {
                    m_versionInfo = new Dictionary<string, string>
                    {
                        {"bundleVersion", bundleVersion},
                        {"platform", platform.ToString()}
                    };

                    // include the environment specific webgame id
                    if (PlatformUtil.isWeb)
                    {
                        var configValue = MonoBehaviourSingleton<EnvironmentManager>.instance.GetConfigValue("kongregate");
                        // The webGameId config value is parsed to a long and written back as text.
                        // This throws on non-numeric values and turns "007" into "7".
                        var webGameId = Convert.ToInt64((string)configValue["webGameId"]);
                        m_versionInfo.Add("webGameId", webGameId.ToString());                        
                    }
                }
                return m_versionInfo;
            }
        }
    }
}
