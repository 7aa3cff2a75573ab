// Stand-in for the host SDK (not the real SDK): the client's two-way audio with a device's speaker and microphone.
using System;

namespace VideoOS.Platform.Client
{
    /// <summary>
    /// Two-way audio between the client and a device. The stand-in carries no sound: Start tells the device that the
    /// client takes its call (the door station stand-in's request standin/answer).
    /// </summary>
    public class TwoWayAudio
    {
        private readonly Item device;

        public TwoWayAudio(Item speaker, Item microphone)
        {
            device = speaker ?? microphone;
        }

        /// <summary>
        /// MIPException when there is no speaker or microphone with a hardware address, or the device refuses.
        /// </summary>
        public void Start()
        {
            var hardware = device?.GetParent();
            if (hardware == null || !hardware.Properties.TryGetValue("Address", out var address))
            {
                throw new MIPException("No speaker or microphone for two-way audio");
            }

            HardwareRequest.Get(hardware, address, "standin/answer", "Two-way audio with " + device.Name + " could not start");
        }
    }
}
