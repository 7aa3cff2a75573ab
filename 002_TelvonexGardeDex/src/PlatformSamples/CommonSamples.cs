/*
 * Holds one fixed, non-localizable name string, returned by a static property and never changed at
 * runtime.
 */
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Telvonex.GardeDex.Properties;

namespace PlatformSamples
{
    [System.ComponentModel.Localizable(false)]
    public class CommonSamples
    {
        public static string SampleNodeName
        {
            get { return "TELVONEX Optimizer"; }
        }
    }
}
