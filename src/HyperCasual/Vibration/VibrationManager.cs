using System;
using UnityEngine;

namespace HyperCasual.Vibration
{
    /// <summary>
    /// Vibrates the device while enabled. Android has a single vibration, so every type gives the
    /// same one.
    /// </summary>
    public class VibrationManager : SettingsObject<VibrationManager>
    {
        public enum VibrationType
        {
            ImpactLight,
            ImpactMedium,
            ImpactHeavy,
            NotificationFailure,
        }

        [NonSerialized]
        private bool isEnabled;

        public void SetEnable(bool enable)
        {
            isEnabled = enable;
        }

        public void Vibrate(VibrationType type)
        {
            if (!isEnabled)
            {
                return;
            }
            Handheld.Vibrate();
        }
    }
}
