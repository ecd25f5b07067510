/*
 * Sends one email through MailKit. It connects with SecureSocketOptions.Auto and authenticates
 * before building the message, so connection or login failures throw before any attachment is
 * read. Null recipient or attachment lists are treated as empty, and attachment paths that do not
 * exist are skipped without error. It returns true after the send; failures surface as exceptions
 * rather than as false.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

public sealed class MailSender
{
    public async Task<bool> SendMailAsync(SmtpSettings settings, string body, string subject, bool isHtml, List<TextPair> to, List<TextPair> cc, List<TextPair> bcc, List<string> attachments)
    {
        using (SmtpClient client = new SmtpClient())
        {
            await client.ConnectAsync(settings.SmtpServer, settings.Port, SecureSocketOptions.Auto);
            await client.AuthenticateAsync(settings.UserName, settings.Password);

            MimeMessage message = new MimeMessage();
            message.From.Add(new MailboxAddress(settings.SenderName, settings.SenderAddress));
            // Each TextPair supplies the display name first and the address second.
            foreach (TextPair recipient in to ?? new List<TextPair>())
                message.To.Add(new MailboxAddress(recipient.First(), recipient.Second()));
            foreach (TextPair recipient in cc ?? new List<TextPair>())
                message.Cc.Add(new MailboxAddress(recipient.First(), recipient.Second()));
            foreach (TextPair recipient in bcc ?? new List<TextPair>())
                message.Bcc.Add(new MailboxAddress(recipient.First(), recipient.Second()));

            message.Subject = subject;
            BodyBuilder builder = new BodyBuilder();
            // Only one body part is set, chosen by isHtml.
            if (isHtml)
                builder.HtmlBody = body;
            else
                builder.TextBody = body;

            foreach (string attachment in attachments ?? new List<string>())
            {
                if (File.Exists(attachment))
                    await builder.Attachments.AddAsync(attachment);
            }

            message.Body = builder.ToMessageBody();
            // Settings.Timeout is in seconds and is converted to the milliseconds SmtpClient
            // expects, for example 30 becomes 30000.
            client.Timeout = settings.Timeout * 1000;
            await client.SendAsync(message);
            client.DisconnectAsync(true);
            return true;
        }
    }
}
