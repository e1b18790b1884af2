/*
 * Gives each test a throwaway environment: a new temp folder holding a SQLite database built from
 * schema.sql, a settings file whose Default and CouldAPP datastores both name that database, and a
 * netDumbster SMTP server on a random loopback port. Helpers seed companies, parameters and
 * messages with parameterized SQL, read back one message's status and parse what the server
 * received. Dispose stops the server and deletes the folder.
 */
using System.Net;
using System.Net.Sockets;
using GeneXus.Configuration;
using GeneXus.Programs;
using Microsoft.Data.Sqlite;
using MimeKit;
using netDumbster.smtp;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// A database made from src/schema.sql in a folder of its own, the settings file that names it, and
// an SMTP server on a free loopback port. Companies 1 and 2 have the tax numbers 20100 and 20200.
sealed class Site : IDisposable
{
   public readonly string Folder = Directory.CreateTempSubdirectory().FullName;
   public readonly string Settings;
   readonly string database;
   public readonly SimpleSmtpServer Smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();

   public Site()
   {
      database = Path.Combine(Folder, "mail.db");
      Settings = Path.Combine(Folder, "settings.config");
      File.WriteAllText(Settings, $"<settings><datastore name=\"Default\" connection=\"Data Source={database}\" /><datastore name=\"CouldAPP\" connection=\"Data Source={database}\" /></settings>");
      // Config.ConfigFileName is static and shared by the whole process, which is why tests are
      // not run in parallel.
      Config.ConfigFileName = Settings;
      Exec(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
      Directory.CreateDirectory(Path.Combine(Folder, "adjuntos"));
      // Sets a default attachment folder with a trailing slash, which a test may replace through
      // Parameter.
      Parameter("MAILCARPETAENVIOADJUNTOS", Path.Combine(Folder, "adjuntos") + "/");
   }

   /// <summary>
   /// Adds the \config: argument so the batch reads this site's settings file.
   /// </summary>
   public int Main(params string[] args) => aprocesoenviarcorreosee.Main(args.Append(@"\config:" + Settings).ToArray());

   public void Exec(string sql, params object[] values)
   {
      using SqliteConnection connection = Open();
      using SqliteCommand command = new SqliteCommand(sql, connection);
      for (int i = 0; i < values.Length; i++)
         command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
      command.ExecuteNonQuery();
   }

   SqliteConnection Open()
   {
      SqliteConnection connection = new SqliteConnection("Data Source=" + database);
      connection.Open();
      return connection;
   }

   /// <summary>
   /// INSERT OR REPLACE lets a test change a parameter that is already set.
   /// </summary>
   public void Parameter(string code, string value) => Exec("INSERT OR REPLACE INTO Parametros VALUES (@p0, @p1)", code, value);

   public void Company(long id, long ruc, int smtpPort)
   {
      Exec("INSERT INTO Empresa VALUES (@p0, @p1)", id, ruc);
      foreach (var (code, value) in new[] { ("MAILSERVIDOR", "127.0.0.1"), ("MAILPUERTO", smtpPort.ToString()), ("MAILREMITENTE", $"envios{id}@empresa.pe") })
         Exec("INSERT INTO EmpresaParametros VALUES (@p0, @p1, @p2)", id, code, value);
   }

   public void Message(long company, long id, string direction = "S", int processed = 0, int failed = 0, DateTime? sent = null, string to = null, string subject = null) =>
      Exec("INSERT INTO MailMensaje (EmpresaId, MailMensajeId, MailMensajeEntradaSalida, MailMensajeProcesado, MailMensajeErrorBool, MailMensajeFechaHoraEnvio, MailMensajeTo, MailMensajeSubject, MailMensajeBody) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
         company, id, direction, processed, failed, sent?.ToString("yyyy-MM-dd HH:mm:ss"), to ?? $"cliente{company}.{id}@correo.pe", subject ?? $"Factura {company}-{id}", $"Cuerpo {company}-{id}");

   // Processed flag, error flag, error text and send time of one message.
   public (long processed, long failed, string error, string sent) Row(long company, long id)
   {
      using SqliteConnection connection = Open();
      using SqliteCommand command = new SqliteCommand("SELECT MailMensajeProcesado, MailMensajeErrorBool, MailMensajeError, MailMensajeFechaHoraEnvio FROM MailMensaje WHERE EmpresaId = @p0 AND MailMensajeId = @p1", connection);
      command.Parameters.AddWithValue("@p0", company);
      command.Parameters.AddWithValue("@p1", id);
      using SqliteDataReader reader = command.ExecuteReader();
      reader.Read();
      return (reader.GetInt64(0), reader.GetInt64(1), reader.GetString(2), reader.IsDBNull(3) ? null : reader.GetString(3));
   }

   /// <summary>
   /// Returns everything received since the server started, each message parsed by MimeKit.
   /// </summary>
   public MimeMessage[] Received() => Smtp.ReceivedEmail.Select(m => MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(m.Data)))).ToArray();

   public static int FreePort()
   {
      // Port 0 lets the system pick a free port, and stopping the listener leaves that port free
      // with nothing listening on it.
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
   }

   public void Dispose()
   {
      Smtp.Dispose();
      // Pooled connections are cleared so the database file can be deleted along with the folder.
      SqliteConnection.ClearAllPools();
      Directory.Delete(Folder, true);
   }
}
