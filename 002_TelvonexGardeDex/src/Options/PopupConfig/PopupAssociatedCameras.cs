/*
 * Serializable record of up to three camera identifiers for a popup, kept in fixed slots one to
 * three.
 */
using System.Runtime.Serialization;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Options.PopupConfig
{
    [DataContract]
    public class PopupAssociatedCameras
    {
        /// <summary>
        /// Slots are stored exactly as given; nothing rejects null or repeated cameras.
        /// </summary>
        public PopupAssociatedCameras(FQID camera1, FQID camera2, FQID camera3)
        {
            Camera1Fqid = camera1;
            Camera2Fqid = camera2;
            Camera3Fqid = camera3;
        }

        [DataMember]
        public FQID Camera1Fqid { get; set; }

        [DataMember]
        public FQID Camera2Fqid { get; set; }

        [DataMember]
        public FQID Camera3Fqid { get; set; }
    }
}
