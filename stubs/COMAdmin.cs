// Stand-in for the COM+ administration library of Windows (COMAdmin), which has no COM to run on
// here: only the members that ComManager calls. The catalog is the XML file that the environment
// variable COMADMIN_CATALOG_FILE names (see CatalogoCom.xml).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace COMAdmin
{
    public class COMAdminCatalog
    {
        private readonly string file = Environment.GetEnvironmentVariable("COMADMIN_CATALOG_FILE");

        public object GetCollection(string bstrCollName)
        {
            return new COMAdminCatalogCollection(bstrCollName, () => XDocument.Load(file).Root);
        }

        /// <summary>
        /// Only the Name attribute is matched, so an AppID throws COMException in this stub,
        /// whereas COMAdmin accepts an AppID or a name. Starting only records a Running attribute.
        /// </summary>
        public void StartApplication(string bstrAppIdOrName)
        {
            SetRunning(bstrAppIdOrName, true);
        }

        public void ShutdownApplication(string bstrAppIdOrName)
        {
            SetRunning(bstrAppIdOrName, false);
        }

        /// <summary>
        /// In this stub bstrTLB and bstrPSDLL are ignored and one Component named after the DLL's
        /// file name is added. COMAdmin instead registers each class in the DLL under its ProgID.
        /// </summary>
        public void InstallComponent(string bstrApplIdOrName, string bstrDLL, string bstrTLB, string bstrPSDLL)
        {
            XDocument catalog = XDocument.Load(file);
            XElement application = FindApplication(catalog, bstrApplIdOrName);
            if (!File.Exists(bstrDLL))
                throw new COMException("The component file does not exist: " + bstrDLL);
            application.Add(new XElement("Component", new XAttribute("Name", Path.GetFileNameWithoutExtension(bstrDLL))));
            catalog.Save(file);
        }

        private void SetRunning(string applicationName, bool running)
        {
            XDocument catalog = XDocument.Load(file);
            FindApplication(catalog, applicationName).SetAttributeValue("Running", running);
            catalog.Save(file);
        }

        private static XElement FindApplication(XDocument catalog, string applicationName)
        {
            XElement application = catalog.Root.Elements("Application").FirstOrDefault(a => (string)a.Attribute("Name") == applicationName);
            if (application == null)
                throw new COMException("The application is not in the catalog: " + applicationName);
            return application;
        }
    }

    public class COMAdminCatalogCollection : IEnumerable
    {
        // The element of the catalog file that holds each object of a collection
        private static readonly Dictionary<string, string> Elements = new Dictionary<string, string>
        {
            { "Applications", "Application" },
            { "Components", "Component" },
            { "SubscriptionsForComponent", "Subscription" },
            { "Roles", "Role" },
            { "UsersInRole", "User" }
        };

        private readonly string name;
        private readonly Func<XElement> parent;
        private List<COMAdminCatalogObject> items = new List<COMAdminCatalogObject>();

        internal COMAdminCatalogCollection(string name, Func<XElement> parent)
        {
            this.name = name;
            this.parent = parent;
        }

        public void Populate()
        {
            items = parent().Elements(Elements[name]).Select(e => new COMAdminCatalogObject(e)).ToList();
        }

        public object GetCollection(string bstrCollName, object varObjectKey)
        {
            return new COMAdminCatalogCollection(bstrCollName, () => (XElement)varObjectKey);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class COMAdminCatalogObject
    {
        internal COMAdminCatalogObject(XElement element)
        {
            Name = (string)element.Attribute("Name");
            Key = element;
        }

        public string Name { get; private set; }

        public object Key { get; private set; }
    }
}
