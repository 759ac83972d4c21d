/*
 * Renders a generated ASP.NET page in a separate application host. It checks that WebMethods.Alert
 * and Open put window.alert and window.open scripts into the response.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Rensatix.Utilitarios;
using Xunit;

namespace Rensatix.Utilitarios.Tests
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets the test call Render across the domain boundary set up
    /// by CreateApplicationHost. Render runs the request with an empty query string and returns the
    /// response text.
    /// </summary>
    public class PageHost : MarshalByRefObject
    {
        public string Render(string page)
        {
            StringWriter writer = new StringWriter();
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, "", writer));
            return writer.ToString();
        }
    }

    public class WebMethodsTests
    {
        [Fact]
        public void PageHoldsTheAlertAndOpenScripts()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            // The hosted application loads assemblies from its bin folder, so the test's DLLs,
            // including the one holding PageHost, are copied there.
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(dir, "bin", Path.GetFileName(dll)));
            File.WriteAllText(Path.Combine(dir, "Page.aspx"), @"<%@ Page Language=""C#"" %>
<script runat=""server"">
    void Page_Load(object sender, EventArgs e)
    {
        Rensatix.Utilitarios.WebMethods metodos = new Rensatix.Utilitarios.WebMethods(this);
        metodos.Alert(""Hola \""mundo\"""");
        metodos.Open(""http://localhost/otra.aspx"");
    }
</script>
<html><body><form runat=""server""></form></body></html>");

            PageHost host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", dir);
            string html = host.Render("Page.aspx");

            // The quotes inside the alert text must arrive escaped with backslashes.
            Assert.Contains("window.alert(\"Hola \\\"mundo\\\"\");", html);
            Assert.Contains("window.open(\"http://localhost/otra.aspx\");", html);
        }
    }
}
