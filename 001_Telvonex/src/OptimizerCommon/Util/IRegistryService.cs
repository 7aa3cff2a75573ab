namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Reads and writes named values under the registry node given when the service is created.
    /// Each call picks either the current user hive or the local machine hive, and the local
    /// machine hive is the default.
    /// </summary>
    internal interface IRegistryService
    {
        /// <summary>
        /// Reads a string from the node at a subkey of the registry node specified when service is instantiated.
        /// </summary>
        /// <param name="name">The name of the (string) value to retrieve.</param>
        /// <param name="defaultValue">The value to return if the specified key/value is not found.</param>
        /// <param name="isUserSpecific">If true read in current user hive, else read in local machine hive</param>
        /// <returns>Value from the registry or default value if not found.</returns>
        string ReadString(string name, string defaultValue, bool isUserSpecific = false);

        /// <summary>
        /// Writes a string to the registry
        /// </summary>
        /// <param name="name">The name of the (string) value to save.</param>
        /// <param name="value">The value of the string to save.</param>
        /// <param name="isUserSpecific">If true write to current user hive, else write to local machine hive</param>
        void WriteString(string name, string value, bool isUserSpecific = false);


        /// <summary>
        /// Reads a boolean from the registry.
        /// </summary>
        /// <param name="name">The name of the boolean value to retrieve.</param>
        /// <param name="defaultValue">The value to return if the specified registry value is not found.</param>
        /// <param name="isUserSpecific">If true read in current user hive, else read in local machine hive</param>
        /// <returns>Value from the registry or default value if not found.</returns>
        bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false);

        /// <summary>
        /// Writes a boolean to the registry
        /// </summary>
        /// <param name="name">The name of the boolean value to save.</param>
        /// <param name="boolean">The value of the boolean to save.</param>
        /// <param name="isUserSpecific">If true write to current user hive, else write to local machine hive</param>
        void WriteBool(string name, bool boolean, bool isUserSpecific = false);

        /// <summary>
        /// Deletes the specified value from the registry node specified when the service was instantiated..
        /// </summary>
        /// <param name="name">The name of the value to delete in the registry</param>
        /// <param name="isUserSpecific">If true read in current user hive, else read in local machine hive</param>
        void DeleteValue(string name, bool isUserSpecific = false);
    }
}
