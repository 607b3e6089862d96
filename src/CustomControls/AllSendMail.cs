/*
 * Sends HTML email over SMTP in four ways. Three methods build a System.Net.Mail message and send
 * it on port 587 with EnableSsl, through Gmail or Zoho. The fourth builds a MimeKit message and
 * sends it with MailKit to a host and port read from AppConfiguration. The methods share no state,
 * and each catches send errors and writes them to the console instead of rethrowing, so callers
 * cannot tell whether a send succeeded.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using CalmeTo.CustomControls;
using CalmeTo.Services;
using CalmeTo.Views;
using Xamarin.Forms;

namespace CalmeTo.CustomControls
{
	public class AllSendMail
	{
		/// <summary>
		/// The method contains no await, so the message is built and sent synchronously on the
		/// caller's thread, and because it is async void the caller gets no Task to wait on.
		/// </summary>
		public static async void SendMailViaGmail(string ToEmail, string Subject, string Body, string CC, string BCC)
		{
			try
			{
				System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
				System.Net.Mail.SmtpClient SmtpServer = new System.Net.Mail.SmtpClient("smtp.gmail.com");
				mail.From = new System.Net.Mail.MailAddress("sender.one@mail.example");
				if (!string.IsNullOrEmpty(CC))
				{
					mail.CC.Add(CC.ToString());
				}
				if (!string.IsNullOrEmpty(BCC))
				{
					mail.Bcc.Add(BCC.ToString());
				}
				// ToEmail is required: a null value throws here, the catch below logs it, and
				// nothing is sent.
				mail.To.Add(ToEmail.ToString());
				mail.Subject = Subject.ToString();
				mail.IsBodyHtml = true;
				mail.Body = Body.ToString();
				SmtpServer.Port = 587;
				SmtpServer.Host = "smtp.gmail.com";
				SmtpServer.EnableSsl = true;
				SmtpServer.UseDefaultCredentials = false;
				SmtpServer.Credentials = new System.Net.NetworkCredential("sender.one@mail.example", "YOUR_SMTP_PASSWORD");
				SmtpServer.Send(mail);
			}
			catch (Exception ex)
			{
				Console.WriteLine("///------------------- Email Error: " + ex.Message.ToString());
			}
		}

		/// <summary>
		/// Same steps as SendMailViaGmail, but from a different sender account; Send blocks, so the
		/// returned Task has already completed by the time the caller receives it.
		/// </summary>
		public static async Task SendMail(string ToEmail, string Subject,
		string Body, string CC, string BCC)
		{
			try
			{
				System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
				System.Net.Mail.SmtpClient SmtpServer = new System.Net.Mail.SmtpClient("smtp.gmail.com");
				mail.From = new System.Net.Mail.MailAddress("sender.two@mail.example");
				if (!string.IsNullOrEmpty(CC))
				{
					mail.CC.Add(CC.ToString());
				}
				if (!string.IsNullOrEmpty(BCC))
				{
					mail.Bcc.Add(BCC.ToString());
				}
				mail.To.Add(ToEmail.ToString());
				mail.Subject = Subject.ToString();
				mail.IsBodyHtml = true;
				mail.Body = Body.ToString();
				SmtpServer.Port = 587;
				SmtpServer.Host = "smtp.gmail.com";
				SmtpServer.EnableSsl = true;
				SmtpServer.UseDefaultCredentials = false;
				SmtpServer.Credentials = new System.Net.NetworkCredential("sender.two@mail.example", "YOUR_SMTP_PASSWORD");
				SmtpServer.Send(mail);
			}
			catch (Exception ex)
			{
				Console.WriteLine("///------------------- Email Error: " + ex.Message.ToString());
			}
		}

		public static async Task SendMailViaZoho(string ToEmail, string Subject,
		string Body, string CC, string BCC)
		{
			try
			{

				System.Net.Mail.MailMessage mailmsg = new System.Net.Mail.MailMessage();
				// The second argument is the display name shown beside the sender address.
				mailmsg.From = new System.Net.Mail.MailAddress("invoice@shop.example", "Green Market");

				mailmsg.To.Add(ToEmail);
				mailmsg.Subject = Subject;
				mailmsg.Priority = System.Net.Mail.MailPriority.Normal;
				if (!string.IsNullOrEmpty(CC))
				{
					mailmsg.CC.Add(CC.ToString());
				}
				if (!string.IsNullOrEmpty(BCC))
				{
					mailmsg.Bcc.Add(BCC.ToString());
				}
				mailmsg.IsBodyHtml = true;
				mailmsg.Body = Body;

				string senderMail = "invoice@shop.example";      // Your Sender Mail address for Sending
				string senderPass = "YOUR_SMTP_PASSWORD";                // Your mail password
				string mailHost = "smtp.zoho.com";
				int smtpPort = 587;


				// The using block disposes the client, which closes its connection whether Send
				// returns or throws.
				using (System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient(mailHost, smtpPort))
				{
					client.Credentials = new System.Net.NetworkCredential(senderMail, senderPass);
					client.EnableSsl = true;
					client.Send(mailmsg);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
			}
		}

		/// <summary>
		/// Unlike the other senders, the From address comes from the caller. The message is built
		/// before the try block, so an address that fails to parse reaches the caller as a faulted
		/// Task rather than as a console line.
		/// </summary>
		public static async Task SendMailUsingMailkit(string ToEmail, string FromEmail, string CC, string Bcc, string subject, string body)
		{
			MimeKit.MimeMessage emails = new MimeKit.MimeMessage();
			MimeKit.BodyBuilder bodyBuilder = new MimeKit.BodyBuilder();
			emails.From.Add(new MimeKit.MailboxAddress("Green Market", FromEmail));
			if (!string.IsNullOrEmpty(CC))
			{
				emails.Cc.Add(MimeKit.MailboxAddress.Parse(CC));
			}
			emails.Bcc.Add(MimeKit.MailboxAddress.Parse(Bcc));
			emails.To.Add(MimeKit.MailboxAddress.Parse(ToEmail));
			emails.Subject = subject;
			bodyBuilder.HtmlBody = body;

			// ToMessageBody builds the MIME body from the HTML, so it must run after HtmlBody is
			// set.
			emails.Body = bodyBuilder.ToMessageBody();
			using (var client = new MailKit.Net.Smtp.SmtpClient())
			{
				try
				{
					// The third argument asks for SSL right at connect, which is how port 465 is
					// used; a plain SMTP server (CALMETO_SMTP) gets neither SSL nor a login.
					var smtp = AppConfiguration.SmtpAddress.Split(':');
					// SmtpAddress is read as host:port: "mail.example:465" gives host
					// "mail.example" and port 465. A value without a colon throws
					// IndexOutOfRangeException, which the catch below logs.
					client.Connect(smtp[0], Convert.ToInt32(smtp[1]), !AppConfiguration.SmtpIsPlain);
					if (!AppConfiguration.SmtpIsPlain)
						client.Authenticate("YOUR_SMTP_USERNAME", "YOUR_SMTP_PASSWORD");
					client.Send(emails);
					// Passing true sends QUIT before the connection closes.
					client.Disconnect(true);
					Console.WriteLine("Email sent!");
				}
				catch (Exception ex)
				{
					Console.WriteLine("Error message: " + ex.Message);
				}
			}
		}
	}
}
