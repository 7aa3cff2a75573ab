using System;
using System.Collections.Generic;
using Telvonex.GardeDex.Properties;
using VideoOS.Platform.Client;

namespace Telvonex.GardeDex
{
    /// <summary>
    /// The call history button of the workspace toolbar; the host creates one instance per window.
    /// </summary>
    internal class WorkSpaceToolbarCallHistoryPlugin : WorkSpaceToolbarPlugin
    {
        private static readonly List<WorkSpaceToolbarCallHistory> instances = new List<WorkSpaceToolbarCallHistory>();

        public override Guid Id => new Guid("0E4B6F3A-9C21-4D8E-B7A5-3F1D2C6E8A90");

        public override string Name => Resources.CallHistory;

        /// <summary>
        /// The titles of all buttons follow GardeDexDefinition.GlobalUnhandledCalls: call this after
        /// changing it.
        /// </summary>
        public static void UpdateTitles()
        {
            instances.ForEach(instance => instance.UpdateTitle(GardeDexDefinition.GlobalUnhandledCalls));
        }

        public override WorkSpaceToolbarPluginInstance GenerateWorkSpaceToolbarPluginInstance()
        {
            var instance = new WorkSpaceToolbarCallHistory();
            instances.Add(instance);
            return instance;
        }

        public override void Close()
        {
            instances.Clear();
        }
    }
}
