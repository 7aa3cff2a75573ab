/*
 * Declares an asynchronous contract for listing installed applications, plus two enums whose
 * EnumMember attributes fix the text each member has when serialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    internal interface IApplicationManagementService
    {
        /// <summary>
        /// Returns a list of all installed applications.
        /// </summary>
        Task<IEnumerable<ApplicationInfo>> ListAsync(CancellationToken ct = default(CancellationToken));
    }

    public enum Status
    {
        /// <summary>
        /// Each Value equals its member name, so serializers that honor EnumMember read and write
        /// these names unchanged; editing a Value changes the expected text.
        /// </summary>
        [EnumMember(Value = "Running")]
        Running,
        [EnumMember(Value = "Stopped")]
        Stopped,
        [EnumMember(Value = "Idle")]
        Idle
    }

    public enum LicenseStatus
    {
        [EnumMember(Value = "Valid")]
        Valid,
        [EnumMember(Value = "Invalid")]
        Invalid,
        [EnumMember(Value = "Missing")]
        Missing,
        [EnumMember(Value = "Custom")]
        Custom,
        [EnumMember(Value = "None")]
        None
    }
}
