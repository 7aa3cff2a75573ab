using System;
using System.Runtime.Serialization;
using System.Xml;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// One data object of type T kept for the whole site in the host's option store, serialized with
    /// the DataContractSerializer. With useComplexName the store id is made from the id and the full
    /// name of T, so objects of different types under one id do not overwrite each other.
    /// </summary>
    internal class MilestoneObjectStoreService<T> : IObjectStoreService<T> where T : class, new()
    {
        private readonly Guid storeId;
        private readonly DataContractSerializer serializer = new DataContractSerializer(typeof(T));

        public MilestoneObjectStoreService(Guid id, bool useComplexName)
        {
            storeId = useComplexName ? HashUtil.GetGuid(id + typeof(T).FullName) : id;
        }

        public bool Exists => Configuration.Instance.GetOptionsConfiguration(storeId, false) != null;

        /// <summary>
        /// Nothing stored yet gives a new object.
        /// </summary>
        public virtual T Load()
        {
            var node = Configuration.Instance.GetOptionsConfiguration(storeId, false);
            return node == null ? new T() : (T)serializer.ReadObject(new XmlNodeReader(node));
        }

        public bool Save(T dataObject)
        {
            try
            {
                var document = new XmlDocument();
                using (var writer = document.CreateNavigator().AppendChild())
                {
                    serializer.WriteObject(writer, dataObject);
                }

                Configuration.Instance.SaveOptionsConfiguration(storeId, false, document);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"Could not save {typeof(T).Name}", ex);
                return false;
            }
        }
    }
}
