/*
 * Tests IISManager against the IIS stub. Each test's constructor points IIS_CONFIG_FILE at a new
 * XML file that does not exist yet, so every test starts with no pools and no sites and then
 * inspects what IISManager wrote.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Rensatix.Utilitarios;
using Xunit;

namespace Rensatix.Utilitarios.Tests
{
    public class IISManagerTests
    {
        private readonly string configuration = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

        public IISManagerTests()
        {
            Environment.SetEnvironmentVariable("IIS_CONFIG_FILE", configuration);
        }

        [Fact]
        public void CreatedPoolIsFoundWithItsUser()
        {
            // The file does not exist yet, so no pool can be found before the create.
            Assert.False(IISManager.ValidateIfApplicationPoolExist("Ventas"));
            IISManager.CreateApplicationPool("Ventas", "v4.0", IISManager.ApplicationPoolIdentity.SpecificUser, "ana", "clave");

            Assert.True(IISManager.ValidateIfApplicationPoolExist("Ventas"));
            // The processModel element of the only pool, where the stub stores the identity type
            // and user name.
            XElement processModel = XElement.Load(configuration).Element("applicationPools").Element("add").Element("processModel");
            Assert.Equal("SpecificUser", (string)processModel.Attribute("identityType"));
            Assert.Equal("ana", (string)processModel.Attribute("userName"));
        }

        [Fact]
        public void CreatedSiteIsFound()
        {
            IISManager.CreateSite("Sitio", "/var/www/sitio");

            Assert.True(IISManager.ValidateIfSiteExist("Sitio"));
            Assert.False(IISManager.ValidateIfSiteExist("Otro"));
        }

        [Fact]
        public void WebApplicationIsFoundOnlyInItsSite()
        {
            IISManager.CreateSite("Sitio", "/var/www/sitio");
            IISManager.CreateWebApplication("Sitio", "Facturas", "/var/www/facturas");
            // Site Otro was never created, and the test expects no application to be found under
            // it afterwards.
            IISManager.CreateWebApplication("Otro", "Facturas", "/var/www/facturas");

            Assert.True(IISManager.ValidateIfApplicationExist("Sitio", "Facturas"));
            Assert.False(IISManager.ValidateIfApplicationExist("Otro", "Facturas"));
        }

        [Fact]
        public void ApplicationPoolIsSetAndAnUnknownOneLeavesIt()
        {
            IISManager.CreateSite("Sitio", "/var/www/sitio");
            IISManager.CreateWebApplication("Sitio", "Facturas", "/var/www/facturas");
            IISManager.CreateApplicationPool("Ventas", "v4.0", IISManager.ApplicationPoolIdentity.LocalSystem, null, null);

            IISManager.SetApplicationPool("Sitio", "Facturas", "Ventas");
            // The unknown pool name must not replace Ventas, as the assertion below checks.
            IISManager.SetApplicationPool("Sitio", "Facturas", "Desconocido");

            Assert.Equal("Ventas", IISManager.GetApplicationPoolForWebApplication("Sitio", "Facturas"));
        }
    }
}
