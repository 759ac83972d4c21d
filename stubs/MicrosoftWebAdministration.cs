// Stand-in for IIS's configuration API (Microsoft.Web.Administration), as IIS can't be had here:
// only the members that IISManager calls. The configuration is the XML file that the environment
// variable IIS_CONFIG_FILE names, read when a ServerManager is made and written by CommitChanges;
// a missing file is an IIS with no pools and no sites.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Only two members here, so SpecificUser has the value 1, while in
    /// Microsoft.Web.Administration it is 3.
    /// </summary>
    public enum ProcessModelIdentityType
    {
        LocalSystem,
        SpecificUser
    }

    public class ServerManager : IDisposable
    {
        private readonly string file = Environment.GetEnvironmentVariable("IIS_CONFIG_FILE");
        private readonly XElement configuration;

        public ServerManager()
        {
            configuration = File.Exists(file) ? XElement.Load(file) : new XElement("configuration", new XElement("applicationPools"), new XElement("sites"));
            ApplicationPools = new ApplicationPoolCollection(configuration.Element("applicationPools"));
            Sites = new SiteCollection(configuration.Element("sites"));
        }

        public ApplicationPoolCollection ApplicationPools { get; private set; }

        public SiteCollection Sites { get; private set; }

        public void CommitChanges()
        {
            configuration.Save(file);
        }

        public void Dispose()
        {
        }
    }

    public abstract class ConfigurationElement
    {
        protected readonly XElement element;

        protected ConfigurationElement(XElement element)
        {
            this.element = element;
        }

        protected string Get(string attribute)
        {
            return (string)element.Attribute(attribute);
        }

        protected void Set(string attribute, object value)
        {
            element.SetAttributeValue(attribute, value);
        }
    }

    public abstract class ConfigurationElementCollection<T> : ConfigurationElement where T : class
    {
        private readonly string tag;
        private readonly string key;
        private readonly Func<XElement, T> wrap;

        protected ConfigurationElementCollection(XElement element, string tag, string key, Func<XElement, T> wrap) : base(element)
        {
            this.tag = tag;
            this.key = key;
            this.wrap = wrap;
        }

        public T this[string name]
        {
            get
            {
                XElement item = element.Elements(tag).FirstOrDefault(e => (string)e.Attribute(key) == name);
                return item == null ? null : wrap(item);
            }
        }

        protected T AddElement(params object[] content)
        {
            XElement item = new XElement(tag, content);
            element.Add(item);
            return wrap(item);
        }
    }

    public class ApplicationPoolCollection : ConfigurationElementCollection<ApplicationPool>
    {
        internal ApplicationPoolCollection(XElement element) : base(element, "add", "name", e => new ApplicationPool(e))
        {
        }

        /// <summary>
        /// In this stub a second pool with the same name is simply appended, whereas IIS rejects a
        /// duplicate name.
        /// </summary>
        public ApplicationPool Add(string name)
        {
            return AddElement(new XAttribute("name", name), new XElement("processModel"));
        }
    }

    public class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XElement element) : base(element)
        {
            ProcessModel = new ApplicationPoolProcessModel(element.Element("processModel"));
        }

        public string ManagedRuntimeVersion
        {
            get { return Get("managedRuntimeVersion"); }
            set { Set("managedRuntimeVersion", value); }
        }

        public bool AutoStart
        {
            // A pool without the attribute reads false in this stub, while IIS's default for
            // autoStart is true.
            get { return Get("autoStart") == "true"; }
            set { Set("autoStart", value); }
        }

        public ApplicationPoolProcessModel ProcessModel { get; private set; }
    }

    public class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(XElement element) : base(element)
        {
        }

        public ProcessModelIdentityType IdentityType
        {
            get { return (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), Get("identityType")); }
            set { Set("identityType", value); }
        }

        public string UserName
        {
            get { return Get("userName"); }
            set { Set("userName", value); }
        }

        public string Password
        {
            get { return Get("password"); }
            set { Set("password", value); }
        }
    }

    public class SiteCollection : ConfigurationElementCollection<Site>
    {
        internal SiteCollection(XElement element) : base(element, "site", "name", e => new Site(e))
        {
        }

        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            return AddElement(new XAttribute("name", name),
                new XElement("binding", new XAttribute("protocol", bindingProtocol), new XAttribute("bindingInformation", bindingInformation)),
                new XElement("application", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath)));
        }
    }

    public class Site : ConfigurationElement
    {
        internal Site(XElement element) : base(element)
        {
            Applications = new ApplicationCollection(element);
        }

        public ApplicationCollection Applications { get; private set; }
    }

    public class ApplicationCollection : ConfigurationElementCollection<Application>
    {
        internal ApplicationCollection(XElement element) : base(element, "application", "path", e => new Application(e))
        {
        }

        public Application Add(string path, string physicalPath)
        {
            return AddElement(new XAttribute("path", path), new XAttribute("physicalPath", physicalPath));
        }
    }

    public class Application : ConfigurationElement
    {
        internal Application(XElement element) : base(element)
        {
        }

        public string ApplicationPoolName
        {
            // An application with no applicationPool attribute gives null in this stub, while IIS
            // returns the default pool it inherits.
            get { return Get("applicationPool"); }
            set { Set("applicationPool", value); }
        }
    }
}
