/*
 * Tests ComManager against the COMAdmin stub, whose catalog is a temporary XML file that each
 * test's constructor writes and names in COMADMIN_CATALOG_FILE. xUnit makes a new instance for
 * each test, so every test starts from the same one-application catalog and cannot see changes
 * from another test.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Rensatix.Utilitarios;
using Xunit;

namespace Rensatix.Utilitarios.Tests
{
    public class ComManagerTests
    {
        private readonly string catalog = Path.GetTempFileName();

        public ComManagerTests()
        {
            // One application, Ventas, holds component Facturas with subscription Aviso and role
            // Operadores with user ana. The negative cases use names that are absent from this
            // tree.
            File.WriteAllText(catalog, @"<Catalog>
  <Application Name=""Ventas"">
    <Component Name=""Facturas""><Subscription Name=""Aviso"" /></Component>
    <Role Name=""Operadores""><User Name=""ana"" /></Role>
  </Application>
</Catalog>");
            Environment.SetEnvironmentVariable("COMADMIN_CATALOG_FILE", catalog);
        }

        private string Running()
        {
            // Reads the Running attribute that the stub writes as "true" or "false". It is null
            // before any start or shutdown.
            return (string)XDocument.Load(catalog).Root.Element("Application").Attribute("Running");
        }

        [Fact]
        public void StartsAndShutsDownAnApplicationAndRefusesAnUnknownOne()
        {
            ComManager.StartCOMApplication("Ventas");
            Assert.Equal("true", Running());
            ComManager.ShutDownCOMApplication("Ventas");
            Assert.Equal("false", Running());
            Assert.Throws<COMException>(() => ComManager.StartCOMApplication("Compras"));
        }

        [Fact]
        public void InstalledComponentIsFound()
        {
            string dll = Path.Combine(Path.GetTempPath(), "Clientes.dll");
            // An empty file is enough: the stub only checks that the DLL exists and names the
            // component Clientes after its file name.
            File.WriteAllText(dll, "");

            Assert.False(ComManager.ValidateIfComponentExist("Ventas", "Clientes"));
            ComManager.CreateComponent("Ventas", dll);
            Assert.True(ComManager.ValidateIfComponentExist("Ventas", "Clientes"));
            Assert.False(ComManager.ValidateIfComponentExist("Compras", "Clientes"));
        }

        [Fact]
        public void ApplicationIsFoundByItsExactName()
        {
            Assert.True(ComManager.ValidateIfCOMApplicationExist("Ventas"));
            // Lower-case "ventas" is not found, because names are compared exactly.
            Assert.False(ComManager.ValidateIfCOMApplicationExist("ventas"));
        }

        [Fact]
        public void RoleUserAndSubscriptionAreFoundOnlyUnderTheirParents()
        {
            Assert.True(ComManager.ValidateIfRoleExist("Ventas", "Operadores"));
            Assert.False(ComManager.ValidateIfRoleExist("Compras", "Operadores"));
            Assert.True(ComManager.ValidateIfUserInRoleExist("Ventas", "Operadores", "ana"));
            Assert.False(ComManager.ValidateIfUserInRoleExist("Ventas", "Auditores", "ana"));
            Assert.True(ComManager.ValidateIfSubscriptionExist("Ventas", "Facturas", "Aviso"));
            Assert.False(ComManager.ValidateIfSubscriptionExist("Ventas", "Clientes", "Aviso"));
        }
    }
}
