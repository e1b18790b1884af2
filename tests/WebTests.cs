/*
 * Runs the web host from the MainEnviarCorreosEE assembly on a background thread and waits until
 * its port accepts connections. It then runs the batch with CMD_CORREO 0 so that the page does the
 * sending, and checks that only the named company's mail went out.
 */
using System.Net.Sockets;
using System.Reflection;
using Xunit;

// The batch with CMD_CORREO other than 1 asks the web host's page to send the mail.
public class WebTests
{
   [Fact]
   public void The_page_sends_the_mail_of_the_company_that_the_batch_names()
   {
      using Site site = new Site();
      int port = Site.FreePort();
      site.Parameter("CMD_CORREO", "0");
      site.Parameter("HOST", "127.0.0.1");
      site.Parameter("PUERTO", port.ToString());
      site.Parameter("BASEURL", "/correo/");
      site.Company(1, 20100, site.Smtp.Configuration.Port);
      site.Company(2, 20200, site.Smtp.Configuration.Port);
      site.Message(1, 1);
      site.Message(2, 1);
      string[] args = { "--urls", "http://127.0.0.1:" + port, @"\config:" + site.Settings };
      // A background thread keeps the still-running host from holding the test process open.
      new Thread(() => Assembly.Load("MainEnviarCorreosEE").EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
      DateTime limit = DateTime.Now.AddSeconds(30);
      while (!Listening(port) && DateTime.Now < limit)
         Thread.Sleep(100);

      Assert.Equal(0, site.Main("20100"));

      Assert.Equal("cliente1.1@correo.pe", Assert.Single(site.Received()).To.Mailboxes.Single().Address);
      Assert.Equal((1L, 0L), (site.Row(1, 1).processed, site.Row(1, 1).failed));
      Assert.Equal(0L, site.Row(2, 1).processed);
   }

   static bool Listening(int port)
   {
      // An accepted connection means the host is listening.
      try { using TcpClient client = new TcpClient("127.0.0.1", port); return true; }
      catch (SocketException) { return false; }
   }
}
