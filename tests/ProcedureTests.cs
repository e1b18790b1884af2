/*
 * Tests the procedures the sender relies on, each called through its own entry point: parameter
 * lookup, removal of invisible characters, recording an outcome, copying attachments, and Main's
 * exit code when the database cannot be opened. Each test that needs data builds its own Site and
 * disposes of it through using.
 */
using GeneXus.Programs;
using Xunit;

// The procedures that the sender rests on, each through its own entry.
public class ProcedureTests
{
   /// <summary>
   /// A missing code, or a code stored only for company 7 but asked for company 8, comes back as an
   /// empty string rather than failing, so a company value is tied to both company and code.
   /// </summary>
   [Fact]
   public void Parameters_give_the_stored_value_and_empty_for_a_missing_code()
   {
      using Site site = new Site();
      site.Parameter("BASEURL", "/correo/");
      site.Exec("INSERT INTO EmpresaParametros VALUES (7, 'MAILSERVIDOR', 'smtp.empresa.pe')");
      new prcgetparm().execute("BASEURL", out string general);
      new prcgetparm().execute("HOST", out string missingGeneral);
      new prcgetempresaparm().execute(7, "MAILSERVIDOR", out string company);
      new prcgetempresaparm().execute(8, "MAILSERVIDOR", out string otherCompany);
      Assert.Equal(("/correo/", "", "smtp.empresa.pe", ""), (general, missingGeneral, company, otherCompany));
   }

   [Fact]
   public void Invisible_characters_drop_carriage_returns_and_line_feeds_and_keep_tabs()
   {
      // This test builds no Site, so the settings file name is set to null, which Config treats as
      // settings.config beside the program.
      GeneXus.Configuration.Config.ConfigFileName = null;
      string text = "a\r\nb\tc\n";
      new sacocaracteresnovisibles().execute(ref text, out string clean);
      Assert.Equal("ab\tc", clean);
   }

   [Fact]
   public void Recording_an_outcome_writes_it_and_the_send_time_to_that_row_alone()
   {
      using Site site = new Site();
      // Two messages share company 1 and two share id 1, so the checks on rows (1, 2) and (2, 1)
      // show that the update matches on both keys.
      site.Message(1, 1);
      site.Message(1, 2);
      site.Message(2, 1);
      long company = 1, id = 1;
      string error = "buzón lleno";
      short failed = 1, processed = 1;
      // The send time must fall between one second before the call and the moment after it.
      DateTime before = DateTime.Now.AddSeconds(-1);
      new prcgrabarcorreo().execute(ref company, ref id, ref error, ref failed, ref processed);
      var row = site.Row(1, 1);
      Assert.Equal((1L, 1L, "buzón lleno"), (row.processed, row.failed, row.error));
      Assert.InRange(DateTime.Parse(row.sent), before, DateTime.Now);
      Assert.Equal((0L, 0L, "", null), site.Row(1, 2));
      Assert.Equal((0L, 0L, "", null), site.Row(2, 1));
   }

   [Fact]
   public void Attachments_are_copied_into_the_folder_as_name_and_type()
   {
      using Site site = new Site();
      site.Message(1, 1);
      site.Message(1, 2);
      // The trailing blank in 'factura ' is dropped, so name and type together give factura.pdf.
      site.Exec("INSERT INTO MailMensajeAdjuntos VALUES (1, 1, 1, 'factura ', '.pdf', @p0)", new byte[] { 1, 2, 3 });
      site.Exec("INSERT INTO MailMensajeAdjuntos VALUES (1, 1, 2, 'anexo', '.txt', @p0)", new byte[] { 4 });
      string folder = Path.Combine(site.Folder, "adjuntos");
      long company = 1, id = 2;
      new prccrearadjuntos().execute(ref company, ref id);
      // Message 2 has no attachment rows, so nothing is copied for it.
      Assert.Empty(Directory.GetFiles(folder));
      id = 1;
      new prccrearadjuntos().execute(ref company, ref id);
      Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(folder, "factura.pdf")));
      Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(Path.Combine(folder, "anexo.txt")));
      // Exactly two files exist, so only message 1's attachments were written.
      Assert.Equal(2, Directory.GetFiles(folder).Length);
   }

   [Fact]
   public void Main_returns_1_when_its_database_cannot_be_opened()
   {
      using Site site = new Site();
      // Both datastores point into a folder that does not exist, so opening either one fails.
      File.WriteAllText(site.Settings, "<settings><datastore name=\"Default\" connection=\"Data Source=/no/such/folder/mail.db\" /><datastore name=\"CouldAPP\" connection=\"Data Source=/no/such/folder/mail.db\" /></settings>");
      Assert.Equal(1, site.Main("20100"));
   }
}
