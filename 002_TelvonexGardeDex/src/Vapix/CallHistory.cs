using System.Threading.Tasks;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Telvonex.GardeDex.Vapix
{
    /// <summary>
    /// Concurrent callers share one in-flight request; a request that has ended is not reused, so the
    /// next call fetches fresh data.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    internal class CallHistory
    {
        private Task<List<CallStatusData>> callHistoryListTask;

        public Task<List<CallStatusData>> GetCallHistoryListAsync(FQID cameraFQID)
        {
            // Only a request still in flight is shared; once it has ended, with data, an empty reply
            // or a failure, the next call sends a new one.
            if (callHistoryListTask == null || callHistoryListTask.IsCompleted)
            {
                callHistoryListTask = InitiateAsync(cameraFQID);
            }
            return callHistoryListTask;
        }

        private async Task<List<CallStatusData>> InitiateAsync(FQID id)
        {
            var callHistoryList = new List<CallStatusData>();
            var data = "{\"axcall:GetCallStatuses\":{}}";

#pragma warning disable PC001 // API not supported on all platforms
            IDeviceDriver driverCommandSender = new DriverCommandSender(id);
#pragma warning restore PC001 // API not supported on all platforms
            var responseBody = await driverCommandSender.SendPostCommandAsync("vapix/call", data);

            if (string.IsNullOrEmpty(responseBody))
            {
                // An empty reply returns an empty list; the next call asks the station again.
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
