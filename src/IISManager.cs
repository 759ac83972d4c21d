/*
 * Reads and changes IIS configuration through Microsoft.Web.Administration. Each method opens its
 * own ServerManager and disposes it before returning, so no state is shared between calls. The
 * create and assign methods do nothing, and raise no error, when the target already exists or a
 * parent is missing. SetApplicationPool only assigns a pool that already exists, so callers should
 * create the pool and the site or application first.
 */
using System;
using Microsoft.Web.Administration;

namespace Rensatix.Utilitarios
{
    public class IISManager
    {
        /// <summary>
        /// Chooses the worker-process identity in CreateApplicationPool; only SpecificUser uses the
        /// user name and password.
        /// </summary>
        public enum ApplicationPoolIdentity
        {
            LocalSystem,
            SpecificUser
        }

        public static bool ValidateIfApplicationPoolExist(string applicationPoolName)
        {
            bool exist = false;

            using (ServerManager serverManager = new ServerManager())
            {
                // The collection indexer returns null for an unknown name rather than throwing.
                exist = null != serverManager.ApplicationPools[applicationPoolName];
            }

            return exist;
        }

        public static bool ValidateIfSiteExist(string siteName)
        {
            bool exist = false;

            using (ServerManager serverManager = new ServerManager())
            {
                exist = null != serverManager.Sites[siteName];
            }

            return exist;
        }

        public static bool ValidateIfApplicationExist(string siteName, string applicationName)
        {
            bool exist = false;

            ServerManager serverManager = new ServerManager();
            try
            {
                Site site = serverManager.Sites[siteName];
                if (site != null)
                {
                    // Applications are keyed by virtual path, so "Billing" is looked up as
                    // "/Billing", and an empty name gives "/", the site's root application.
                    exist = null != site.Applications[String.Format("/{0}", applicationName)];
                }
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }

            return exist;
        }

        /// <summary>
        /// An existing pool with this name is left untouched, so its runtime version and identity
        /// are not updated.
        /// </summary>
        public static void CreateApplicationPool(string applicationPoolName, string frameworkVersion, ApplicationPoolIdentity identityType, string userName, string password)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                if (null == serverManager.ApplicationPools[applicationPoolName])
                {
                    var newAppPool = serverManager.ApplicationPools.Add(applicationPoolName);
                    // The runtime version is stored as given, without checking it against
                    // installed framework versions.
                    newAppPool.ManagedRuntimeVersion = frameworkVersion;

                    if (identityType == ApplicationPoolIdentity.LocalSystem)
                    {
                        newAppPool.ProcessModel.IdentityType = ProcessModelIdentityType.LocalSystem;
                    }
                    else if (identityType == ApplicationPoolIdentity.SpecificUser)
                    {
                        newAppPool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
                        newAppPool.ProcessModel.UserName = userName;
                        newAppPool.ProcessModel.Password = password;
                    }

                    newAppPool.AutoStart = true;

                    // Nothing reaches the IIS configuration until CommitChanges; without it the
                    // new pool would be discarded when the ServerManager is disposed.
                    serverManager.CommitChanges();
                }
            }
        }

        /// <summary>
        /// The path argument becomes the application's physical directory; the application is added
        /// only when the site exists and the virtual path is free.
        /// </summary>
        public static void CreateWebApplication(string siteName, string applicationName, string path)
        {
            ServerManager serverManager = new ServerManager();
            try
            {
                if (null != serverManager.Sites[siteName])
                {
                    if (null == serverManager.Sites[siteName].Applications[String.Format("/{0}", applicationName)])
                    {
                        serverManager.Sites[siteName].Applications.Add(String.Format("/{0}", applicationName), path);
                        serverManager.CommitChanges();
                    }
                }
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }
        }
        
        public static void CreateSite(string siteName, string path)
        {
            ServerManager serverManager = new ServerManager();
            try
            {
                var sites = serverManager.Sites;
                if (null == sites[siteName])
                {
                    // The binding "*:80:" listens on all IP addresses on port 80 with no host
                    // name.
                    sites.Add(siteName, "http", "*:80:", path);
                    serverManager.CommitChanges();
                }
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }
        }

        /// <summary>
        /// All three lookups must succeed before the application's pool name is changed and
        /// committed.
        /// </summary>
        public static void SetApplicationPool(string siteName, string applicationName, string applicationPoolName)
        {
            ServerManager serverManager = new ServerManager();
            try
            {
                if (null != serverManager.ApplicationPools[applicationPoolName])
                {
                    if (null != serverManager.Sites[siteName])
                    {
                        if (null != serverManager.Sites[siteName].Applications[String.Format("/{0}", applicationName)])
                        {
                            serverManager.Sites[siteName].Applications[String.Format("/{0}", applicationName)].ApplicationPoolName = applicationPoolName;
                            serverManager.CommitChanges();
                        }
                    }
                }
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }
        }

        /// <summary>
        /// Returns an empty string when the site or application is not found.
        /// </summary>
        public static string GetApplicationPoolForWebApplication(string siteName, string applicationName)
        {
            string appPoolName = String.Empty;

            ServerManager serverManager = new ServerManager();
            try
            {
                if (null != serverManager.Sites[siteName])
                {
                    if (null != serverManager.Sites[siteName].Applications[String.Format("/{0}", applicationName)])
                    {
                        appPoolName = serverManager.Sites[siteName].Applications[String.Format("/{0}", applicationName)].ApplicationPoolName;
                    }
                }
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }

            return appPoolName;
        }
    }
}
