/*
 * Sends one message with two recipients and an attachment through Email to Python's aiosmtpd,
 * started on a free loopback port. Its Mailbox handler stores each message as a file under
 * dir/mail. The test checks the stored message, and the finally block kills the server and deletes
 * the folder whatever the outcome.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Rensatix.Utilitarios;
using Xunit;

namespace Rensatix.Utilitarios.Tests
{
    public class EmailTests
    {
        [Fact]
        public void SendMailDeliversToEveryRecipientWithTheAttachment()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string attachment = Path.Combine(dir, "adjunto.txt");
            File.WriteAllText(attachment, "contenido del adjunto");

            int port = FreePort();

            Process smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                String.Format("-m aiosmtpd -n -l 127.0.0.1:{0} -c aiosmtpd.handlers.Mailbox {1}", port, Path.Combine(dir, "mail"))) { UseShellExecute = false });
            try
            {
                WaitForPort(port);
                Email email = new Email();
                email.FromEmail = "origen@example.com";
                email.Subject = "Asunto de prueba";
                email.Body = "Cuerpo de prueba";
                email.MailTo.Add("uno@example.com");
                email.MailTo.Add("dos@example.com");
                email.Attach.Add(attachment);
                email.SmtpServer = "127.0.0.1";
                email.SmtpPort = port;
                email.UserName = "usuario";
                email.Password = "clave";
                email.SendMail();

                // Opening the attachment with FileShare.None throws IOException if SendMail still
                // holds the file open, so this empty using checks that the file was released.
                using (File.Open(attachment, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }

                // The Mailbox handler writes maildir-style, putting new messages in the new
                // subfolder. Only the first file is read, as one message is sent.
                string message = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "mail", "new"))[0]);
                Assert.Contains("uno@example.com", message);
                Assert.Contains("dos@example.com", message);
                Assert.Contains("Subject: Asunto de prueba", message);
                Assert.Contains("Cuerpo de prueba", message);
                Assert.Contains("adjunto.txt", message);
                Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(attachment)), message);
            }
            finally
            {
                smtp.Kill();
                Directory.Delete(dir, true);
            }
        }

        internal static int FreePort()
        {
            // Port 0 lets the operating system choose a free port. It is read back and released so
            // the SMTP server can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitForPort(int port)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    // Up to 101 attempts 100 ms apart, about 10 seconds in all, before the last
                    // SocketException is rethrown.
                    if (i == 100) throw;
                    Thread.Sleep(100);
                }
            }
        }
    }
}
