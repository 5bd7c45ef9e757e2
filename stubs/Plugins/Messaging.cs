// Stands in for Plugin.Messaging (Xam.Plugins.Messaging): the e-mail composer and the phone dialer,
// handed to the device through Xamarin.Essentials Email and PhoneDialer.
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static MessagingImplementation Current { get; } = new MessagingImplementation();
    }

    public class MessagingImplementation
    {
        public IEmailTask EmailMessenger { get; } = new EmailTask();

        public IPhoneCallTask PhoneDialer { get; } = new PhoneCallTask();
    }

    public interface IEmailMessage
    {
        List<string> To { get; }
        string Subject { get; }
        string Body { get; }
        List<string> AttachmentPaths { get; }
    }

    public interface IEmailTask
    {
        bool CanSendEmail { get; }
        void SendEmail(IEmailMessage email);
    }

    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }
        void MakePhoneCall(string number, string name = null);
    }

    public class EmailMessageBuilder
    {
        readonly EmailMessage m_Message = new EmailMessage();

        public EmailMessageBuilder To(string to)
        {
            m_Message.To.Add(to);
            return this;
        }

        public EmailMessageBuilder Subject(string subject)
        {
            m_Message.Subject = subject;
            return this;
        }

        public EmailMessageBuilder Body(string body)
        {
            m_Message.Body = body;
            return this;
        }

        // The device's mail app works out the type from the file.
        public EmailMessageBuilder WithAttachment(string filePath, string contentType)
        {
            m_Message.AttachmentPaths.Add(filePath);
            return this;
        }

        public IEmailMessage Build() => m_Message;
    }

    class EmailMessage : IEmailMessage
    {
        public List<string> To { get; } = new List<string>();
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> AttachmentPaths { get; } = new List<string>();
    }

    class EmailTask : IEmailTask
    {
        public bool CanSendEmail => true;

        public void SendEmail(IEmailMessage email)
        {
            var message = new Xamarin.Essentials.EmailMessage
            {
                Subject = email.Subject,
                Body = email.Body,
                To = new List<string>(email.To),
                Attachments = new List<Xamarin.Essentials.EmailAttachment>()
            };
            foreach (var path in email.AttachmentPaths)
                message.Attachments.Add(new Xamarin.Essentials.EmailAttachment(path));
            _ = Xamarin.Essentials.Email.ComposeAsync(message);
        }
    }

    class PhoneCallTask : IPhoneCallTask
    {
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number, string name = null)
        {
            Xamarin.Essentials.PhoneDialer.Open(number);
        }
    }
}
