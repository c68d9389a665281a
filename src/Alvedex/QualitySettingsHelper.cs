using Alvedex;
using UnityEngine;

namespace Alvedex
{
    public class QualitySettingsHelper
    {
        private static QualitySettingsConfig m_config = null;

        public static QualitySettingsConfig GetQualitySettingsConfig(bool reload = false)
        {
            // Passing reload=true forces a reload from ConfigManager rather than reusing the
            // stored config. A null result is stored too and
            // retried on the next call.
            if (reload || (m_config == null))
            {
                m_config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<QualitySettingsConfig>("quality", "quality_settings");
            }
            return m_config;
        }

        // pulled from QualitySettings
        public static int GetQualityLevel(string checkName)
        {
            for (int index = 0; index < QualitySettings.names.Length; ++index)
            {
                var name = QualitySettings.names[index];
                if (name == checkName)
                {
                    return index;
                }
            }

            // Returns -1 when no quality level has that name. Callers must check for it before
            // passing it to QualitySettings.
            return -1;
        }

        public static void SetQualityLevel(QualitySettingsConfig.DeviceQuality deviceQuality)
        {
            if (deviceQuality == QualitySettingsConfig.DeviceQuality.Low)
            {
                // low devices have really weak gpus that chug even for html views at 60fps, so we need to run at 30fps
                Application.targetFrameRate = 30;
            }
            else if (deviceQuality == QualitySettingsConfig.DeviceQuality.Medium)
            {
                Application.targetFrameRate = 30;
            }
            else
            {
                Application.targetFrameRate = 60;
            }

            // This casts the enum straight to a quality index, so the DeviceQuality order must
            // match the order of the levels in QualitySettings.names. The true argument also
            // applies expensive changes such as anti-aliasing.
            QualitySettings.SetQualityLevel((int)deviceQuality, true);
        }

        public static QualitySettingsConfig.DeviceQuality GetCurrentDeviceQuality()
        {
            // Without a quality config the device counts as Low, which means 30fps and the lowest
            // quality index.
            var deviceQuality = QualitySettingsConfig.DeviceQuality.Low;

            var qualitySettingsConfig = GetQualitySettingsConfig();
            if (qualitySettingsConfig != null)
            {
                deviceQuality = qualitySettingsConfig.GetCurrentDeviceQuality();
            }

            return deviceQuality;
        }

        public static bool IsLowEndDevice()
        {
            return (GetCurrentDeviceQuality() == QualitySettingsConfig.DeviceQuality.Low);
        }

        public static QualitySettingsConfig.DeviceQuality DetectQualitySettings()
        {
            var deviceQuality = GetCurrentDeviceQuality();
            // This both detects and applies the quality, so calling it changes the frame rate and
            // the quality level at once.
            SetQualityLevel(deviceQuality);
            return deviceQuality;
        }
    }
}
