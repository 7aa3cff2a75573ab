namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// Loads and saves one data object of type T in persistent storage.
    /// </summary>
    interface IObjectStoreService<T>
    {
        /// <summary>
        /// Gets a value indicating whether a data file exists
        /// </summary>
        bool Exists { get; }

        /// <summary>
        /// Load data object
        /// </summary>
        /// <returns>The deserialized data object</returns>
        T Load();

        /// <summary>
        /// Save the data object
        /// </summary>
        /// <param name="dataObject">The data object to save</param>
        /// <returns>True=Success</returns>
        bool Save(T dataObject);
    }
}
