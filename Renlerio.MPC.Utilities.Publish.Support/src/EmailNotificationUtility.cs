/*
 * Sends a plain email through SMTP: the sender, recipient, server and port come from
 * EmailNotificationDetails.Settings, while Subject and NotificationContent fill in the message.
 */
using System.Net.Mail;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public class EmailNotificationUtility
    {
        public static void SendNotification(EmailNotificationDetails details)
        {
            using (var msg = new MailMessage(details.Settings.EmailFrom, details.Settings.EmailTo, details.Subject, details.NotificationContent))
            {
                // Send is synchronous, so the caller waits on the server and receives any
                // SmtpException when delivery fails.
                var smtpClient = new SmtpClient(details.Settings.SmtpServer, details.Settings.SmtpPort);
                smtpClient.Send(msg);
            }
        }
    }

    public class EmailNotificationDetails
    {
        public string NotificationContent { get; set; }
        public string Subject { get; set; }
        public EmailNotificationSettings Settings { get; set; }
    }

    public class EmailNotificationSettings
    {
        public string EmailFrom { get; set; }
        public string EmailTo { get; set; }
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
    }
}
