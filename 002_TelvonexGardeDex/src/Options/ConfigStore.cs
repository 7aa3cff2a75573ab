/*
 * Keeps the per-user GardeDex configuration in the inherited options store and supplies a ringtone
 * path.
 */
using Telvonex.OptimizerCommon.Persistence;
using System;

namespace Telvonex.GardeDex.Options
{
    internal class ConfigStore : MilestoneUserOptionsStore<GardeDexConfig>
    {
        public ConfigStore() : base(new Guid("3F60F796-52B5-4223-AA3F-D910A0729E12"), true)
        {
        }

        /// <summary>
        /// An empty or null saved location is first replaced in Options with the sound loader's
        /// default, so the caller gets that default.
        /// </summary>
        public string GetRingtonePath()
        {
            if (string.IsNullOrEmpty(Options.CallSoundLocation))
            {
                SetDefaultRingtone();
            }
            return Options.CallSoundLocation;
        }

        public void SetDefaultRingtone()
        {
            Options.CallSoundLocation = SoundFileLoader.DefaultPath;
        }
    }
}
