/*
 * Holds a device's name, tooltip, WPF image and camera model data as settable properties.
 */
using System.Windows.Media.Imaging;
using Telvonex.GardeDex.Client;

namespace Telvonex.GardeDex.SimulateCall
{
  public class DeviceData
  {
    public string NameDevice { get; set; }
    public string DeviceTooltip { get; set; }
    public BitmapImage ImageDevice { get; set; }

    /// <summary>
    /// The property shares its type's name.
    /// </summary>
    public CameraModelData CameraModelData { get; set; }
  }
}
