using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Net.Mail;

namespace BaseLibrary
{
    /// <summary>
    /// A message to send: AddressesTo holds one or more addresses separated by ';' or ','.
    /// </summary>
    public class Email
    {
        public string FriendlyFrom { get; set; }
        public string AddressesTo { get; set; }
        public string Subject { get; set; }
        public string PlainMessage { get; set; }
        public string HtmlMessage { get; set; }
        public bool isHTML { get; set; }
        public Attachment Attachment { get; set; }
    }

    /// <summary>
    /// Sends e-mail through the SMTP server of the program's configuration
    /// (system.net/mailSettings), from its address under the message's friendly name.
    /// </summary>
    public static class EmailHelper
    {
        public static bool IsValidEmail(string email)
        {
            try
            {
                return new MailAddress(email).Address == email;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static string Subject(string texto) => texto;

        public static void SendEmail(Email email)
        {
            email.isHTML = true;
            DoSend(email);
        }

        public static void SendEmailPlain(Email email)
        {
            email.isHTML = false;
            DoSend(email);
        }

        public static void DoSend(Email email)
        {
            // Read from the program's own settings file: under Mono, the entity model's first load
            // starts System.Web, whose configuration system then answers GetSection without it.
            var smtp = (SmtpSection)ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("system.net/mailSettings/smtp");
            using (var message = new MailMessage())
            {
                message.From = new MailAddress(smtp.From, email.FriendlyFrom);
                foreach (string address in email.AddressesTo.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()))
                    message.To.Add(address);
                message.Subject = email.Subject;
                message.IsBodyHtml = email.isHTML;
                message.Body = email.isHTML ? email.HtmlMessage : email.PlainMessage;
                if (email.Attachment != null)
                    message.Attachments.Add(email.Attachment);
                using (var client = new SmtpClient())
                {
                    // The delivery of the settings (Mono's client reads only the host); a pickup folder
                    // named without its path lies beside the program.
                    client.DeliveryMethod = smtp.DeliveryMethod;
                    if (smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                        client.PickupDirectoryLocation = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, smtp.SpecifiedPickupDirectory.PickupDirectoryLocation)).FullName;
                    client.Send(message);
                }
            }
        }

        /// <summary>
        /// The body of the e-mail that carries a receipt: a greeting to the customer, the shop's
        /// own text, and the shop's seven lines of details.
        /// </summary>
        public static string ObtenerTextoFacturaEmail(string numero, string cliente, string comercio1, string comercio2, string comercio3,
            string comercio4, string comercio5, string comercio6, string comercio7, string texto, string tipoComprobante)
        {
            string comprobante = string.IsNullOrEmpty(tipoComprobante) ? "comprobante" : tipoComprobante;
            return string.Join(Environment.NewLine, new[]
            {
                $"Estimado/a {cliente}:",
                $"Le enviamos adjunto su {comprobante} Nro. {numero}.",
                texto,
                comercio1, comercio2, comercio3, comercio4, comercio5, comercio6, comercio7
            }.Where(l => !string.IsNullOrEmpty(l)));
        }
    }
}
