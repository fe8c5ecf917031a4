/*
 * Base MonoBehaviour that, on Awake, turns on three log groups (Telrotro, TextDatabase,
 * AnimEvents) if they are off. On one device model and GPU name match, it switches to a dedicated
 * quality level, and on every physics step it calls Analytics.KeepMeAlive.
 */
using UnityEngine;

public class TelrotroBase : MonoBehaviour
{
    protected void Awake()
    {
        // Enable default log groups
        if (!Log.IsGroupEnabled(LogGroup.Telrotro))
        {
            Log.EnableGroup(LogGroup.Telrotro);
        }

        if (!Log.IsGroupEnabled(LogGroup.TextDatabase))
        {
            Log.EnableGroup(LogGroup.TextDatabase);
        }

        if (!Log.IsGroupEnabled(LogGroup.AnimEvents))
        {
            Log.EnableGroup(LogGroup.AnimEvents);
        }
        
        // Fix SHIELD quality settings if needed
        if (SystemInfo.deviceModel.Contains("SHIELD Tablet") && SystemInfo.graphicsDeviceName.Contains("Tegra"))
        {
            var qualityNames = QualitySettings.names;
            var currentQuality = QualitySettings.GetQualityLevel();
            var qualityNamesCount = qualityNames.Length;
            // Names are scanned from last to first, so the highest-index level whose name contains
            // the marker wins. With no match, currentQuality keeps its value and nothing is
            // applied.
            while (qualityNamesCount-- > 0)
            {
                if (qualityNames[qualityNamesCount].Contains("Telrotro Shield Tablet"))
                {
                    currentQuality = qualityNamesCount;
                    break;
                }
            }

            if (currentQuality != QualitySettings.GetQualityLevel())
            {
                QualitySettings.SetQualityLevel(currentQuality, false);
            }
        }
    }

    private void FixedUpdate()
    {
        Analytics.KeepMeAlive();
    }
}
