namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Search report data for a specific device
    /// </summary>
    internal class DeviceReport
    {
        /// <summary>
        /// Constructs a new device report with empty data
        /// </summary>
        /// <param name="deviceName">The device name</param>
        public DeviceReport(string deviceName)
        {
            DeviceName = deviceName;
            // Starts empty so the first addition simply takes the other report's range.
            DataRange = TimeRange.Empty;
        }

        /// <summary>
        /// Gets the device name
        /// </summary>
        public string DeviceName { get; }
        /// <summary>
        /// Gets and sets the data range
        /// </summary>
        public TimeRange DataRange { get; set; }
        /// <summary>
        /// Gets and sets the packet count
        /// </summary>
        public int PacketCount { get; set; }
        /// <summary>
        /// Gets and sets the error count
        /// </summary>
        public int ErrorCount { get; set; }
        /// <summary>
        /// Gets and sets the analytics count
        /// </summary>
        public int AnalyticsCount { get; set; }
        /// <summary>
        /// Gets and sets the object count
        /// </summary>
        public int ObjectCount { get; set; }
        /// <summary>
        /// Gets and sets the frame count
        /// </summary>
        public int FrameCount { get; set; }

        /// <summary>
        /// Adds two DeviceReport instances
        /// </summary>
        /// <param name="a">A single DeviceReport</param>
        /// <param name="b">Another single DeviceReport</param>
        /// <remarks>
        /// The summation continues and adds the individual parameters. It also summates the two DataRange 
        /// parameters. In this fashion it is possible to continously summate this number regardless if they 
        /// originates from different devices or from different searches
        /// </remarks>
        public static DeviceReport operator +(DeviceReport a, DeviceReport b)
        {
            // The name comes from a. Data ranges that neither touch nor overlap make TimeRange
            // addition throw.
            return new DeviceReport(a.DeviceName)
            {
                DataRange = a.DataRange + b.DataRange,
                PacketCount = a.PacketCount + b.PacketCount,
                ErrorCount = a.ErrorCount + b.ErrorCount,
                AnalyticsCount = a.AnalyticsCount + b.AnalyticsCount,
                ObjectCount = a.ObjectCount + b.ObjectCount,
                FrameCount = a.FrameCount + b.FrameCount,
            };
        }

        /// <summary>
        /// Gets the string representation of the instance
        /// </summary>
        /// <returns>The string representation of the instance</returns>
        public override string ToString()
        {
            return $"{DeviceName} [{DataRange}] - " +
                   $"Objects: {ObjectCount} " +
                   $"Frames: {FrameCount} " +
                   $"Analytics: {AnalyticsCount} " +
                   $"Packets: {PacketCount} " +
                   $"Errors: {ErrorCount}";
        }
    }
}
