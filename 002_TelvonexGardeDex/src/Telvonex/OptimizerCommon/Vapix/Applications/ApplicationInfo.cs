namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    /// <summary>
    /// An application installed on a network camera.
    /// </summary>
    public class ApplicationInfo
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public Status Status { get; set; }

        public LicenseStatus LicenseStatus { get; set; }
    }
}
