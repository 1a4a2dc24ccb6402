using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;

namespace CustomerShop.Domain.Tasks
{
    /// <summary>
    /// Sends the message with an SmtpClient set up by system.net/mailSettings in the config: an SMTP
    /// host, or a pickup directory that each mail is written to as an .eml file.
    /// </summary>
    public class MailMessageDomainTask : DomainTask<MailMessage>
    {
        public override void Execute(MailMessage message)
        {
            using (var client = new SmtpClient())
            {
                // Mono's SmtpClient takes the host from the config but not the delivery method, so a
                // pickup directory set there is applied here.
                var smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                if (smtp != null && smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                {
                    client.DeliveryMethod = smtp.DeliveryMethod;
                    client.PickupDirectoryLocation = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
                }
                client.Send(message);
            }
        }
    }
}
