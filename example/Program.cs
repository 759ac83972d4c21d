/*
 * Runs the utility library's helpers one after another against local services and prints each
 * result: text encryption, an SMTP send, stored parameters, SQL Server logins and users, COM+
 * applications, IIS pools, sites and applications, a WCF call and an ASP.NET page. args[0] is the
 * SMTP port and args[1] the WCF port. With fewer than two arguments the run ends with
 * IndexOutOfRangeException at the first use of a missing one. Nothing is caught, so any exception
 * ends the run. Later sections use objects made earlier: SetApplicationPool names the pool, site
 * and application created just before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Web;
using System.Web.Hosting;
using Rensatix.Utilitarios;

namespace Example
{
    /// <summary>
    /// The contract that both ServiceHost and ChannelFactory in Main are built from, so its one
    /// operation has the same shape on both ends of the call.
    /// </summary>
    [ServiceContract]
    public interface ISaludo
    {
        [OperationContract]
        string Saludar(string nombre);
    }

    public class Saludo : ISaludo
    {
        public string Saludar(string nombre)
        {
            // A null nombre concatenates as empty and gives "Hola ". Main's call with "WCF"
            // returns "Hola WCF".
            return "Hola " + nombre;
        }
    }

    /// <summary>
    /// Derives from MarshalByRefObject because CreateApplicationHost builds it in a new ASP.NET
    /// application domain and Main holds only a proxy to it, so Render runs inside that domain.
    /// </summary>
    public class PageHost : MarshalByRefObject
    {
        public string Render(string page)
        {
            StringWriter writer = new StringWriter();
            // SimpleWorkerRequest takes the page path relative to the application root, an empty
            // query string and the writer that receives the response, so the whole rendered output
            // ends up in writer.
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, "", writer));
            return writer.ToString();
        }
    }

    public class Program
    {
        // Uso: Example.exe <puerto SMTP en 127.0.0.1> <puerto libre para WCF>
        public static void Main(string[] args)
        {
            Crypt crypt = new Crypt();
            string cifrado = crypt.EncryptString("texto de ejemplo");
            Console.WriteLine("EncryptString: " + cifrado);
            Console.WriteLine("DecryptString: " + crypt.DecryptString(cifrado));
            // The tests expect an empty string for text that EncryptString did not produce, and
            // the quotes make such an empty result visible.
            Console.WriteLine("DecryptString of foreign text: \"" + crypt.DecryptString("ajeno") + "\"");

            string adjunto = Path.Combine(Path.GetTempPath(), "ejemplo-adjunto.txt");
            File.WriteAllText(adjunto, "adjunto de ejemplo");
            Email email = new Email();
            email.FromEmail = "ejemplo@example.com";
            email.Subject = "Correo de ejemplo";
            email.Body = "<b>Hola</b>";
            email.IsBodyHtml = true;
            email.MailTo.Add("uno@example.com");
            email.MailTo.Add("dos@example.com");
            email.Attach.Add(adjunto);
            email.SmtpServer = "127.0.0.1";
            // int.Parse throws FormatException if the port argument is not a number.
            email.SmtpPort = int.Parse(args[0]);
            email.UserName = "usuario";
            email.Password = "clave";
            email.SendMail();
            Console.WriteLine("SendMail: sent to 127.0.0.1:" + args[0]);

            ObtieneParametros parametros = new ObtieneParametros();
            parametros.AddValueKeyRegedit("EjemploPlano", "valor plano", false);
            parametros.AddValueKeyRegedit("EjemploCifrado", "valor secreto", true);
            Console.WriteLine("GetValueKeyRegedit plain: " + parametros.GetValueKeyRegedit("EjemploPlano", false));
            Console.WriteLine("GetValueKeyRegedit decrypted: " + parametros.GetValueKeyRegedit("EjemploCifrado", true));
            Console.WriteLine("GetValueKeyRegedit missing: \"" + parametros.GetValueKeyRegedit("EjemploFalta", false) + "\"");
            foreach (KeyValuePair<string, object> par in parametros.GetRegistrySubKeys())
                Console.WriteLine("GetRegistrySubKeys: " + par.Key + " = " + par.Value);

            SqlServerManager sql = new SqlServerManager(false, "localhost", "sa", "Rensatix.2026");
            Console.WriteLine("ValidateConnection sa: " + sql.ValidateConnection());
            Console.WriteLine("ValidateConnection trusted: " + new SqlServerManager(true, "localhost", null, null).ValidateConnection());
            // Each create below sits between the same check done twice. A second run skips what
            // already exists, and the printed value shows whether the create took effect.
            if (!sql.ValidateIfLoginExist("rensatix"))
                sql.CreateLogin("rensatix", "Clave.2026");
            Console.WriteLine("ValidateIfLoginExist rensatix: " + sql.ValidateIfLoginExist("rensatix"));
            Console.WriteLine("ValidateIfDbExist Rensatix: " + sql.ValidateIfDbExist("Rensatix"));
            if (!sql.ValidateIfUserExist("Rensatix", "rensatix"))
                sql.CreateUser("Rensatix", "rensatix");
            Console.WriteLine("ValidateIfUserExist rensatix: " + sql.ValidateIfUserExist("Rensatix", "rensatix"));
            if (!sql.ValidateIfUserHasRole("Rensatix", "rensatix", "db_datareader"))
                sql.AddRoleToUser("Rensatix", "rensatix", "db_datareader");
            Console.WriteLine("ValidateIfUserHasRole db_datareader: " + sql.ValidateIfUserHasRole("Rensatix", "rensatix", "db_datareader"));

            ComManager.StartCOMApplication("Rensatix.Ventas");
            Console.WriteLine("StartCOMApplication: Rensatix.Ventas started");
            ComManager.ShutDownCOMApplication("Rensatix.Cobranza");
            Console.WriteLine("ShutDownCOMApplication: Rensatix.Cobranza shut down");
            // The component is the library's own DLL from the executable's folder. The name
            // checked on the next line is that file's name without its extension.
            ComManager.CreateComponent("Rensatix.Ventas", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rensatix.Utilitarios.dll"));
            Console.WriteLine("ValidateIfComponentExist Rensatix.Utilitarios: " + ComManager.ValidateIfComponentExist("Rensatix.Ventas", "Rensatix.Utilitarios"));
            Console.WriteLine("ValidateIfCOMApplicationExist Rensatix.Ventas: " + ComManager.ValidateIfCOMApplicationExist("Rensatix.Ventas"));
            Console.WriteLine("ValidateIfRoleExist Operadores: " + ComManager.ValidateIfRoleExist("Rensatix.Ventas", "Operadores"));
            Console.WriteLine("ValidateIfUserInRoleExist RENSATIX\\operador: " + ComManager.ValidateIfUserInRoleExist("Rensatix.Ventas", "Operadores", "RENSATIX\\operador"));
            Console.WriteLine("ValidateIfSubscriptionExist AvisoFactura: " + ComManager.ValidateIfSubscriptionExist("Rensatix.Ventas", "Rensatix.Ventas.Facturas", "AvisoFactura"));

            IISManager.CreateApplicationPool("RensatixPool", "v4.0", IISManager.ApplicationPoolIdentity.SpecificUser, "RENSATIX\\servicio", "clave");
            Console.WriteLine("ValidateIfApplicationPoolExist RensatixPool: " + IISManager.ValidateIfApplicationPoolExist("RensatixPool"));
            IISManager.CreateSite("Rensatix", Path.GetTempPath());
            Console.WriteLine("ValidateIfSiteExist Rensatix: " + IISManager.ValidateIfSiteExist("Rensatix"));
            IISManager.CreateWebApplication("Rensatix", "Ventas", Path.GetTempPath());
            Console.WriteLine("ValidateIfApplicationExist Ventas: " + IISManager.ValidateIfApplicationExist("Rensatix", "Ventas"));
            // This needs the pool, site and application made above. The tests show that an unknown
            // pool name leaves the current setting unchanged.
            IISManager.SetApplicationPool("Rensatix", "Ventas", "RensatixPool");
            Console.WriteLine("GetApplicationPoolForWebApplication Ventas: " + IISManager.GetApplicationPoolForWebApplication("Rensatix", "Ventas"));

            Uri direccion = new Uri("http://127.0.0.1:" + args[1] + "/Saludo");
            ServiceHost servicio = new ServiceHost(typeof(Saludo));
            // Service and client use the same WcfUtil binding, because both ends of a WCF call
            // must agree on binding settings.
            servicio.AddServiceEndpoint(typeof(ISaludo), WcfUtil.wSHttpBinding, direccion);
            // The host must be open before the client channel calls it. The client is closed first
            // and the host last.
            servicio.Open();
            ChannelFactory<ISaludo> cliente = new ChannelFactory<ISaludo>(WcfUtil.wSHttpBinding, new EndpointAddress(direccion));
            Console.WriteLine("WcfUtil.wSHttpBinding: " + cliente.CreateChannel().Saludar("WCF"));
            cliente.Close();
            servicio.Close();

            // A new site folder with a GUID name under the temp directory, so separate runs never
            // share a folder.
            string sitio = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(sitio, "bin"));
            // Every file of the executable's folder goes into bin, because the new application
            // domain loads PageHost's assembly from the site's bin folder.
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.*"))
                File.Copy(dll, Path.Combine(sitio, "bin", Path.GetFileName(dll)));
            // The page is moved to the site root, where the request path "Pagina.aspx" is
            // resolved. File.Move throws if the page was not among the copied files.
            File.Move(Path.Combine(sitio, "bin", "Pagina.aspx"), Path.Combine(sitio, "Pagina.aspx"));
            PageHost host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", sitio);
            foreach (string linea in host.Render("Pagina.aspx").Split('\n'))
                if (linea.Contains("window."))
                    Console.WriteLine("WebMethods: " + linea.Trim());
        }
    }
}
