/*
 * Manages SQL Server logins, database users and role membership through SMO. The constructor
 * builds a single connection using either Windows authentication or a SQL login, and every method
 * works through the resulting Server object. SMO connects lazily, so a bad server name or bad
 * credentials only surface on first use, and ValidateConnection exists to trigger that early.
 * Setup should follow the order login, user, role, because each step looks up the one before it.
 */
using System;

using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace Rensatix.Utilitarios
{
    public class SqlServerManager
    {
        /// <summary>
        /// These public fields only echo the constructor arguments; changing them later does not
        /// affect the connection already built.
        /// </summary>
        public bool TrustedConnection = false;
        public string ServerName = null;
        public string UserName = null;
        public string Password = null;
        private ServerConnection Connection = null;
        private Server SqlServer = null;

        public SqlServerManager(bool trustedConnection, string server, string username, string password)
        {
            TrustedConnection = trustedConnection;
            ServerName = server;
            UserName = username;
            Password = password;

            Connection = new ServerConnection(server);
            // With a trusted connection the process's Windows identity is used, and the user name
            // and password are ignored.
            Connection.LoginSecure = trustedConnection;
            if (!trustedConnection)
            {
                Connection.Login = username;
                Connection.Password = password;
            }

            SqlServer = new Server(Connection);
        }

        public void CreateLogin(string loginUsername, string loginPassword)
        {
            Login sqlLogin = new Login(SqlServer, loginUsername);
            sqlLogin.LoginType = LoginType.SqlLogin;
            // The password is not checked against Windows password policy and never expires.
            sqlLogin.PasswordPolicyEnforced = false;
            sqlLogin.PasswordExpirationEnabled = false;

            // Throws if the server rejects the login, for example when it already exists.
            sqlLogin.Create(loginPassword);
        }

        /// <summary>
        /// Nothing happens if the database is missing.
        /// </summary>
        public void CreateUser(string dbName, string loginUsername)
        {
            Database db = SqlServer.Databases[dbName];
            if (db != null)
            {
                User dbUser = new User(db, loginUsername);
                // The database user is named after the login and mapped to it.
                dbUser.UserType = UserType.SqlUser;
                dbUser.Login = loginUsername;

                dbUser.Create();
            }
        }

        public void AddRoleToUser(string dbName, string loginUsername, string role)
        {
            Database db = SqlServer.Databases[dbName];
            if (db != null)
            {
                User dbUser = db.Users[loginUsername];
                if (dbUser != null)
                {
                    // The role name is passed as given, for example "db_datareader".
                    dbUser.AddToRole(role);
                }
            }
        }

        public bool ValidateConnection()
        {
            bool connectionOk = true;
            try
            {
                // Reading Version forces SMO to open the connection; any connection failure
                // surfaces here as an exception.
                var v = SqlServer.Version;
            }
            catch
            {
                connectionOk = false;
            }
            return connectionOk;
        }

        public bool ValidateIfDbExist(string dbName)
        {
            return null != SqlServer.Databases[dbName];
        }

        public bool ValidateIfLoginExist(string loginUsername)
        {
            return null != SqlServer.Logins[loginUsername];
        }

        public bool ValidateIfUserExist(string dbName, string loginUsername)
        {
            bool existe = false;
            Database db = SqlServer.Databases[dbName];
            if (db != null)
            {
                existe = null != db.Users[loginUsername];
            }
            return existe;
        }

        public bool ValidateIfUserHasRole(string dbName, string loginUsername, string role)
        {
            bool esta = false;
            Database db = SqlServer.Databases[dbName];
            if (db != null)
            {
                User dbUser = db.Users[loginUsername];
                if (dbUser != null)
                {
                    var lstRoles = dbUser.EnumRoles();
                    if (lstRoles != null)
                    {
                        foreach (var rol in lstRoles)
                        {
                            // The comparison is case-sensitive, so "DB_DATAREADER" does not match
                            // "db_datareader".
                            if (role == rol)
                            {
                                esta = true;
                                break;
                            }
                        }
                    }
                }
            }
            return esta;
        }
    }
}
