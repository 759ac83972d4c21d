using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace Rensatix.Utilitarios
{
    /// <summary>
    /// Holds the settings for one message. Set FromEmail, SmtpServer and at least one MailTo entry
    /// before calling SendMail.
    /// </summary>
    public class Email
    {
        public string FromEmail
        {
            get;
            set;
        }

        public string Subject
        {
            get;
            set;
        }

        public string Body
        {
            get;
            set;
        }

        public string SmtpServer
        {
            get;
            set;
        }

        public string UserName
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string Domain
        {
            get;
            set;
        }

        public List<string> Attach
        {
            get;
            set;
        }

        public List<string> MailTo
        {
            get;
            set;
        }

        public bool IsBodyHtml
        {
            get;
            set;
        }

        public bool IsSend
        {
            get;
            set;
        }

        public int SmtpPort
        {
            get;
            set;
        }

        public Email()
        {
            Attach = new List<string>();
            MailTo = new List<string>();
            IsBodyHtml = false;
            IsSend = false;
            // The default port is 25. Credentials are still attached even when UserName stays
            // null.
            SmtpPort = 25;
        }

        /// <summary>
        /// Errors from parsing an address, opening an attachment or sending are not caught and
        /// reach the caller. The finally block still disposes the attachments, which releases their
        /// file handles.
        /// </summary>
        public void SendMail()
        {
            MailMessage email = new MailMessage();
            SmtpClient smtp = new SmtpClient();
            NetworkCredential cred = new NetworkCredential();

            try
            {
                //Creamos el e-mail
                email.From = new MailAddress(FromEmail);
                email.Subject = Subject;
                email.Body = Body;
                email.IsBodyHtml = IsBodyHtml;
                // Every message is sent with high priority.
                email.Priority = MailPriority.High;            
                        
                //Agregamos las cuentas a las que queremos enviarlo
                foreach (string mail in MailTo)
                {
                    // Each entry may hold several comma-separated addresses. A malformed address
                    // throws before anything is sent.
                    email.To.Add(mail);
                }

                //Agregamos los archivos adjuntos
                foreach (string file in Attach)
                {
                    // The file is opened by path at this point, so a missing file aborts the send.
                    email.Attachments.Add(new Attachment(file));
                }
            
                //Configuramos lo referente a las credenciales en caso de utilizarse un servidor de SMTP
                cred.Domain = Domain; //El dominio de la cuenta de red
                cred.UserName = UserName; //La cuenta de red
                cred.Password = Password; //La clave de la cuenta de red
                smtp.Credentials = cred; //Le decimos al SMTP cuales credenciales debe usar para entrar a la cuenta

                //Configuramos el servidor y enviamos el correo
                smtp.Host = SmtpServer;
                smtp.Port = SmtpPort;
                smtp.Send(email);
            }
            finally
            {
                email.Attachments.Dispose();
                email.Dispose();
                smtp.Dispose();
            }
        }
    }
}
