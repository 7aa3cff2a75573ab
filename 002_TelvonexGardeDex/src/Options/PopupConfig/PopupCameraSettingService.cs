/*
 * Loads the popup configuration from the base object store under a fixed Guid, then replaces
 * either missing dictionary with an empty one so callers can read and add entries without null
 * checks.
 */
using Telvonex.OptimizerCommon.Persistence;
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Options.PopupConfig
{
    internal class PopupCameraSettingService : MilestoneObjectStoreService<PopupCamerasConfiguration>
    {
        public PopupCameraSettingService() : base(new Guid("C383A7CB-B74E-4E24-8806-85BB6FCBAD6F"), useComplexName: true)
        {}

        public override PopupCamerasConfiguration Load()
        {
            // The base result is used directly; only its two dictionaries are checked, not the
            // object itself.
            PopupCamerasConfiguration loadedCameras = base.Load();
            if (loadedCameras.SettingsDictionary == null)
            {
                loadedCameras.SettingsDictionary = new Dictionary<FQID, PopupAssociatedCameras>();
            }
            if (loadedCameras.Actions == null)
            {
                loadedCameras.Actions = new Dictionary<FQID, PopupAssociatedActions>();
            }
            return loadedCameras;
        }
    }
}
