using Microsoft.Win32;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Read and write entries in Windows Registry.
    /// </summary>
    internal interface IRegistryService
    {
        /// <summary>
        /// Returns defaultValue when no entry exists; isUserSpecific picks per-user settings
        /// instead of machine-wide ones.
        /// </summary>
        string ReadString(string name, string defaultValue, bool isUserSpecific = false);
        void WriteString(string name, string value, bool isUserSpecific = false);
        bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false);
        void WriteBool(string name, bool boolean, bool isUserSpecific = false);
        void DeleteValue(string name, bool isUserSpecific = false);
    }
}
