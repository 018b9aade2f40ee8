/*
 * Runs DoSendEmail against a local SmtpServer on loopback port 2525 that requires authentication
 * and holds a self-signed localhost certificate. The test adds a public copy of that certificate
 * to the current user's root store, so the client's certificate check can succeed. Mailbox records
 * each accepted message along with whether the session was secure and who logged in. The test then
 * checks a mail for one picklist, checks that a second picklist sends nothing, and checks that a
 * stopped server yields an error string.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using MimeKit;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.ComponentModel;
using SmtpServer.Protocol;
using SmtpServer.Storage;
using Xunit;
using static GearsWarehouseManagement.Tests.StandIn;
using W = GearsWarehouseManagement.GWarehouseManagement;

namespace GearsWarehouseManagement.Tests
{
    /// <summary>DoSendEmail against an SMTP server on the port that it.SystemSettings names, trusted the way a host trusts a server's certificate.</summary>
    public class MailTests
    {
        /// <summary>
        /// Mails is filled under a lock because SaveAsync runs on the server's session while the
        /// test reads the list from its own thread.
        /// </summary>
        class Mailbox : MessageStore
        {
            public readonly List<(bool Secure, string User, MimeMessage Message)> Mails = new();

            public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
            {
                // The raw DATA bytes are parsed with MimeKit, so headers and body can be compared
                // as fields.
                lock (Mails) Mails.Add((context.Pipe.IsSecure, context.Authentication.User, MimeMessage.Load(new MemoryStream(buffer.ToArray()))));
                return Task.FromResult(SmtpResponse.Ok);
            }
        }

        [Fact]
        public async Task SystemIssueMailGoesToSupportOverStartTls()
        {
            // The subject alternative name carries localhost as a DNS name, because that is the
            // host the certificate is checked against.
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            // Validity runs from a day ago to a day ahead, so small clock differences cannot make
            // it not yet valid.
            using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            // Only a public copy built from RawData goes into the root store; the original keeps
            // the private key for the server endpoint.
            using var trusted = X509CertificateLoader.LoadCertificate(certificate.RawData);
            using var roots = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            roots.Open(OpenFlags.ReadWrite);
            roots.Add(trusted);
            try
            {
                var mailbox = new Mailbox();
                var services = new ServiceProvider();
                services.Add(mailbox);
                // Only this user and password are accepted.
                services.Add(new DelegatingUserAuthenticator((user, password) => user == "warehouse@gears.example" && password == "Wh-2015"));
                // Because authentication is required and a certificate is set, mail.Secure below
                // shows the session was encrypted before the message was sent.
                var options = new SmtpServerOptionsBuilder().ServerName("localhost")
                    .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, 2525)).Certificate(certificate).AuthenticationRequired(true))
                    .Build();
                var server = new SmtpServer.SmtpServer(options, services);
                // Each completed session releases the semaphore, so the wait below shows that
                // DoSendEmail closed its connection.
                var ended = new SemaphoreSlim(0);
                server.SessionCompleted += (sender, e) => ended.Release();
                Task running = server.StartAsync(CancellationToken.None);

                // An empty string means the mail was sent.
                Assert.Equal("", W.DoSendEmail(Doc("PL-0001"), "PL-0001"));
                var mail = Assert.Single(mailbox.Mails);
                Assert.True(mail.Secure);
                Assert.Equal("warehouse@gears.example", mail.User);
                Assert.Equal("warehouse@gears.example", mail.Message.From.Mailboxes.Single().Address);
                Assert.Equal("support@helpdesk.example", mail.Message.To.Mailboxes.Single().Address);
                Assert.Equal("PL:(PL-0001) Auto Charge (System Issue)", mail.Message.Subject);
                Assert.Contains("Picklist Number : PL-0001", mail.Message.TextBody);
                Assert.True(await ended.WaitAsync(TimeSpan.FromSeconds(5)), "the mail connection is still open after the call");

                // PL-0002 also returns empty, yet no second message arrives, so nothing is sent
                // for that document.
                Assert.Equal("", W.DoSendEmail(Doc("PL-0002"), "PL-0002"));
                Assert.Single(mailbox.Mails);

                server.Shutdown();
                await running.WaitAsync(TimeSpan.FromSeconds(10));
                // With the server stopped, the call returns a message naming the recipient instead
                // of throwing.
                Assert.Equal("Error sending Email to support@helpdesk.example", W.DoSendEmail(Doc("PL-0001"), "PL-0001"));
            }
            finally
            {
                // Runs even when an assertion fails, so the certificate never stays trusted after
                // the test.
                roots.Remove(trusted);
            }
        }
    }
}
