/*
 * Drives the mail batch end to end against a Site. Each test seeds companies, parameters and
 * queued messages, then runs aprocesoenviarcorreosee.Main with a tax number, or calls
 * prcenviacorreo or executeSubmit directly. It then checks what the SMTP server received and the
 * processed, error and send-time columns left on each row. CompaniesOnOneServer sets CMD_CORREO to
 * 1 and points both companies at the same test server, so mail from either company lands in one
 * inbox.
 */
using GeneXus.Programs;
using MimeKit;
using Xunit;

// The batch as a user starts it, with CMD_CORREO 1: mail is sent in-process.
public class SendingTests
{
   static Site CompaniesOnOneServer()
   {
      Site site = new Site();
      site.Parameter("CMD_CORREO", "1");
      site.Company(1, 20100, site.Smtp.Configuration.Port);
      site.Company(2, 20200, site.Smtp.Configuration.Port);
      return site;
   }

   [Fact]
   public void A_known_tax_number_sends_that_companys_pending_mail_alone()
   {
      using Site site = CompaniesOnOneServer();
      // The trailing line break in the address and the folded subject are expected to reach the
      // mail as the bare address and "Factura 001".
      site.Message(1, 1, to: "cliente@correo.pe\r\n", subject: "Factura\r\n 001");
      site.Exec("INSERT INTO MailMensajeAdjuntos VALUES (1, 1, 1, 'factura', '.pdf', @p0)", new byte[] { 37, 80, 68, 70 });
      // An already processed message, a direction E message and another company's message are each
      // expected to stay exactly as seeded.
      site.Message(1, 2, processed: 1);
      site.Message(1, 3, direction: "E");
      site.Message(2, 1);
      // A relative folder is taken from the program's folder, wherever the batch is started.
      string folder = "adjuntos-" + Path.GetFileName(site.Folder);
      Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, folder));
      // This replaces the site's default folder with a relative one. Starting the batch from the
      // site folder checks that the path is not resolved against the current directory.
      site.Parameter("MAILCARPETAENVIOADJUNTOS", folder + "/");
      string started = Directory.GetCurrentDirectory();
      Directory.SetCurrentDirectory(site.Folder);
      // The one-second margin lets a send time kept to whole seconds still fall in range.
      DateTime before = DateTime.Now.AddSeconds(-1);

      int exit = site.Main("20100");
      // Restored before any assertion, so a failing one does not leave the process inside a folder
      // that Dispose deletes.
      Directory.SetCurrentDirectory(started);
      Directory.Delete(Path.Combine(AppContext.BaseDirectory, folder), true);
      Assert.Equal(0, exit);

      MimeMessage mail = Assert.Single(site.Received());
      Assert.Equal("cliente@correo.pe", mail.To.Mailboxes.Single().Address);
      Assert.Equal("envios1@empresa.pe", mail.From.Mailboxes.Single().Address);
      Assert.Equal("Factura 001", mail.Subject);
      Assert.Equal("Cuerpo 1-1", mail.TextBody.Trim());
      MimePart attachment = Assert.Single(mail.Attachments.OfType<MimePart>());
      Assert.Equal("factura.pdf", attachment.FileName);
      MemoryStream content = new MemoryStream();
      attachment.Content.DecodeTo(content);
      Assert.Equal(new byte[] { 37, 80, 68, 70 }, content.ToArray());
      var sent = site.Row(1, 1);
      Assert.Equal((1L, 0L, ""), (sent.processed, sent.failed, sent.error));
      Assert.InRange(DateTime.Parse(sent.sent), before, DateTime.Now);
      // Rows the batch does not touch keep an empty error text and a null send time.
      Assert.Equal((1L, 0L, "", null), site.Row(1, 2));
      Assert.Equal((0L, 0L, "", null), site.Row(1, 3));
      Assert.Equal((0L, 0L, "", null), site.Row(2, 1));
   }

   [Fact]
   public void An_unknown_tax_number_sends_every_companys_mail_unless_both_independent_flags_are_set()
   {
      using Site site = CompaniesOnOneServer();
      site.Message(1, 1);
      site.Message(2, 1);
      // With both independent flags set to S, an unknown tax number is expected to send nothing.
      // Setting the mail flag alone to N is enough for every company's mail to go out.
      site.Parameter("EJEC_PROC_INDEPENDIENTES", "S");
      site.Parameter("EJEC_ENVIOMAILS_INDEPENDIENTES", "S");

      Assert.Equal(0, site.Main("99999"));
      Assert.Empty(site.Received());

      site.Parameter("EJEC_ENVIOMAILS_INDEPENDIENTES", "N");
      Assert.Equal(0, site.Main("99999"));
      Assert.Equal(new[] { "cliente1.1@correo.pe", "cliente2.1@correo.pe" }, site.Received().Select(m => m.To.Mailboxes.Single().Address).Order());
      Assert.Equal(1L, site.Row(2, 1).processed);
   }

   [Fact]
   public void Resending_puts_back_the_mail_that_failed_today_and_not_before()
   {
      using Site site = CompaniesOnOneServer();
      site.Parameter("RE_ENVIA_MAILS", "S");
      // Midnight today counts as today and one second earlier does not, so only message 1 is
      // resent and has its error flag cleared.
      site.Message(1, 1, processed: 1, failed: 1, sent: DateTime.Today);
      site.Message(1, 2, processed: 1, failed: 1, sent: DateTime.Today.AddSeconds(-1));

      Assert.Equal(0, site.Main("20100"));

      Assert.Equal("cliente1.1@correo.pe", Assert.Single(site.Received()).To.Mailboxes.Single().Address);
      Assert.Equal(0L, site.Row(1, 1).failed);
      Assert.Equal((1L, 1L), (site.Row(1, 2).processed, site.Row(1, 2).failed));
   }

   [Fact]
   public void A_failure_is_recorded_with_its_text_and_the_next_message_is_still_sent()
   {
      using Site site = CompaniesOnOneServer();
      // A port from FreePort has no listener, so company 2's connection is refused.
      site.Exec("UPDATE EmpresaParametros SET EmpresaParametroValor = @p0 WHERE EmpresaId = 2 AND EmpresaParametroCode = 'MAILPUERTO'", Site.FreePort().ToString());
      site.Message(1, 1, to: "no es un correo");
      site.Message(1, 2);
      site.Message(2, 1);

      // Tax number 0 matches neither company and no independent flag is set, so mail from both
      // companies is attempted.
      Assert.Equal(0, site.Main("0"));

      Assert.Equal("cliente1.2@correo.pe", Assert.Single(site.Received()).To.Mailboxes.Single().Address);
      var badAddress = site.Row(1, 1);
      Assert.Equal((1L, 1L), (badAddress.processed, badAddress.failed));
      Assert.NotEqual("", badAddress.error);
      Assert.Equal((1L, 0L), (site.Row(1, 2).processed, site.Row(1, 2).failed));
      var noServer = site.Row(2, 1);
      Assert.Equal((1L, 1L), (noServer.processed, noServer.failed));
      Assert.Contains("refused", noServer.error);
   }

   [Fact]
   public void An_earlier_companys_failure_is_still_returned_when_a_later_company_sends()
   {
      using Site site = CompaniesOnOneServer();
      site.Message(1, 1, to: "no es un correo");
      site.Message(2, 1);

      // Id 0 covers both companies here, and company 1's failure must survive the later successful
      // send for company 2.
      new prcenviacorreo().execute(0, out string errorMsg, out bool error);

      Assert.True(error);
      Assert.Equal(site.Row(1, 1).error, errorMsg);
      Assert.Equal((1L, 0L), (site.Row(2, 1).processed, site.Row(2, 1).failed));
   }

   [Fact]
   public void Mail_queued_by_another_writer_while_sending_does_not_stop_the_outcomes_being_recorded()
   {
      using Site site = CompaniesOnOneServer();
      site.Message(1, 1);
      site.Message(1, 2);
      int queued = 10;
      // Each delivery inserts a new company 2 message with ids 10, 11 and so on, so the table
      // changes while company 1's outcomes are being written.
      site.Smtp.MessageReceived += (sender, received) => site.Message(2, queued++);

      Assert.Equal(0, site.Main("20100"));

      Assert.Equal((1L, 0L), (site.Row(1, 1).processed, site.Row(1, 1).failed));
      Assert.Equal((1L, 0L), (site.Row(1, 2).processed, site.Row(1, 2).failed));
   }

   [Fact]
   public void Submitting_queues_the_same_work()
   {
      using Site site = CompaniesOnOneServer();
      site.Message(1, 1);

      new aprocesoenviarcorreosee().executeSubmit(20100);

      DateTime limit = DateTime.Now.AddSeconds(30);
      // Submitted work runs in the background, so the row is polled every 100 ms for up to 30
      // seconds.
      while (site.Row(1, 1).processed == 0 && DateTime.Now < limit)
         Thread.Sleep(100);
      Assert.Equal((1L, 0L), (site.Row(1, 1).processed, site.Row(1, 1).failed));
      Assert.Single(site.Received());
   }
}
