// Stand-in for the host SDK (not the real SDK): items of the site (cameras, devices, hardware, events) and their ids.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VideoOS.Platform
{
    /// <summary>
    /// One configuration item of the site (site.json "items"). The site keeps one instance per item.
    /// </summary>
    public class Item
    {
        private readonly Site site;
        private readonly Guid parentId;
        private readonly List<Guid> relatedIds;

        /// <summary>
        /// Internal here, so only the site builds items, while the SDK's Item has public
        /// constructors that plug-ins can call.
        /// </summary>
        internal Item(Site site, FQID fqid, string name, bool enabled, Guid parentId, List<Guid> relatedIds, Dictionary<string, string> properties)
        {
            this.site = site;
            this.parentId = parentId;
            this.relatedIds = relatedIds;
            FQID = fqid;
            Name = name;
            Enabled = enabled;
            Properties = properties;
        }

        public FQID FQID { get; }

        public string Name { get; }

        public bool Enabled { get; }

        public Dictionary<string, string> Properties { get; }

        public List<Item> GetRelated()
        {
            return relatedIds.Select(site.Find).Where(i => i != null).ToList();
        }

        public Item GetParent()
        {
            return parentId == Guid.Empty ? null : site.Find(parentId);
        }

        public List<Item> GetChildren()
        {
            return site.Items.Where(i => i.parentId == FQID.ObjectId).ToList();
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Fully qualified id of an item: equal when ObjectId and Kind are equal.
    /// </summary>
    [DataContract]
    public class FQID
    {
        public FQID(ServerId serverId, Guid objectId, Guid kind)
        {
            ServerId = serverId;
            ObjectId = objectId;
            Kind = kind;
        }

        [DataMember]
        public ServerId ServerId { get; private set; }

        [DataMember]
        public Guid ObjectId { get; private set; }

        [DataMember]
        public Guid Kind { get; private set; }

        public override bool Equals(object obj)
        {
            return obj is FQID other && other.ObjectId == ObjectId && other.Kind == Kind;
        }

        public override int GetHashCode()
        {
            return ObjectId.GetHashCode() ^ Kind.GetHashCode();
        }

        public override string ToString()
        {
            return ObjectId.ToString();
        }
    }

    /// <summary>
    /// A recording server of the site (site.json "servers").
    /// </summary>
    [DataContract]
    public class ServerId
    {
        [DataMember(Name = "Uri")]
        private string uri;

        public ServerId(Guid id, Uri uri)
        {
            Id = id;
            this.uri = uri?.ToString();
        }

        [DataMember]
        public Guid Id { get; private set; }

        public Uri Uri => uri == null ? null : new Uri(uri);

        public override bool Equals(object obj)
        {
            return obj is ServerId other && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    /// <summary>
    /// The kinds of items.
    /// </summary>
    public static class Kind
    {
        public static readonly Guid Server = new Guid("5a1f0f2e-2c0b-4f57-9b7d-0f1c7a0e1001");
        public static readonly Guid Hardware = new Guid("5a1f0f2e-2c0b-4f57-9b7d-0f1c7a0e1002");
        public static readonly Guid Camera = new Guid("5a1f0f2e-2c0b-4f57-9b7d-0f1c7a0e1003");
        public static readonly Guid Metadata = new Guid("5a1f0f2e-2c0b-4f57-9b7d-0f1c7a0e1004");
        public static readonly Guid Microphone = new Guid("5a1f0f2e-2c0b-4f57-9b7d-0f1c7a0e1005");
        public static readonly Guid Speaker = new Guid("5a1f0f2e-2c0b-4f57-9b7d-0f1c7a0e1006");
        public static readonly Guid InputEvent = new Guid("5a1f0f2e-2c0b-4f57-9b7d-0f1c7a0e1007");
        public static readonly Guid Output = new Guid("5a1f0f2e-2c0b-4f57-9b7d-0f1c7a0e1008");
        public static readonly Guid TriggerEvent = new Guid("5a1f0f2e-2c0b-4f57-9b7d-0f1c7a0e1009");
    }
}
