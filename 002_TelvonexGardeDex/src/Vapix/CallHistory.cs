using System.Threading.Tasks;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Telvonex.GardeDex.Vapix
{
    /// <summary>
    /// Concurrent callers share one in-flight request; the cached task is cleared on success so the
    /// next call fetches fresh data.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    internal class CallHistory
    {
        private Task<List<CallStatusData>> callHistoryListTask;

        public Task<List<CallStatusData>> GetCallHistoryListAsync(FQID cameraFQID)
        {
            if (callHistoryListTask == null)
            {
                // If the request throws, the faulted task stays cached and later calls get the
                // same failure.
                callHistoryListTask = InitateAsync(cameraFQID);
            }
            return callHistoryListTask;
        }

        private async Task<List<CallStatusData>> InitateAsync(FQID id)
        {
            var callHistoryList = new List<CallStatusData>();
            var data = "{\"axcall:GetCallStatuses\":{}}";

#pragma warning disable PC001 // API not supported on all platforms
            IDeviceDriver driverCommandSender = new DriverCommandSender(id);
#pragma warning restore PC001 // API not supported on all platforms
            var responseBody = await driverCommandSender.SendPostCommandAsync("vapix/call", data);

            if (string.IsNullOrEmpty(responseBody))
            {
                // An empty reply returns an empty list without clearing the cached task, so later
                // calls return this same list.
                return callHistoryList;
            }

            var callStatusJson = JObject.Parse(responseBody)["CallStatus"];
            var callStatus = callStatusJson.ToObject<CallStatusData[]>();

            foreach (var call in callStatus)
            {
                callHistoryList.Add(call);
            }

            callHistoryListTask = null;
            return callHistoryList;
        }
    }
}
