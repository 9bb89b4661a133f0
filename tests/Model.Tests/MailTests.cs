/*
 * Checks that the mail service delivers through a real SMTP server and reports a malformed address
 * as a failure. The delivery test starts an aiosmtpd process on a free port with a throwaway
 * self-signed certificate. It points the process-wide SMTP settings and certificate check at that
 * server, sends one HTML message and reads the stored message back from disk. It then restores the
 * global settings whether or not the assertions pass.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Model.Concrete;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection share one DatabaseFixture and do not run in parallel with
    /// each other.
    /// </summary>
    [Collection("db")]
    public class MailTests
    {
        private readonly DatabaseFixture db;

        public MailTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void MessageReachesTheSinkWithItsRecipients()
        {
            // A unique name per run; it serves as the mailbox folder and as the prefix of the .crt
            // and .key files written beside it.
            string dir = Path.Combine(db.DataDir, "mail-" + Guid.NewGuid().ToString("N"));
            // The sink takes mail only after STARTTLS, with a certificate of its own that this test trusts.
            using RSA key = RSA.Create(2048);
            using X509Certificate2 certificate = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            File.WriteAllText(dir + ".crt", certificate.ExportCertificatePem());
            File.WriteAllText(dir + ".key", key.ExportPkcs8PrivateKeyPem());
            int port = DatabaseFixture.FreePort();
            // The Mailbox handler stores each accepted message as a Maildir file under dir/new and
            // adds X-MailFrom and X-RcptTo headers, which the assertions below read.
            db.Start("/usr/bin/python3", string.Format("-m aiosmtpd -n -l 127.0.0.1:{0} --tlscert \"{1}.crt\" --tlskey \"{1}.key\" -c aiosmtpd.handlers.Mailbox \"{1}\"", port, dir), null, port);
            // The original settings are saved so the finally block can restore them for later
            // tests.
            string host = AppConfig.SmtpHost;
            int oldPort = AppConfig.SmtpPort;
            try
            {
                // Accepts only the certificate created above, matched by its SHA-1 hash, so the
                // self-signed server passes the TLS check.
                ServicePointManager.ServerCertificateValidationCallback = (sender, presented, chain, errors) => presented.GetCertHashString() == certificate.Thumbprint;
                AppConfig.SmtpHost = "127.0.0.1";
                AppConfig.SmtpPort = port;
                // The CC value has an empty entry and a trailing separator; the Cc header check
                // below expects only the two real addresses, joined by ", ".
                var mail = new NetMailService { AddressTo = "compras@tienda.example", CC = "gerencia@tienda.example;;almacen@tienda.example;", BodyText = "<p>Pedido <b>42</b> recibido</p>" };
                Assert.True(mail.Send());

                // Single fails unless exactly one message arrived.
                string message = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "new")).Single());
                // X-RcptTo lists the envelope recipients, so the CC addresses must be delivered to
                // and not only named in the header.
                string rcpt = message.Split('\n').Single(l => l.StartsWith("X-RcptTo:"));
                Assert.Contains("compras@tienda.example", rcpt);
                Assert.Contains("gerencia@tienda.example", rcpt);
                Assert.Contains("almacen@tienda.example", rcpt);
                Assert.Contains("Cc: gerencia@tienda.example, almacen@tienda.example", message);
                // Sender, subject and HTML content type come from the service itself, since the
                // test sets none of them.
                Assert.Contains("X-MailFrom: sender@mail.example", message);
                Assert.Contains("Subject: Sylania Erp", message);
                Assert.Contains("Content-Type: text/html", message);
                Assert.Contains("<p>Pedido <b>42</b> recibido</p>", message);
            }
            finally
            {
                // The callback and AppConfig are process-wide, so leaving them changed would
                // affect every later connection and test.
                ServicePointManager.ServerCertificateValidationCallback = null;
                AppConfig.SmtpHost = host;
                AppConfig.SmtpPort = oldPort;
            }
        }

        [Fact]
        public void InvalidAddressReturnsFalse()
        {
            // A malformed address must produce false from Send, not an exception.
            Assert.False(new NetMailService { AddressTo = "no es un correo", BodyText = "<p>x</p>" }.Send());
        }
    }
}
