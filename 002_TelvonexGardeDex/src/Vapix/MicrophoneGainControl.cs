/*
 * Mutes and unmutes a device microphone while remembering its last non-mute input gain in saved
 * door station settings, keyed by the device object id. Both public methods first refresh the
 * stored gain from the device and then write a gain back. Reading the level before muting is what
 * lets unmute restore it.
 */
using System;
using Telvonex.GardeDex.Client.DoorStationConfig;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Vapix
{
    [System.ComponentModel.Localizable(false)]
    internal class MicrophoneGainControl : IMicrophoneGainControl
    {
        private const string GainValueMute = "mute";
        private const string GainValueDefault = "0";
        private readonly DoorStationSettingService doorStationSettingsService;

        public MicrophoneGainControl()
        {
            doorStationSettingsService = new DoorStationSettingService();
        }

        public async Task MuteAsync(FQID fqid)
        {
            await RefreshGainSettingsAsync(fqid);
            await SetInputGainAsync(fqid, GainValueMute);
        }

        /// <summary>
        /// Restores the stored gain, or "0" when there is no entry or the entry holds "mute"; for
        /// example, a stored "30" sends InputGain=30.
        /// </summary>
        public async Task UnmuteAsync(FQID fqid)
        {
            var doorStationSettings = await RefreshGainSettingsAsync(fqid);
            var gainValue = GainValueDefault;
            if (doorStationSettings.SettingsDictionary.ContainsKey(fqid.ObjectId))
            {
                gainValue = doorStationSettings.SettingsDictionary[fqid.ObjectId].InputGain;
                if (gainValue == GainValueMute)
                {
                    gainValue = GainValueDefault;
                }
            }
            else
            {
                // A successful refresh always leaves an entry, so this branch means the read
                // failed for a device that has no saved entry.
                Log.Error("Missing gain setting for NDS");
            }
            await SetInputGainAsync(fqid, gainValue);
        }

        private async Task SetInputGainAsync(FQID fqid, string inputGain)
        {
            var driverCommandSender = new DriverCommandSender(fqid);
            _ = await driverCommandSender.SendGetCommandAsync("telvonex-cgi/param.cgi", $"action=update&AudioSource.A0.InputGain={inputGain}");
        }

        private async Task<string> GetInputGainAsync(FQID fqid)
        {
            var driverCommandSender = new DriverCommandSender(fqid);
            return await driverCommandSender.SendGetCommandAsync("telvonex-cgi/param.cgi", "action=list&group=AudioSource.A0.InputGain");
        }

        /// <summary>
        /// Loads the saved settings and reads the live gain; if the reply parses, the gain is
        /// stored and the settings are saved. A DeviceDriverException or an unparsable reply only
        /// logs an error and returns the settings as loaded.
        /// </summary>
        private async Task<DoorStationConfiguration> RefreshGainSettingsAsync(FQID cameraFqid)
        {
            var doorStationConfiguration = doorStationSettingsService.Load();
            try
            {
                var responseBody = await GetInputGainAsync(cameraFqid);
                if(ParseInputGainValues(responseBody, out string inputGain))
                {
                    SetStoredInputGain(cameraFqid.ObjectId, inputGain, doorStationConfiguration);
                    doorStationSettingsService.Save(doorStationConfiguration);
                    return doorStationConfiguration;
                }
            }
            catch (DeviceDriverException)
            {
            }
            Log.Error("Could not store or parse input gain");
            return doorStationConfiguration;
        }

        private bool ParseInputGainValues(string response, out string gainValue)
        {
            // Captures the text after the key up to the first newline, so
            // "AudioSource.A0.InputGain=12\n" yields "12"; without that line or its newline the
            // match fails.
            var match = Regex.Match(response, "AudioSource.A0.InputGain=(.*?)\\n");
            gainValue = match.Success ? match.Groups[1].Value : string.Empty;
            return match.Success;
        }

        private void SetStoredInputGain(Guid objectIdGuid, string inputGain, DoorStationConfiguration doorStationConfiguration)
        {
            if (doorStationConfiguration.SettingsDictionary.ContainsKey(objectIdGuid))
            {
                // A mute reading never replaces a stored gain, so muting keeps the level unmute
                // needs: a stored "30" stays "30".
                if (inputGain != GainValueMute)
                {
                    doorStationConfiguration.SettingsDictionary[objectIdGuid].InputGain = inputGain;
                }
            }
            else
            {
                // A new entry accepts any value, "mute" included, which is why UnmuteAsync treats
                // a stored "mute" as "0".
                doorStationConfiguration.SettingsDictionary.Add(
                    objectIdGuid,
                    new DoorStationSettings
                    {
                        InputGain = inputGain
                    });
            }
        }
    }
}
