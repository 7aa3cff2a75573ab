namespace Telvonex.GardeDex.Client
{
    /// <summary>
    /// The door station models the plug-in knows; a hardware model belongs to one when its name
    /// starts with the member's name (for example "A8105-E" is A8105). Unknown is the default.
    /// </summary>
    public enum CameraModel
    {
        Unknown,
        A8105,
        A8004,
    }
}
