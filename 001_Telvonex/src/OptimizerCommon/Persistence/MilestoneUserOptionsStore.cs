using System;
using System.Xml;
using System.Xml.Serialization;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence
{
    /// <summary>
    /// Options of type T kept in the host's option store under a fixed id, XML-serialized: per user
    /// when isUserSpecific, else for the whole site. The stored options are loaded on construction;
    /// Options is changed in place and written back by Save.
    /// </summary>
    internal class MilestoneUserOptionsStore<T> where T : class, new()
    {
        private readonly Guid id;
        private readonly bool isUserSpecific;
        private readonly XmlSerializer serializer = new XmlSerializer(typeof(T));

        public MilestoneUserOptionsStore(Guid id, bool isUserSpecific)
        {
            this.id = id;
            this.isUserSpecific = isUserSpecific;
            Load();
        }

        public T Options { get; private set; }

        /// <summary>
        /// Nothing stored yet gives new options with their defaults.
        /// </summary>
        public void Load()
        {
            var node = Configuration.Instance.GetOptionsConfiguration(id, isUserSpecific);
            Options = node == null ? new T() : (T)serializer.Deserialize(new XmlNodeReader(node));
        }

        public void Save()
        {
            var document = new XmlDocument();
            using (var writer = document.CreateNavigator().AppendChild())
            {
                serializer.Serialize(writer, Options);
            }

            Configuration.Instance.SaveOptionsConfiguration(id, isUserSpecific, document);
        }
    }
}
