// Stand-in for the host SDK (not the real SDK): the site folder that holds the host's data (see STUB-API.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using VideoOS.Platform.Login;

namespace VideoOS.Platform
{
    /// <summary>
    /// Opens one site folder; every other stand-in class reads the open site.
    /// </summary>
    public static class SiteFolder
    {
        private static Site site;

        public static string Path { get; private set; }

        public static void Open(string path)
        {
            var fullPath = System.IO.Path.GetFullPath(path);
            var loaded = Site.Load(fullPath);
            Path = fullPath;
            site = loaded;
        }

        internal static Site Current
        {
            get
            {
                if (site == null)
                {
                    throw new MIPException("No site folder is open");
                }

                return site;
            }
        }

        internal static bool IsOpen => site != null;
    }

    /// <summary>
    /// The contents of site.json.
    /// </summary>
    internal class Site
    {
        private static readonly Dictionary<string, Guid> Kinds = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "Camera", Kind.Camera }, { "Metadata", Kind.Metadata }, { "Microphone", Kind.Microphone },
            { "Speaker", Kind.Speaker }, { "InputEvent", Kind.InputEvent }, { "Output", Kind.Output },
            { "Hardware", Kind.Hardware }, { "TriggerEvent", Kind.TriggerEvent },
        };

        public string Folder { get; private set; }
        public string User { get; private set; }
        public List<ServerId> Servers { get; } = new List<ServerId>();
        public List<Item> Items { get; } = new List<Item>();
        public List<LoginSettings> Logins { get; } = new List<LoginSettings>();

        public static Site Load(string folder)
        {
            var json = JObject.Parse(File.ReadAllText(System.IO.Path.Combine(folder, "site.json")));
            var site = new Site { Folder = folder, User = (string)json["user"] };

            foreach (var server in json["servers"] ?? new JArray())
            {
                var uri = (string)server["uri"];
                site.Servers.Add(new ServerId(Guid.Parse((string)server["id"]), uri == null ? null : new Uri(uri)));
            }

            var entries = (json["items"] ?? new JArray()).Cast<JObject>().ToList();
            var byId = entries.ToDictionary(e => Guid.Parse((string)e["id"]));
            foreach (var entry in entries)
            {
                var id = Guid.Parse((string)entry["id"]);
                var kindName = (string)entry["kind"];
                if (kindName == null || !Kinds.TryGetValue(kindName, out var kind))
                {
                    throw new MIPException("Unknown kind '" + kindName + "' of item " + id);
                }

                var properties = new Dictionary<string, string>();
                foreach (var property in (entry["properties"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                {
                    properties[property.Name] = (string)property.Value;
                }

                // The hardware's connection data is offered as properties, as the host shows them.
                AddProperty(properties, "Address", entry["address"]);
                AddProperty(properties, "Model", entry["model"]);
                AddProperty(properties, "UserName", entry["user"]);
                AddProperty(properties, "Password", entry["password"]);

                var parentText = (string)entry["parent"];
                var parentId = parentText == null ? Guid.Empty : Guid.Parse(parentText);
                var related = (entry["related"] ?? new JArray()).Select(r => Guid.Parse((string)r)).ToList();
                var serverId = site.FindServerOf(entry, byId);
                var enabled = (bool?)entry["enabled"] ?? true;

                site.Items.Add(new Item(site, new FQID(serverId, id, kind), (string)entry["name"], enabled, parentId, related, properties));
            }

            foreach (var server in site.Servers)
            {
                site.Logins.Add(new LoginSettings(server, site.User, "TOKEN#" + Guid.NewGuid()));
            }

            return site;
        }

        public Item Find(Guid id)
        {
            return Items.FirstOrDefault(i => i.FQID.ObjectId == id);
        }

        public ServerId FindServer(Guid id)
        {
            return Servers.FirstOrDefault(s => s.Id == id);
        }

        public string SubFolder(string name, Guid id)
        {
            return System.IO.Path.Combine(Folder, name, id.ToString());
        }

        private ServerId FindServerOf(JObject entry, Dictionary<Guid, JObject> byId)
        {
            // An item's server defaults to its parent's.
            for (var current = entry; current != null;)
            {
                var server = (string)current["server"];
                if (server != null)
                {
                    return FindServer(Guid.Parse(server)) ?? throw new MIPException("Unknown server " + server);
                }

                var parent = (string)current["parent"];
                current = parent != null && byId.TryGetValue(Guid.Parse(parent), out var next) ? next : null;
            }

            return Servers.FirstOrDefault();
        }

        private static void AddProperty(Dictionary<string, string> properties, string key, JToken value)
        {
            if (value != null)
            {
                properties[key] = (string)value;
            }
        }
    }
}
