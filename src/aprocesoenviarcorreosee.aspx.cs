/*
 * Finds a company's id from its RUC and starts that company's outgoing-mail run, either in this
 * process or through an HTTP request. Main and executeCmdLine turn the command line into the RUC
 * and pass it to execute. execute stores the RUC, calls initialize to build the HTTP client and
 * the data-store provider, then runs executePrivate. executePrivate reads the id through the only
 * cursor in the nested helper class, picks the delivery path from the CMD_CORREO parameter, and
 * finishes in cleanup. executeSubmit does the same work on a thread-pool thread with a new
 * instance.
 */
using System;
using System.Collections;
using System.Web;
using System.Threading;
using System.Data;
using GeneXus.Configuration;
using GeneXus.Http;
using System.Xml.Serialization;
using GeneXus.Application;
using GeneXus.Cryptography;
using GeneXus.Encryption;
using GeneXus.Http.Client;
using GeneXus.Procedure;
using GeneXus.Search;
using GeneXus.Storage;
using GeneXus.Utils;
using GeneXus.Data;
using GeneXus.Data.Types;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
namespace GeneXus.Programs {
   public class aprocesoenviarcorreosee : GXProcedure
   {
      /// <summary>
      /// Entry point for command-line runs. It returns 0 when execute completes and 1 when any
      /// exception escapes, after logging the exception and writing it to the console.
      /// </summary>
      public static int Main( string[] args )
      {
         try
         {
         ArrayList pars = new ArrayList();
         long AV22EmpresaRUC ;
         foreach(string a in args)
         {
         // An argument such as \config:app.config sets the configuration file to app.config,
         // because Substring(8) drops the eight-character prefix. Every other argument is kept as
         // a positional parameter.
         if (a.StartsWith(@"\config:"))
            Config.ConfigFileName = a.Substring(8);
         else
            pars.Add(a);
         }

         // Only positional arguments remain, so args[0] is the RUC even when a config switch came
         // first.
         args = (string[])(pars.ToArray(typeof(string)));
         if ( 0 < args.Length )
         {
            // NumberUtil.Val parses with "." as the decimal separator and the cast truncates, so
            // "20123456789" gives 20123456789. With no argument the RUC is 0.
            AV22EmpresaRUC = (long)(NumberUtil.Val( args[0], ".")) ;
         }
         else
         {
            AV22EmpresaRUC = 0 ;
         }
         new aprocesoenviarcorreosee().execute(AV22EmpresaRUC);
         return 0;
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
            Console.WriteLine(e.ToString());
            return 1;
         }
      }

      /// <summary>
      /// Reads args[0] the same way Main does, but without the config switch and without catching
      /// exceptions, and runs on this instance.
      /// </summary>
      public void executeCmdLine( string[] args )
      {
         long AV22EmpresaRUC ;
         if ( 0 < args.Length )
         {
            AV22EmpresaRUC = (long)(NumberUtil.Val( args[0], ".")) ;
         }
         else
         {
            AV22EmpresaRUC = 0 ;
         }
         this.execute(AV22EmpresaRUC);
      }

      /// <summary>
      /// Stand-alone constructor: it creates its own context and loads the data stores, and IsMain
      /// makes cleanup close the connections.
      /// </summary>
      public aprocesoenviarcorreosee( )
      {
         context = new GeneXus.Application.GxContext();
         GeneXus.Data.NTier.DataStoreUtil.LoadDataStores( context);
         dsCouldAPP = context.GetDataStore("CouldAPP");
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      /// <summary>
      /// Constructor for calls from another procedure: it shares the caller's context, so cleanup
      /// leaves those connections open.
      /// </summary>
      public aprocesoenviarcorreosee( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsCouldAPP = context.GetDataStore("CouldAPP");
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      public void execute( long aP0_EmpresaRUC )
      {
         this.AV22EmpresaRUC = aP0_EmpresaRUC;
         initialize();
         executePrivate();
      }

      /// <summary>
      /// Queues the work on the thread pool and returns at once. The new instance copies the
      /// caller's submit configuration and is initialized here, so executePrivateCatch only has to
      /// run executePrivate.
      /// </summary>
      public void executeSubmit( long aP0_EmpresaRUC )
      {
         aprocesoenviarcorreosee objaprocesoenviarcorreosee;
         objaprocesoenviarcorreosee = new aprocesoenviarcorreosee();
         objaprocesoenviarcorreosee.AV22EmpresaRUC = aP0_EmpresaRUC;
         objaprocesoenviarcorreosee.context.SetSubmitInitialConfig(context);
         objaprocesoenviarcorreosee.initialize();
         System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(executePrivateCatch), objaprocesoenviarcorreosee);
      }

      /// <summary>
      /// Runs on the pool thread. Exceptions are logged and printed rather than rethrown, so a
      /// failure never reaches the caller that submitted the work.
      /// </summary>
      private void executePrivateCatch( Object stateInfo )
      {
         try
         {
            ((aprocesoenviarcorreosee)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
            Console.WriteLine(e.ToString());
         }
      }

      void executePrivate( )
      {
         // This flag stays 0 unless the cursor returns at least one row.
         AV31GXLvl1 = 0;
         /* Using cursor P003L2 */
         pr_default.execute(0, new Object[] {AV22EmpresaRUC});
         // Rows are read until getStatus reports 101. If several companies share the RUC, the last
         // row read sets AV12EmpresaId.
         while ( (pr_default.getStatus(0) != 101) )
         {
            A169EmpresaRUC = P003L2_A169EmpresaRUC[0];
            A1EmpresaId = P003L2_A1EmpresaId[0];
            AV31GXLvl1 = 1;
            AV12EmpresaId = A1EmpresaId;
            pr_default.readNext(0);
         }
         pr_default.close(0);
         // When no company has the RUC, the id falls back to 0, and that 0 is still passed on
         // below.
         if ( AV31GXLvl1 == 0 )
         {
            AV12EmpresaId = 0;
         }
         Console.WriteLine(StringUtil.Str( AV12EmpresaId, 18, 0));
         // CMD_CORREO is read as text and parsed as a number. Only a value of 1 sends in this
         // process; any other value, including a missing parameter that comes back as "", takes
         // the HTTP path.
         new prcgetparm(context ).execute(  "CMD_CORREO", out  GXt_char1) ;
         AV26EnviarDesdeCMD = (short)(NumberUtil.Val( GXt_char1, ".")) ;
         if ( AV26EnviarDesdeCMD == 1 )
         {
            // Sends in this process with the resolved id, which is 0 when no RUC matched. In
            // prcenviacorreo, an id of 0 without the independent-process switch sends for every
            // company.
            new prcenviacorreo(context ).execute(  AV12EmpresaId, out  AV24errormsg, out  AV25error) ;
         }
         else
         {
            new prcgetparm(context ).execute(  "BASEURL", out  GXt_char1) ;
            AV27HTTPClient.BaseURL = GXt_char1;
            new prcgetparm(context ).execute(  "HOST", out  GXt_char1) ;
            AV27HTTPClient.Host = GXt_char1;
            new prcgetparm(context ).execute(  "PUERTO", out  AV28PUERTO) ;
            // The port is set only when PUERTO is not blank, so an empty parameter leaves the
            // client's own port in place.
            if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV28PUERTO)) )
            {
               AV27HTTPClient.Port = (int)(NumberUtil.Val( AV28PUERTO, "."));
            }
            // Str pads the id to 18 characters and Trim removes the padding, so id 42 gives "?42"
            // and the request goes to MainEnviarCorreosEE.aspx?42.
            AV20Parameters = "?" + StringUtil.Trim( StringUtil.Str( AV12EmpresaId, 18, 0));
            Console.WriteLine(AV20Parameters);
            AV27HTTPClient.Execute("GET","MainEnviarCorreosEE.aspx"+AV20Parameters);
         }
         /*Execute user event: Cleanup */
         cleanup();
      }

      /// <summary>
      /// Closes the connections only for a stand-alone run, then ends the procedure through
      /// exitApplication.
      /// </summary>
      public void cleanup( )
      {
         CloseOpenCursors();
         if ( IsMain )
         {
            context.CloseConnections();
         }
         exitApplication();
      }

      protected void CloseOpenCursors( )
      {
         #region Close Cursors
         #endregion
      }

      /// <summary>
      /// Must run before executePrivate. It creates the HTTP client and binds the P003L2 buffers to
      /// cursor 0 of the provider, which writes each fetched row into them.
      /// </summary>
      public override void initialize( )
      {
         scmdbuf = "";
         P003L2_A169EmpresaRUC = new long[1] ;
         P003L2_A1EmpresaId = new long[1] ;
         AV24errormsg = "";
         AV27HTTPClient = new GxHttpClient( context);
         AV28PUERTO = "";
         GXt_char1 = "";
         AV20Parameters = "";
         // The buffer order here matches getResults: the RUC goes into the first array and the
         // company id into the second.
         pr_default = new DataStoreProvider(context, new aprocesoenviarcorreosee__default(),
            new Object[][] {
                new Object[] {
               P003L2_A169EmpresaRUC, P003L2_A1EmpresaId
               }
            }
         );
         /* GeneXus formulas. */
         context.Gx_err = 0;
      }

      private short AV31GXLvl1 ;
      private short AV26EnviarDesdeCMD ;
      private long AV22EmpresaRUC ;
      private long A169EmpresaRUC ;
      private long A1EmpresaId ;
      private long AV12EmpresaId ;
      private string scmdbuf ;
      private string AV28PUERTO ;
      private string GXt_char1 ;
      private bool AV25error ;
      private string AV24errormsg ;
      private string AV20Parameters ;
      private IGxDataStore dsCouldAPP ;
      private IGxDataStore dsDefault ;
      private IDataStoreProvider pr_default ;
      private long[] P003L2_A169EmpresaRUC ;
      private long[] P003L2_A1EmpresaId ;
      private GxHttpClient AV27HTTPClient ;
   }

   /// <summary>
   /// Holds the SQL for the RUC lookup. Cursor index 0 here is the index that executePrivate passes
   /// to pr_default.
   /// </summary>
   public class aprocesoenviarcorreosee__default : DataStoreHelperBase, IDataStoreHelper
   {
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          new ForEachCursor(def[0])
       };
    }

    private static CursorDef[] def;
    private void cursorDefinitions( )
    {
       // The static definitions are built once and then shared by every instance.
       if ( def == null )
       {
        Object[] prmP003L2;
         prmP003L2 = new Object[] {
         new Object[] {"@AV22EmpresaRUC",SqlDbType.Decimal,12,0}
         };
         // Matches rows whose EmpresaRUC equals the parameter, which is declared as a 12-digit
         // decimal, and returns the RUC and the id in that column order.
         def= new CursorDef[] {
             new CursorDef("P003L2", "SELECT [EmpresaRUC], [EmpresaId] FROM [Empresa] WITH (NOLOCK) WHERE [EmpresaRUC] = @AV22EmpresaRUC ORDER BY [EmpresaRUC] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP003L2, 100,0,false,false )
         };
       }
    }

    /// <summary>
    /// Copies columns 1 and 2 of the current row into the one-element buffers that initialize
    /// registered.
    /// </summary>
    public void getResults( int cursor ,
                            IFieldGetter rslt ,
                            Object[] buf )
    {
       switch ( cursor )
       {
             case 0 :
                ((long[]) buf[0])[0] = rslt.getLong(1);
                ((long[]) buf[1])[0] = rslt.getLong(2);
                break;
       }
    }

    public void setParameters( int cursor ,
                               IFieldSetter stmt ,
                               Object[] parms )
    {
       switch ( cursor )
       {
             case 0 :
                // Binds the RUC passed to execute(0, ...) as the statement's only parameter.
                stmt.SetParameter(1, (long)parms[0]);
                break;
       }
    }

   }

}
