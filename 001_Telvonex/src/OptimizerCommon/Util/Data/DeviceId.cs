using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.Data
{
    /// <summary>
    /// Identifies a device by its FQID (object id and kind), so two ids made from the same device are equal.
    /// </summary>
    internal class DeviceId
    {
        private readonly FQID fqid;

        public DeviceId(Item device)
        {
            fqid = device.FQID;
        }

        public override bool Equals(object obj)
        {
            return obj is DeviceId other && fqid.Equals(other.fqid);
        }

        public override int GetHashCode()
        {
            return fqid.GetHashCode();
        }
    }
}
