/*
 * Looks up a configuration value by its code in the Parametros table and returns it as text, or ""
 * when the code is absent. Callers pass the code to execute or executeUdp. initialize binds two
 * one-element buffers to the only cursor, and executePrivate reads at most the first matching row
 * before cleanup. Every value comes back as a string, so callers parse numbers and compare flags
 * themselves.
 */
using System;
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
namespace GeneXus.Programs {
   public class prcgetparm : GXProcedure
   {
      public prcgetparm( )
      {
         context = new GeneXus.Application.GxContext();
         GeneXus.Data.NTier.DataStoreUtil.LoadDataStores( context);
         dsCouldAPP = context.GetDataStore("CouldAPP");
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      public prcgetparm( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsCouldAPP = context.GetDataStore("CouldAPP");
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      /// <summary>
      /// The output is reset to "" before the lookup, so a code with no row and a row whose value
      /// is blank both produce "".
      /// </summary>
      public void execute( string aP0_parametroCode ,
                           out string aP1_ParametroValor )
      {
         this.AV8parametroCode = aP0_parametroCode;
         this.AV9ParametroValor = "" ;
         initialize();
         executePrivate();
         aP1_ParametroValor=this.AV9ParametroValor;
      }

      /// <summary>
      /// Performs the same lookup as execute, but returns the value as the method result instead of
      /// through an out parameter.
      /// </summary>
      public string executeUdp( string aP0_parametroCode )
      {
         this.AV8parametroCode = aP0_parametroCode;
         this.AV9ParametroValor = "" ;
         initialize();
         executePrivate();
         aP1_ParametroValor=this.AV9ParametroValor;
         return AV9ParametroValor ;
      }

      /// <summary>
      /// Queues the lookup on the thread pool and returns at once. The queued instance gets its own
      /// context, set up with the caller's submit configuration.
      /// </summary>
      public void executeSubmit( string aP0_parametroCode ,
                                 out string aP1_ParametroValor )
      {
         prcgetparm objprcgetparm;
         objprcgetparm = new prcgetparm();
         objprcgetparm.AV8parametroCode = aP0_parametroCode;
         objprcgetparm.AV9ParametroValor = "" ;
         objprcgetparm.context.SetSubmitInitialConfig(context);
         objprcgetparm.initialize();
         System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(executePrivateCatch), objprcgetparm);
         aP1_ParametroValor=this.AV9ParametroValor;
      }

      /// <summary>
      /// Logs and rethrows, so a failure surfaces on the pool thread.
      /// </summary>
      private void executePrivateCatch( Object stateInfo )
      {
         try
         {
            ((prcgetparm)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
            throw;
         }
      }

      void executePrivate( )
      {
         // This flag stays 0 unless a row is found, and it selects the "" fallback below.
         AV12GXLvl1 = 0;
         /* Using cursor P000G2 */
         pr_default.execute(0, new Object[] {AV8parametroCode});
         // The break after the first row makes this a first-match read, so duplicate codes resolve
         // to whichever matching row the cursor returns first.
         while ( (pr_default.getStatus(0) != 101) )
         {
            A162ParametroCode = P000G2_A162ParametroCode[0];
            A163ParametroValor = P000G2_A163ParametroValor[0];
            AV12GXLvl1 = 1;
            AV9ParametroValor = A163ParametroValor;
            /* Exiting from a For First loop. */
            if (true) break;
         }
         pr_default.close(0);
         // A missing code gives "" rather than null, so callers can compare or parse the result
         // directly.
         if ( AV12GXLvl1 == 0 )
         {
            AV9ParametroValor = "";
         }
         /*Execute user event: Cleanup */
         cleanup();
      }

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
      /// Buffers are bound in the column order getResults uses: the code first, then the value.
      /// </summary>
      public override void initialize( )
      {
         scmdbuf = "";
         P000G2_A162ParametroCode = new string[] {""} ;
         P000G2_A163ParametroValor = new string[] {""} ;
         A162ParametroCode = "";
         A163ParametroValor = "";
         pr_default = new DataStoreProvider(context, new prcgetparm__default(),
            new Object[][] {
                new Object[] {
               P000G2_A162ParametroCode, P000G2_A163ParametroValor
               }
            }
         );
         /* GeneXus formulas. */
         context.Gx_err = 0;
      }

      private short AV12GXLvl1 ;
      private string scmdbuf ;
      private string A162ParametroCode ;
      private string A163ParametroValor ;
      private string AV8parametroCode ;
      private string AV9ParametroValor ;
      private IGxDataStore dsCouldAPP ;
      private IGxDataStore dsDefault ;
      private IDataStoreProvider pr_default ;
      private string[] P000G2_A162ParametroCode ;
      private string[] P000G2_A163ParametroValor ;
      private string aP1_ParametroValor ;
   }

   public class prcgetparm__default : DataStoreHelperBase, IDataStoreHelper
   {
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          new ForEachCursor(def[0])};
      }

      private static CursorDef[] def;
      private void cursorDefinitions( )
      {
         if ( def == null )
         {
            Object[] prmP000G2;
            prmP000G2 = new Object[] {
            new Object[] {"@AV8parametroCode",SqlDbType.VarChar,40,0}
            };
            // The code is matched exactly against ParametroCode and is declared as a VarChar
            // parameter of length 40.
            def= new CursorDef[] {
                new CursorDef("P000G2", "SELECT [ParametroCode], [ParametroValor] FROM [Parametros] WITH (NOLOCK) WHERE [ParametroCode] = @AV8parametroCode ORDER BY [ParametroCode] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP000G2, 1,0,false,true )
            };
         }
      }

      /// <summary>
      /// Reads both columns as varchar into the one-element arrays registered in initialize.
      /// </summary>
      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               case 0 :
                  ((string[]) buf[0])[0] = rslt.getVarchar(1);
                  ((string[]) buf[1])[0] = rslt.getVarchar(2);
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
                  // Binds the code passed to execute(0, ...) as the only parameter.
                  stmt.SetParameter(1, (string)parms[0]);
                  break;
         }
      }

   }

}
