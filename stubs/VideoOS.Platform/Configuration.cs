// Stand-in for the host SDK (not the real SDK): the site's configuration and the option store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace VideoOS.Platform
{
    public class Configuration
    {
        public static Configuration Instance { get; } = new Configuration();

        /// <summary>
        /// The site itself: its ServerId is the first server of site.json.
        /// </summary>
        public FQID ServerFQID
        {
            get
            {
                var server = SiteFolder.Current.Servers.FirstOrDefault() ?? throw new MIPException("The site has no server");
                return new FQID(server, server.Id, Kind.Server);
            }
        }

        /// <summary>
        /// The item with that id and kind, or null.
        /// </summary>
        public Item GetItem(Guid id, Guid kind)
        {
            var item = SiteFolder.Current.Find(id);
            return item != null && item.FQID.Kind == kind ? item : null;
        }

        public List<Item> GetItems()
        {
            return SiteFolder.Current.Items.ToList();
        }

        public List<Item> GetItemsByKind(Guid kind)
        {
            return SiteFolder.Current.Items.Where(i => i.FQID.Kind == kind).ToList();
        }

        /// <summary>
        /// The stored options with that id (of the logged-in user, or of the site), or null.
        /// </summary>
        public XmlNode GetOptionsConfiguration(Guid id, bool userSpecific)
        {
            var path = OptionsPath(id, userSpecific);
            if (!File.Exists(path))
            {
                return null;
            }

            var document = new XmlDocument();
            document.Load(path);
            return document.DocumentElement;
        }

        public void SaveOptionsConfiguration(Guid id, bool userSpecific, XmlNode options)
        {
            var path = OptionsPath(id, userSpecific);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var document = new XmlDocument();
            document.AppendChild(document.ImportNode(options is XmlDocument d ? d.DocumentElement : options, true));
            var temp = path + ".tmp";
            document.Save(temp);
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            File.Move(temp, path);
        }

        private static string OptionsPath(Guid id, bool userSpecific)
        {
            var site = SiteFolder.Current;
            var folder = Path.Combine(site.Folder, "store", "global");
            if (userSpecific)
            {
                var user = new string((site.User ?? "").Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == '\\' ? '_' : c).ToArray());
                folder = Path.Combine(site.Folder, "store", "user", user);
            }

            return Path.Combine(folder, id + ".xml");
        }
    }

    /// <summary>
    /// The host's error type.
    /// </summary>
    public class MIPException : Exception
    {
        public MIPException(string message) : base(message)
        {
        }

        public MIPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
