/*
 * Wraps the COM+ administration catalog to start, shut down and install components into COM+
 * applications, and to check whether an application, component, role, subscription or user in a
 * role exists. Each static method creates its own COMAdminCatalog, so calls share no state and
 * need no set order. The existence checks walk the catalog from the top: they populate
 * "Applications", find the first application whose Name matches, then fetch and populate a child
 * collection scoped by that object's Key, going down one level for each name given.
 */
using COMAdmin;

namespace Rensatix.Utilitarios
{
    public class ComManager
    {
        public static void StartCOMApplication(string applicationName)
        {
            COMAdminCatalog catalog = new COMAdminCatalog();
            catalog.StartApplication(applicationName);
        }

        public static void ShutDownCOMApplication(string applicationName)
        {
            COMAdminCatalog catalog = new COMAdminCatalog();
            catalog.ShutdownApplication(applicationName);
        }

        /// <summary>
        /// The two empty strings are passed as the type library and proxy-stub DLL arguments of
        /// InstallComponent, so only the DLL at path is named for installation.
        /// </summary>
        public static void CreateComponent(string applicationName, string path)
        {
            COMAdminCatalog catalog = new COMAdminCatalog();
            catalog.InstallComponent(applicationName, path, string.Empty, string.Empty);
        }

        /// <summary>
        /// Scans the applications in catalog order and stops at the first match; an empty catalog
        /// or no match leaves the result false.
        /// </summary>
        public static bool ValidateIfCOMApplicationExist(string applicationName)
        {
            bool returnStatus = false;

            COMAdminCatalog catalog = new COMAdminCatalog();

            COMAdmin.COMAdminCatalogCollection ApplObjs = catalog.GetCollection("Applications") as COMAdmin.COMAdminCatalogCollection;

            // A collection from GetCollection holds no items until Populate is called; without
            // this call the loop would see nothing and the method would always return false.
            ApplObjs.Populate();

            foreach (COMAdmin.COMAdminCatalogObject ApplObj in ApplObjs)
            {
                if (ApplObj.Name == applicationName)
                {
                    returnStatus = true;
                    break;
                }

            }
            return returnStatus;
        }

        /// <summary>
        /// Returns true only if the named application exists and one of its components has the
        /// given name; a missing application and a missing component both give false.
        /// </summary>
        public static bool ValidateIfComponentExist(string applicationName, string componentName)
        {
            bool returnStatus = false;

            COMAdminCatalog catalog = new COMAdminCatalog();

            COMAdmin.COMAdminCatalogCollection ApplObjs = catalog.GetCollection("Applications") as COMAdmin.COMAdminCatalogCollection;

            ApplObjs.Populate();

            foreach (COMAdmin.COMAdminCatalogObject ApplObj in ApplObjs)
            {
                if (ApplObj.Name == applicationName)
                {

                    // The child collection is asked for on the parent collection with ApplObj.Key,
                    // which limits it to this application's components rather than those of every
                    // application.
                    COMAdmin.COMAdminCatalogCollection CompObjs = ApplObjs.GetCollection("Components", ApplObj.Key) as COMAdmin.COMAdminCatalogCollection;



                    CompObjs.Populate();

                    foreach (COMAdmin.COMAdminCatalogObject CompObj in CompObjs)
                    {
                        if (CompObj.Name == componentName)
                        {
                            returnStatus = true;
                            break;
                        }

                    }

                    // Stops the outer scan once the first matching application has been searched,
                    // whether or not the component was found, so any later application with the
                    // same name is never looked at.
                    break;

                }

            }
            return returnStatus;
        }

        /// <summary>
        /// Same two-level walk as the component check, but over the application's Roles collection.
        /// </summary>
        public static bool ValidateIfRoleExist(string applicationName, string roleName)
        {
            bool returnStatus = false;

            COMAdminCatalog catalog = new COMAdminCatalog();

            COMAdmin.COMAdminCatalogCollection ApplObjs = catalog.GetCollection("Applications") as COMAdmin.COMAdminCatalogCollection;

            ApplObjs.Populate();

            foreach (COMAdmin.COMAdminCatalogObject ApplObj in ApplObjs)
            {
                if (ApplObj.Name == applicationName)
                {

                    COMAdmin.COMAdminCatalogCollection RoleObjs = ApplObjs.GetCollection("Roles", ApplObj.Key) as COMAdmin.COMAdminCatalogCollection;

                    RoleObjs.Populate();

                    foreach (COMAdmin.COMAdminCatalogObject RoleObj in RoleObjs)
                    {
                        if (RoleObj.Name == roleName)
                        {
                            returnStatus = true;
                            break;
                        }

                    }

                    break;

                }

            }
            return returnStatus;
        }

        public static bool ValidateIfSubscriptionExist(string applicationName, string componentName, string subscriptionName)
        {
            bool returnStatus = false;

            COMAdminCatalog catalog = new COMAdminCatalog();

            COMAdmin.COMAdminCatalogCollection ApplObjs = catalog.GetCollection("Applications") as COMAdmin.COMAdminCatalogCollection;

            ApplObjs.Populate();

            foreach (COMAdmin.COMAdminCatalogObject ApplObj in ApplObjs)
            {
                if (ApplObj.Name == applicationName)
                {

                    COMAdmin.COMAdminCatalogCollection CompObjs = ApplObjs.GetCollection("Components", ApplObj.Key) as COMAdmin.COMAdminCatalogCollection;
                    CompObjs.Populate();

                    foreach (COMAdmin.COMAdminCatalogObject CompObj in CompObjs)
                    {
                        if (CompObj.Name == componentName)
                        {
                            // Subscriptions are read per component, keyed by CompObj.Key and taken
                            // from CompObjs, the collection that holds this component.
                            COMAdmin.COMAdminCatalogCollection SubscriptionObjs = CompObjs.GetCollection("SubscriptionsForComponent", CompObj.Key) as COMAdmin.COMAdminCatalogCollection;

                            SubscriptionObjs.Populate();

                            foreach (COMAdmin.COMAdminCatalogObject SubscriptionObj in SubscriptionObjs)
                            {
                                if (SubscriptionObj.Name == subscriptionName)
                                {
                                    returnStatus = true;
                                    break;
                                }

                            }

                            break;
                        }

                    }
                    break;
                }
            }
            return returnStatus;
        }

        /// <summary>
        /// Three-level walk from application to role to the users in that role; it returns true
        /// only when all three names match along one path.
        /// </summary>
        public static bool ValidateIfUserInRoleExist(string applicationName, string roleName, string userName)
        {
            bool returnStatus = false;

            COMAdminCatalog catalog = new COMAdminCatalog();

            COMAdmin.COMAdminCatalogCollection ApplObjs = catalog.GetCollection("Applications") as COMAdmin.COMAdminCatalogCollection;

            ApplObjs.Populate();

            foreach (COMAdmin.COMAdminCatalogObject ApplObj in ApplObjs)
            {
                if (ApplObj.Name == applicationName)
                {

                    COMAdmin.COMAdminCatalogCollection RoleObjs = ApplObjs.GetCollection("Roles", ApplObj.Key) as COMAdmin.COMAdminCatalogCollection;



                    RoleObjs.Populate();

                    foreach (COMAdmin.COMAdminCatalogObject RoleObj in RoleObjs)
                    {
                        if (RoleObj.Name == roleName)
                        {

                            // The users collection is keyed by RoleObj.Key, so only members of
                            // this role in this application are checked.
                            COMAdmin.COMAdminCatalogCollection UserObjs = RoleObjs.GetCollection("UsersInRole", RoleObj.Key) as COMAdmin.COMAdminCatalogCollection;

                            UserObjs.Populate();

                            foreach (COMAdmin.COMAdminCatalogObject UserObj in UserObjs)
                            {
                                if (UserObj.Name == userName)
                                {
                                    returnStatus = true;
                                    break;
                                }

                            }

                            // Ends the role scan after the first role with the matching name,
                            // whatever the user search found.
                            break;
                        }

                    }

                    break;
                }

            }
            return returnStatus;
        }
    }
}
