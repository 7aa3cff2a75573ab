using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// Sends HTTP requests to the hardware of a device, at the address and with the user name and password
    /// that the host keeps for that hardware. Failures throw <see cref="DriverCommandException"/>.
    /// </summary>
    internal class DriverCommandSender : IDeviceDriver
    {
        private readonly FQID deviceId;

        public DriverCommandSender(FQID deviceId)
        {
            this.deviceId = deviceId;
        }

        /// <summary>
        /// Writes each request and its answer to the debug log; on unless a caller turns it off.
        /// </summary>
        public bool LoggingEnabled { get; set; } = true;

        public Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default)
        {
            // A null or empty query sends the path alone, without a trailing "?".
            return SendAsync(HttpMethod.Get, string.IsNullOrEmpty(query) ? path : path + "?" + query, null, ct);
        }

        public Task<string> SendPostCommandAsync(string path, string body, CancellationToken ct = default)
        {
            return SendAsync(HttpMethod.Post, path, body, ct);
        }

        private async Task<string> SendAsync(HttpMethod method, string pathAndQuery, string body, CancellationToken ct)
        {
            // The device (a camera, microphone, ...) hangs below its hardware, which holds the address.
            var hardware = Configuration.Instance.GetItem(deviceId.ObjectId, deviceId.Kind);
            // Walks up the parents until it reaches an item of kind Hardware. If there is none,
            // the loop ends with null.
            while (hardware != null && hardware.FQID.Kind != Kind.Hardware)
            {
                hardware = hardware.GetParent();
            }

            string address = null;
            // A missing item, a missing Address property and an empty address all end as
            // UnknownDevice, before any request is made.
            if (hardware == null || !hardware.Properties.TryGetValue("Address", out address) || string.IsNullOrEmpty(address))
            {
                throw new DriverCommandException($"No hardware address for device {deviceId}", ResponseStatus.UnknownDevice);
            }

            // Without a UserName property no credentials are set. A user name without a Password
            // property gives a null password.
            hardware.Properties.TryGetValue("UserName", out var user);
            hardware.Properties.TryGetValue("Password", out var password);
            var url = address.TrimEnd('/') + "/" + pathAndQuery;

            // The handler answers a Basic or Digest challenge with the credentials.
            using (var client = new HttpClient(new HttpClientHandler { Credentials = user == null ? null : new NetworkCredential(user, password) }))
            using (var request = new HttpRequestMessage(method, url) { Content = body == null ? null : new StringContent(body, Encoding.UTF8, "application/json") })
            {
                if (LoggingEnabled)
                {
                    Log.Debug($"{method} {url} {body}");
                }

                HttpResponseMessage response;
                // Only transport failures and HttpClient's own timeout become NetworkError. The
                // timeout is a TaskCanceledException while ct is not cancelled. Cancellation
                // through ct, and any other exception, pass through unchanged.
                try
                {
                    response = await client.SendAsync(request, ct);
                }
                catch (Exception e) when (e is HttpRequestException || (e is TaskCanceledException && !ct.IsCancellationRequested))
                {
                    throw new DriverCommandException($"{method} {url} failed: {e.Message}", ResponseStatus.NetworkError, e);
                }

                // The body is read and logged before the status check, so an error answer's body
                // also shows in the debug log.
                using (response)
                {
                    var responseBody = await response.Content.ReadAsStringAsync();
                    if (LoggingEnabled)
                    {
                        Log.Debug($"{method} {url} -> {(int)response.StatusCode} {responseBody}");
                    }

                    if (!response.IsSuccessStatusCode)
                    {
                        // 401 and 404 get their own statuses. Every other non-success code is
                        // HttpErrorCode.
                        var status = response.StatusCode == HttpStatusCode.Unauthorized ? ResponseStatus.UnAuthorized
                            : response.StatusCode == HttpStatusCode.NotFound ? ResponseStatus.NotFound
                            : ResponseStatus.HttpErrorCode;
                        throw new DriverCommandException($"{method} {url} answered {(int)response.StatusCode} {response.ReasonPhrase}", status);
                    }

                    return responseBody;
                }
            }
        }
    }
}
