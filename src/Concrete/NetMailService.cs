/*
 * Builds an HTML email from the public BodyText, AddressTo and CC properties and sends it over
 * SMTP with SSL. The sender details are fixed in fields, and the host and port are read from
 * AppConfig when the object is created. Callers set the properties and then call Send, which
 * returns a bool instead of throwing.
 */
using System;
using System.Net;
using System.Net.Mail;
// Send an email
namespace Model.Concrete
{
    public class NetMailService
    {
        private MailMessage mail;
        
        private string nameMail;
        private string subject;
        private string host = AppConfig.SmtpHost;
        private int port = AppConfig.SmtpPort;
        private string username = "sender@mail.example";
        private string password = "<SMTP_PASSWORD>";
        private string addressFrom = "sender@mail.example";
        
        public string BodyText { get; set; }
        public string AddressTo { get; set; }
        public string CC { get; set; }

        public NetMailService()
        {
            subject = "Sylania Erp";
            nameMail = "Sylania";
        }

        /// <summary>
        /// Returns false if any step throws, such as a null or malformed AddressTo, a bad CC entry
        /// or an SMTP error. The exception text is written only to the console.
        /// </summary>
        public bool Send()
        {
            bool result = true;
            try
            {
                mail = new MailMessage();
                mail.To.Add(new MailAddress(AddressTo));
                addCC(mail);
                mail.From = new MailAddress(addressFrom, nameMail);
                mail.Subject = subject;
                mail.Body = BodyText;
                mail.IsBodyHtml = true;
                SmtpClient smtp = new SmtpClient(host, port);

                // The using block disposes the client after the send, whether the send succeeds or
                // throws.
                using (smtp)
                {
                    smtp.Credentials = new NetworkCredential(username, password);
                    smtp.EnableSsl = true;
                    smtp.Send(mail);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                result = false;
            }
            return result;
        }
        /// <summary>
        /// CC holds a semicolon-separated list, and empty entries are dropped, so "A;;B" adds two
        /// entries. A null or empty CC adds nothing.
        /// </summary>
        private void addCC(MailMessage mail)
        {
            if (CC != null && CC.Length > 0)
            {
                foreach (string item in CC.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    mail.CC.Add(item);
                }
            }
        }
    }
}
