// Stand-in for SQL Server and its Management Objects (SMO), as no SQL Server can be had here: only
// the members that SqlServerManager calls. The server's state is the XML file that the environment
// variable SQLSERVER_STATE_FILE names (see ServidorSql.xml); each use of Server reads it and
// connects to it, and each Create or AddToRole writes it back.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        public ServerConnection(string serverInstance)
        {
            ServerInstance = serverInstance;
        }

        public string ServerInstance { get; private set; }

        public bool LoginSecure { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    public enum LoginType
    {
        SqlLogin
    }

    public enum UserType
    {
        SqlUser
    }

    public class Server
    {
        private readonly string file = Environment.GetEnvironmentVariable("SQLSERVER_STATE_FILE");
        private readonly ServerConnection connection;

        public Server(ServerConnection serverConnection)
        {
            connection = serverConnection;
        }

        public Version Version
        {
            get { return new Version((string)Connect().Attribute("Version")); }
        }

        public SmoCollection<Database> Databases
        {
            get { return new SmoCollection<Database>(Connect().Elements("Database"), e => new Database(this, (string)e.Attribute("Name"))); }
        }

        public SmoCollection<Login> Logins
        {
            get { return new SmoCollection<Login>(Connect().Elements("Login"), e => new Login(this, (string)e.Attribute("Name"))); }
        }

        internal XElement Connect()
        {
            XElement server = XElement.Load(file);
            // The instance name must equal the file's Name exactly, so "." or "(local)" fails in
            // this stub, where SQL Server accepts them as the local instance.
            if ((string)server.Attribute("Name") != connection.ServerInstance)
                throw new InvalidOperationException("A network-related error occurred: the server was not found: " + connection.ServerInstance);
            // With LoginSecure any caller is accepted and no Windows identity is checked.
            // Otherwise the login and password must match a stored Login.
            if (!connection.LoginSecure && !server.Elements("Login").Any(l => (string)l.Attribute("Name") == connection.Login && (string)l.Attribute("Password") == connection.Password))
                throw new InvalidOperationException("Login failed for user '" + connection.Login + "'.");
            return server;
        }

        internal void Save(XElement server)
        {
            server.Save(file);
        }

        internal static XElement Find(IEnumerable<XElement> elements, string name)
        {
            // Names are compared case-sensitively in this stub, while SMO compares them by the
            // server's collation, which is case-insensitive by default.
            return elements.FirstOrDefault(e => (string)e.Attribute("Name") == name);
        }
    }

    public class SmoCollection<T> where T : class
    {
        private readonly IEnumerable<XElement> elements;
        private readonly Func<XElement, T> wrap;

        internal SmoCollection(IEnumerable<XElement> elements, Func<XElement, T> wrap)
        {
            this.elements = elements;
            this.wrap = wrap;
        }

        public T this[string name]
        {
            get
            {
                XElement element = Server.Find(elements, name);
                return element == null ? null : wrap(element);
            }
        }
    }

    public class Database
    {
        internal readonly Server Parent;
        internal readonly string Name;

        internal Database(Server server, string name)
        {
            Parent = server;
            Name = name;
        }

        public SmoCollection<User> Users
        {
            get { return new SmoCollection<User>(Find(Parent.Connect()).Elements("User"), e => new User(this, (string)e.Attribute("Name"))); }
        }

        internal XElement Find(XElement server)
        {
            return Server.Find(server.Elements("Database"), Name);
        }
    }

    public class Login
    {
        private readonly Server parent;
        private readonly string name;

        public Login(Server server, string name)
        {
            parent = server;
            this.name = name;
        }

        public LoginType LoginType { get; set; }

        public bool PasswordPolicyEnforced { get; set; }

        public bool PasswordExpirationEnabled { get; set; }

        public void Create(string password)
        {
            XElement server = parent.Connect();
            // Failures throw InvalidOperationException in this stub, while SMO reports them as
            // FailedOperationException.
            if (Server.Find(server.Elements("Login"), name) != null)
                throw new InvalidOperationException("The server principal '" + name + "' already exists.");
            server.Add(new XElement("Login", new XAttribute("Name", name), new XAttribute("Password", password), new XAttribute("LoginType", LoginType),
                new XAttribute("PasswordPolicyEnforced", PasswordPolicyEnforced), new XAttribute("PasswordExpirationEnabled", PasswordExpirationEnabled)));
            parent.Save(server);
        }
    }

    public class User
    {
        private readonly Database parent;
        private readonly string name;

        public User(Database database, string name)
        {
            parent = database;
            this.name = name;
        }

        public UserType UserType { get; set; }

        public string Login { get; set; }

        public void Create()
        {
            XElement server = parent.Parent.Connect();
            XElement database = parent.Find(server);
            if (Server.Find(database.Elements("User"), name) != null)
                throw new InvalidOperationException("User, group, or role '" + name + "' already exists in the current database.");
            if (Server.Find(server.Elements("Login"), Login) == null)
                throw new InvalidOperationException("'" + Login + "' is not a valid login or you do not have permission.");
            database.Add(new XElement("User", new XAttribute("Name", name), new XAttribute("Login", Login), new XAttribute("UserType", UserType)));
            parent.Parent.Save(server);
        }

        public void AddToRole(string role)
        {
            XElement server = parent.Parent.Connect();
            XElement database = parent.Find(server);
            if (Server.Find(database.Elements("Role"), role) == null)
                throw new InvalidOperationException("Cannot alter the role '" + role + "', because it does not exist.");
            Server.Find(database.Elements("User"), name).Add(new XElement("Role", new XAttribute("Name", role)));
            parent.Parent.Save(server);
        }

        public StringCollection EnumRoles()
        {
            StringCollection roles = new StringCollection();
            roles.AddRange(Server.Find(parent.Find(parent.Parent.Connect()).Elements("User"), name).Elements("Role").Select(r => (string)r.Attribute("Name")).ToArray());
            return roles;
        }
    }
}
