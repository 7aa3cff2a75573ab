/*
 * Root of the stored popup settings: camera sets and action sets, each keyed by FQID.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Options.PopupConfig
{
    [DataContract]
    public class PopupCamerasConfiguration
    {
        [DataMember]
        public Dictionary<FQID, PopupAssociatedCameras> SettingsDictionary { get; set; }

        [DataMember]
        public Dictionary<FQID, PopupAssociatedActions> Actions { get; set;}

        /// <summary>
        /// Leaves both dictionaries null; PopupCameraSettingService.Load fills them in.
        /// </summary>
        public PopupCamerasConfiguration()
        {}
    }
}
