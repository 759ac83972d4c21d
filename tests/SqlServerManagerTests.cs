/*
 * Tests SqlServerManager against a server described by an XML state file. The constructor writes a
 * server named servidor with two logins and a Ventas database holding two roles. Each test then
 * creates logins, users or role grants and checks them through the manager's Validate methods.
 */
using System;
using System.IO;
using Rensatix.Utilitarios;
using Xunit;

namespace Rensatix.Utilitarios.Tests
{
    public class SqlServerManagerTests
    {
        private readonly SqlServerManager manager;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts from a freshly written
        /// state file.
        /// </summary>
        public SqlServerManagerTests()
        {
            string state = Path.GetTempFileName();
            File.WriteAllText(state, @"<Server Name=""servidor"" Version=""15.0.2000.5"">
  <Login Name=""sa"" Password=""clave"" />
  <Login Name=""ana"" Password=""x"" />
  <Database Name=""Ventas""><Role Name=""db_datareader"" /><Role Name=""db_owner"" /></Database>
</Server>");
            // The variable is set before the manager is constructed, since the tests expect the
            // manager to find its state through it.
            Environment.SetEnvironmentVariable("SQLSERVER_STATE_FILE", state);
            manager = new SqlServerManager(false, "servidor", "sa", "clave");
        }

        [Fact]
        public void ConnectionIsLetInOnlyWithTheRightServerAndPassword()
        {
            Assert.True(manager.ValidateConnection());
            // With the flag set to true, a null login and password still connect and only the
            // server name must match.
            Assert.True(new SqlServerManager(true, "servidor", null, null).ValidateConnection());
            Assert.False(new SqlServerManager(false, "servidor", "sa", "otra").ValidateConnection());
            Assert.False(new SqlServerManager(true, "otro", null, null).ValidateConnection());
        }

        [Fact]
        public void CreatedLoginExists()
        {
            Assert.False(manager.ValidateIfLoginExist("luis"));
            manager.CreateLogin("luis", "secreto");
            Assert.True(manager.ValidateIfLoginExist("luis"));
            Assert.True(new SqlServerManager(false, "servidor", "luis", "secreto").ValidateConnection());
        }

        [Fact]
        public void CreatedUserExistsInItsDatabase()
        {
            Assert.True(manager.ValidateIfDbExist("Ventas"));
            Assert.False(manager.ValidateIfDbExist("Compras"));

            manager.CreateUser("Ventas", "ana");
            Assert.True(manager.ValidateIfUserExist("Ventas", "ana"));
            Assert.False(manager.ValidateIfUserExist("Compras", "ana"));
        }

        [Fact]
        public void AddedRoleIsFoundAndAnotherIsNot()
        {
            // The user is created again because this test's state file is new and holds no user
            // from the previous test.
            manager.CreateUser("Ventas", "ana");
            manager.AddRoleToUser("Ventas", "ana", "db_datareader");

            Assert.True(manager.ValidateIfUserHasRole("Ventas", "ana", "db_datareader"));
            // db_owner exists in Ventas but was never granted to ana.
            Assert.False(manager.ValidateIfUserHasRole("Ventas", "ana", "db_owner"));
        }
    }
}
