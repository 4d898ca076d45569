/*
 * Sends one HTML mail over SMTP, building a new client from the Smtp.Host, Smtp.Port and Smtp.From
 * settings on each call and disposing it and the message afterwards. Send blocks until the server
 * accepts the mail and throws SmtpException to the caller on failure.
 */
using System;
using System.Configuration;
using System.Net.Mail;

namespace IxteLix.Web.Common
{
    public class MailManager
    {
        public void SendEmail(string to, string body, string subject = "IxteLix Web")
        {
            using (var client = new SmtpClient(ConfigurationManager.AppSettings["Smtp.Host"], Convert.ToInt32(ConfigurationManager.AppSettings["Smtp.Port"])))
            using (var message = new MailMessage(ConfigurationManager.AppSettings["Smtp.From"], to, subject, body))
            {
                message.IsBodyHtml = true;
                client.Send(message);
            }
        }
    }
}
