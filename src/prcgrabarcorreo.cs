/*
 * Records the outcome of sending one stored mail message and, in a second procedure, looks up one
 * company parameter value. prcgrabarcorreo copies its ref arguments into fields and selects the
 * MailMensaje row matching the company and message ids under an update lock. It then overwrites
 * that row's error text, error flag, processed flag and send timestamp, and commits.
 * prcgetempresaparm selects the EmpresaParametros row for a company id and parameter code without
 * locking, and returns its value or an empty string when no row matches. Each procedure pairs with
 * a helper class that defines its SQL cursors, binds parameters by position and copies result
 * columns into one-element arrays that the procedure reads after each fetch.
 */
using System;
using System.Data;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
using GeneXus.Web;
using GeneXus.Http;
using GeneXus.Http.Server;
namespace GeneXus.Programs {
   /// <summary>
   /// Procedure that writes send results back onto a single MailMensaje row. The AV fields hold the
   /// caller's arguments, the A fields hold the row being updated, and the P005G2 arrays are the
   /// fetch buffers of the select cursor.
   /// </summary>
   public class prcgrabarcorreo : GXProcedure
   {
      /// <summary>
      /// Standalone construction builds its own context and loads the data stores, so IsMain is
      /// true and cleanup will close the connections this instance opened.
      /// </summary>
      public prcgrabarcorreo( )
      {
         context = new GeneXus.Application.GxContext( ) ;
         DataStoreUtil.LoadDataStores( context) ;
         dsCouldAPP = context.GetDataStore( "CouldAPP");
         dsDefault = context.GetDataStore( "Default");
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      /// <summary>
      /// Nested construction reuses the caller's context, so IsMain is false and cleanup leaves the
      /// shared connections open for the caller.
      /// </summary>
      public prcgrabarcorreo( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsCouldAPP = context.GetDataStore( "CouldAPP");
         dsDefault = context.GetDataStore( "Default");
      }

      public void release( )
      {
      }

      /// <summary>
      /// All five arguments are ref and are copied into fields, then copied back afterwards.
      /// initialize must run before executePrivate because it creates the cursor provider and
      /// buffers. executePrivate only reads those fields, so callers get back the same values they
      /// passed in.
      /// </summary>
      public void execute( ref long aP0_EmpresaID ,
                           ref long aP1_MailMensajeId ,
                           ref string aP2_MailMensajeError ,
                           ref short aP3_MailMensajeErrorBool ,
                           ref short aP4_mailMensajeProcesado )
      {
         this.AV9EmpresaID = aP0_EmpresaID;
         this.AV8MailMensajeId = aP1_MailMensajeId;
         this.AV10MailMensajeError = aP2_MailMensajeError;
         this.AV11MailMensajeErrorBool = aP3_MailMensajeErrorBool;
         this.AV12mailMensajeProcesado = aP4_mailMensajeProcesado;
         initialize();
         executePrivate();
         aP0_EmpresaID=this.AV9EmpresaID;
         aP1_MailMensajeId=this.AV8MailMensajeId;
         aP2_MailMensajeError=this.AV10MailMensajeError;
         aP3_MailMensajeErrorBool=this.AV11MailMensajeErrorBool;
         aP4_mailMensajeProcesado=this.AV12mailMensajeProcesado;
      }

      /// <summary>
      /// Runs execute with the fifth argument taken from the instance field
      /// aP4_mailMensajeProcesado rather than from the caller, and returns the processed flag that
      /// execute left in AV12mailMensajeProcesado.
      /// </summary>
      public short executeUdp( ref long aP0_EmpresaID ,
                               ref long aP1_MailMensajeId ,
                               ref string aP2_MailMensajeError ,
                               ref short aP3_MailMensajeErrorBool )
      {
         execute(ref aP0_EmpresaID, ref aP1_MailMensajeId, ref aP2_MailMensajeError, ref aP3_MailMensajeErrorBool, ref aP4_mailMensajeProcesado);
         return AV12mailMensajeProcesado ;
      }

      /// <summary>
      /// Runs the update on a thread-pool thread, so the call returns without waiting for the
      /// update or its commit. A fresh instance gets copies of the arguments, takes its start-up
      /// configuration from this instance's context and is initialized before being queued. The
      /// values written back to the ref arguments come from this instance's fields, not from the
      /// queued one.
      /// </summary>
      public void executeSubmit( ref long aP0_EmpresaID ,
                                 ref long aP1_MailMensajeId ,
                                 ref string aP2_MailMensajeError ,
                                 ref short aP3_MailMensajeErrorBool ,
                                 ref short aP4_mailMensajeProcesado )
      {
         prcgrabarcorreo objprcgrabarcorreo;
         objprcgrabarcorreo = new prcgrabarcorreo();
         objprcgrabarcorreo.AV9EmpresaID = aP0_EmpresaID;
         objprcgrabarcorreo.AV8MailMensajeId = aP1_MailMensajeId;
         objprcgrabarcorreo.AV10MailMensajeError = aP2_MailMensajeError;
         objprcgrabarcorreo.AV11MailMensajeErrorBool = aP3_MailMensajeErrorBool;
         objprcgrabarcorreo.AV12mailMensajeProcesado = aP4_mailMensajeProcesado;
         objprcgrabarcorreo.context.SetSubmitInitialConfig(context);
         objprcgrabarcorreo.initialize();
         System.Threading.ThreadPool.QueueUserWorkItem( new System.Threading.WaitCallback( executePrivateCatch ),objprcgrabarcorreo);
         aP0_EmpresaID=this.AV9EmpresaID;
         aP1_MailMensajeId=this.AV8MailMensajeId;
         aP2_MailMensajeError=this.AV10MailMensajeError;
         aP3_MailMensajeErrorBool=this.AV11MailMensajeErrorBool;
         aP4_mailMensajeProcesado=this.AV12mailMensajeProcesado;
      }

      /// <summary>
      /// Thread-pool entry point that runs the queued instance's executePrivate. On any exception
      /// it records it in the event log under the "Design" source before throwing it again.
      /// </summary>
      private void executePrivateCatch( object stateInfo )
      {
         try
         {
            ((prcgrabarcorreo)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog( "Design", e);
            throw e ;
         }
      }

      /// <summary>
      /// Prints the company id, message id and processed flag to the console, then reads and
      /// updates the matching row. StringUtil.Str formats each number to the given width with zero
      /// decimals, for example 18 digits for the company id.
      /// </summary>
      private void executePrivate( )
      {
         System.Console.WriteLine( "actualizando correo");
         System.Console.WriteLine( "de empresa = "+StringUtil.Str( AV9EmpresaID, 18, 0));
         System.Console.WriteLine( "de MailMensajeId = "+StringUtil.Str( AV8MailMensajeId, 12, 0));
         System.Console.WriteLine( "con mailMensajeProcesado = "+StringUtil.Str( AV12mailMensajeProcesado, 1, 0));
         /* Using cursor P005G2 */
         pr_default.execute(0, new Object[] {AV9EmpresaID, AV8MailMensajeId});
         // Cursor 0 is the UPDLOCK select on company and message id, so the row stays locked until
         // the commit below. The body runs only while cursor 0's status differs from 101.
         while ( (pr_default.getStatus(0) != 101) )
         {
            // Copies the fetched columns out of the one-element buffers that getResults filled for
            // this row.
            A282MailMensajeId = P005G2_A282MailMensajeId[0];
            A1EmpresaId = P005G2_A1EmpresaId[0];
            A307MailMensajeError = P005G2_A307MailMensajeError[0];
            A326MailMensajeErrorBool = P005G2_A326MailMensajeErrorBool[0];
            A288MailMensajeProcesado = P005G2_A288MailMensajeProcesado[0];
            A285MailMensajeFechaHoraEnvio = P005G2_A285MailMensajeFechaHoraEnvio[0];
            // The fetched error text, flags and timestamp are replaced by the caller's values and
            // the current time. Only the two key columns from the row are kept, and they become
            // the WHERE keys of the update.
            A307MailMensajeError = AV10MailMensajeError;
            A326MailMensajeErrorBool = AV11MailMensajeErrorBool;
            A288MailMensajeProcesado = AV12mailMensajeProcesado;
            // The send time is taken through the context for the DEFAULT store at update time, not
            // passed in by the caller.
            A285MailMensajeFechaHoraEnvio = DateTimeUtil.ServerNow( context, "DEFAULT");
            System.Console.WriteLine( "actualizo");
            /* Using cursor P005G3 */
            pr_default.execute(1, new Object[] {A307MailMensajeError, A326MailMensajeErrorBool, A288MailMensajeProcesado, A285MailMensajeFechaHoraEnvio, A1EmpresaId, A282MailMensajeId});
            // Cursor 1 is the UPDATE. Its argument array order (error, error flag, processed flag,
            // send time, company id, message id) must match setParameters case 1 and the parameter
            // order in the SQL.
            pr_default.close(1);
            // Marks the MailMensaje table as modified in the Default store's smart cache after the
            // write.
            dsDefault.SmartCacheProvider.SetUpdated("MailMensaje") ;
            // The unconditional break means at most one row is updated even if the select returned
            // several. When no row matches, nothing is written and no error is raised.
            if (true) break;
         }
         // Closing cursor 0 and committing the data stores makes the update permanent and ends the
         // transaction that held the update lock.
         pr_default.close(0);
         context.CommitDataStores("prcgrabarcorreo");
         cleanup();
      }

      /// <summary>
      /// Commits, closes connections only when this instance owns its context, then exits. It runs
      /// as the last step of executePrivate.
      /// </summary>
      public void cleanup( )
      {
         context.CommitDataStores("prcgrabarcorreo");
         CloseOpenCursors();
         if ( IsMain )
         {
            context.CloseConnections() ;
         }
         exitApplication();
      }

      protected void CloseOpenCursors( )
      {
      }

      /// <summary>
      /// Resets the one-element fetch buffers and creates the data store provider. The provider's
      /// first buffer group is wired to cursor 0 in the same order that getResults writes columns;
      /// the second group is empty because the update returns no rows. Gx_err is cleared before any
      /// cursor runs.
      /// </summary>
      public override void initialize( )
      {
         scmdbuf = "";
         P005G2_A282MailMensajeId = new long[1] ;
         P005G2_A1EmpresaId = new long[1] ;
         P005G2_A307MailMensajeError = new string[] {""} ;
         P005G2_A326MailMensajeErrorBool = new short[1] ;
         P005G2_A288MailMensajeProcesado = new short[1] ;
         P005G2_A285MailMensajeFechaHoraEnvio = new DateTime[] {DateTime.MinValue} ;
         A307MailMensajeError = "";
         A285MailMensajeFechaHoraEnvio = DateTime.MinValue;
         pr_default = new DataStoreProvider(context, new prcgrabarcorreo__default(),
            new Object[][] {
                new Object[] {
               P005G2_A282MailMensajeId, P005G2_A1EmpresaId, P005G2_A307MailMensajeError, P005G2_A326MailMensajeErrorBool, P005G2_A288MailMensajeProcesado, P005G2_A285MailMensajeFechaHoraEnvio
               }
               , new Object[] {
               }
            }
         );
         context.Gx_err = 0;
      }

      private IDataStoreProvider pr_default;
      /// <summary>
      /// Each P005G2 array has exactly one element, because the select delivers one row at a time
      /// into index 0.
      /// </summary>
      private long[] P005G2_A282MailMensajeId ;
      private long[] P005G2_A1EmpresaId ;
      private string[] P005G2_A307MailMensajeError ;
      private short[] P005G2_A326MailMensajeErrorBool ;
      private short[] P005G2_A288MailMensajeProcesado ;
      private DateTime[] P005G2_A285MailMensajeFechaHoraEnvio ;
      /// <summary>
      /// AV fields carry the procedure's arguments, and the A fields carry the current MailMensaje
      /// row.
      /// </summary>
      private short AV11MailMensajeErrorBool ;
      private short AV12mailMensajeProcesado ;
      private short A326MailMensajeErrorBool ;
      private short A288MailMensajeProcesado ;
      private long AV9EmpresaID ;
      private long AV8MailMensajeId ;
      private long A282MailMensajeId ;
      private long A1EmpresaId ;
      private string scmdbuf ;
      private DateTime A285MailMensajeFechaHoraEnvio ;
      private string AV10MailMensajeError ;
      private string A307MailMensajeError ;
      private IGxDataStore dsCouldAPP ;
      private IGxDataStore dsDefault ;
      private long aP0_EmpresaID ;
      private long aP1_MailMensajeId ;
      private string aP2_MailMensajeError ;
      private short aP3_MailMensajeErrorBool ;
      private short aP4_mailMensajeProcesado ;
   }

   /// <summary>
   /// Cursor helper for prcgrabarcorreo. Index 0 is the per-row select and index 1 the update, and
   /// these indices are the numbers passed to pr_default.execute and close.
   /// </summary>
   public class prcgrabarcorreo__default : DataStoreHelperBase, IDataStoreHelper
   {
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          new ForEachCursor(def[0])
         ,new UpdateCursor(def[1])
         };
      }

      /// <summary>
      /// Static, so the definitions are built once on first use and shared by every instance of the
      /// helper.
      /// </summary>
      private static CursorDef[] def;
      private void cursorDefinitions( )
      {
         // The null check makes cursorDefinitions a no-op on every call after the first.
         if ( def == null )
         {
            Object[] prmP005G2;
            prmP005G2 = new Object[] {
            new Object[] {"@AV9EmpresaID",SqlDbType.Decimal,18,0} ,
            new Object[] {"@AV8MailMensajeId",SqlDbType.Decimal,12,0}
            };
            Object[] prmP005G3;
            prmP005G3 = new Object[] {
            new Object[] {"@MailMensajeError",SqlDbType.VarChar,1000,0} ,
            new Object[] {"@MailMensajeErrorBool",SqlDbType.SmallInt,1,0} ,
            new Object[] {"@MailMensajeProcesado",SqlDbType.SmallInt,1,0} ,
            new Object[] {"@MailMensajeFechaHoraEnvio",SqlDbType.DateTime,8,5} ,
            new Object[] {"@EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@MailMensajeId",SqlDbType.Decimal,12,0}
            };
            // WITH (UPDLOCK) holds an update lock on the selected row within the transaction, so
            // another writer using the same lock cannot change it between this select and the
            // update. Parameter types follow the column sizes: ids as decimals of 18 and 12
            // digits, error text up to 1000 characters, and the two flags as smallint.
            def= new CursorDef[] {
                new CursorDef("P005G2", "SELECT [MailMensajeId], [EmpresaId], [MailMensajeError], [MailMensajeErrorBool], [MailMensajeProcesado], [MailMensajeFechaHoraEnvio] FROM [MailMensaje] WITH (UPDLOCK) WHERE [EmpresaId] = @AV9EmpresaID and [MailMensajeId] = @AV8MailMensajeId ORDER BY [EmpresaId], [MailMensajeId] ",true, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP005G2, 1,0,true,true )
               ,new CursorDef("P005G3", "UPDATE [MailMensaje] SET [MailMensajeError]=@MailMensajeError, [MailMensajeErrorBool]=@MailMensajeErrorBool, [MailMensajeProcesado]=@MailMensajeProcesado, [MailMensajeFechaHoraEnvio]=@MailMensajeFechaHoraEnvio  WHERE [EmpresaId] = @EmpresaId AND [MailMensajeId] = @MailMensajeId", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, prmP005G3)
            };
         }
      }

      /// <summary>
      /// Copies result columns 1 to 6 of cursor 0 into buffer slots 0 to 5 in SELECT order. The
      /// update cursor has no results, so no other case exists.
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
                  ((string[]) buf[2])[0] = rslt.getVarchar(3);
                  ((short[]) buf[3])[0] = rslt.getShort(4);
                  ((short[]) buf[4])[0] = rslt.getShort(5);
                  ((DateTime[]) buf[5])[0] = rslt.getGXDateTime(6);
                  break;
         }
      }

      /// <summary>
      /// Binds parameters by position. Case 0 binds the company and message ids for the select.
      /// </summary>
      public void setParameters( int cursor ,
                                 IFieldSetter stmt ,
                                 Object[] parms )
      {
         switch ( cursor )
         {
               case 0 :
                  stmt.SetParameter(1, (long)parms[0]);
                  stmt.SetParameter(2, (long)parms[1]);
                  break;
               // The six update values are bound with the keys last, matching the SET and then
               // WHERE order in the SQL.
               case 1 :
                  stmt.SetParameter(1, (string)parms[0]);
                  stmt.SetParameter(2, (short)parms[1]);
                  stmt.SetParameter(3, (short)parms[2]);
                  stmt.SetParameterDatetime(4, (DateTime)parms[3]);
                  stmt.SetParameter(5, (long)parms[4]);
                  stmt.SetParameter(6, (long)parms[5]);
                  break;
         }
      }

   }

}
namespace GeneXus.Programs {
   /// <summary>
   /// Procedure returning one parameter value for a company and code, with an empty string when the
   /// pair has no row.
   /// </summary>
   public class prcgetempresaparm : GXProcedure
   {
      public prcgetempresaparm( )
      {
         context = new GeneXus.Application.GxContext( ) ;
         DataStoreUtil.LoadDataStores( context) ;
         dsCouldAPP = context.GetDataStore( "CouldAPP");
         dsDefault = context.GetDataStore( "Default");
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      public prcgetempresaparm( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsCouldAPP = context.GetDataStore( "CouldAPP");
         dsDefault = context.GetDataStore( "Default");
      }

      public void release( )
      {
      }

      /// <summary>
      /// Only the value is an output. It is reset to an empty string before the query, so a lookup
      /// that finds nothing still yields "".
      /// </summary>
      public void execute( long aP0_empresaId ,
                           string aP1_parametroCode ,
                           out string aP2_ParametroValor )
      {
         this.AV10empresaId = aP0_empresaId;
         this.AV8parametroCode = aP1_parametroCode;
         this.AV9ParametroValor = "" ;
         initialize();
         executePrivate();
         aP2_ParametroValor=this.AV9ParametroValor;
      }

      /// <summary>
      /// Function form of execute. It passes the private aP2_ParametroValor field as the out target
      /// and returns the value that execute left in AV9ParametroValor.
      /// </summary>
      public string executeUdp( long aP0_empresaId ,
                                string aP1_parametroCode )
      {
         execute(aP0_empresaId, aP1_parametroCode, out aP2_ParametroValor);
         return AV9ParametroValor ;
      }

      /// <summary>
      /// Queues the lookup on a thread-pool thread for a fresh, initialized instance and returns at
      /// once. The value written to the out argument is read from this instance's field, not from
      /// the queued lookup.
      /// </summary>
      public void executeSubmit( long aP0_empresaId ,
                                 string aP1_parametroCode ,
                                 out string aP2_ParametroValor )
      {
         prcgetempresaparm objprcgetempresaparm;
         objprcgetempresaparm = new prcgetempresaparm();
         objprcgetempresaparm.AV10empresaId = aP0_empresaId;
         objprcgetempresaparm.AV8parametroCode = aP1_parametroCode;
         objprcgetempresaparm.AV9ParametroValor = "" ;
         objprcgetempresaparm.context.SetSubmitInitialConfig(context);
         objprcgetempresaparm.initialize();
         System.Threading.ThreadPool.QueueUserWorkItem( new System.Threading.WaitCallback( executePrivateCatch ),objprcgetempresaparm);
         aP2_ParametroValor=this.AV9ParametroValor;
      }

      private void executePrivateCatch( object stateInfo )
      {
         try
         {
            ((prcgetempresaparm)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog( "Design", e);
            throw e ;
         }
      }

      /// <summary>
      /// AV13GXLvl2 records whether any row was found. For example, company 7 with code "ABC" and a
      /// matching row sets the flag to 1 and returns that row's value; with no matching row the
      /// flag stays 0 and the value is set to "".
      /// </summary>
      private void executePrivate( )
      {
         AV13GXLvl2 = 0;
         /* Using cursor P005I2 */
         pr_default.execute(0, new Object[] {AV10empresaId, AV8parametroCode});
         // Same fetch pattern as the mail update: the body runs while cursor 0's status differs
         // from 101. The break stops after the first row, so only the first value in key order is
         // returned.
         while ( (pr_default.getStatus(0) != 101) )
         {
            A410EmpresaParametroCode = P005I2_A410EmpresaParametroCode[0];
            A1EmpresaId = P005I2_A1EmpresaId[0];
            A411EmpresaParametroValor = P005I2_A411EmpresaParametroValor[0];
            AV13GXLvl2 = 1;
            AV9ParametroValor = A411EmpresaParametroValor;
            if (true) break;
         }
         pr_default.close(0);
         // Reached with the flag still 0 only when the loop body never ran.
         if ( AV13GXLvl2 == 0 )
         {
            AV9ParametroValor = "";
         }
         cleanup();
      }

      /// <summary>
      /// This cleanup commits nothing, since the lookup only reads. Connections are closed only
      /// when this instance created its own context.
      /// </summary>
      public void cleanup( )
      {
         CloseOpenCursors();
         if ( IsMain )
         {
            context.CloseConnections() ;
         }
         exitApplication();
      }

      protected void CloseOpenCursors( )
      {
      }

      /// <summary>
      /// Resets the fetch buffers. The single buffer group matches the single select cursor, in the
      /// column order used by getResults.
      /// </summary>
      public override void initialize( )
      {
         scmdbuf = "";
         P005I2_A410EmpresaParametroCode = new string[] {""} ;
         P005I2_A1EmpresaId = new long[1] ;
         P005I2_A411EmpresaParametroValor = new string[] {""} ;
         A410EmpresaParametroCode = "";
         A411EmpresaParametroValor = "";
         pr_default = new DataStoreProvider(context, new prcgetempresaparm__default(),
            new Object[][] {
                new Object[] {
               P005I2_A410EmpresaParametroCode, P005I2_A1EmpresaId, P005I2_A411EmpresaParametroValor
               }
            }
         );
         context.Gx_err = 0;
      }

      private IDataStoreProvider pr_default;
      private string[] P005I2_A410EmpresaParametroCode ;
      private long[] P005I2_A1EmpresaId ;
      private string[] P005I2_A411EmpresaParametroValor ;
      /// <summary>
      /// Set to 1 inside the fetch loop, and stays 0 when the select yields no row.
      /// </summary>
      private short AV13GXLvl2 ;
      private long AV10empresaId ;
      private long A1EmpresaId ;
      private string scmdbuf ;
      private string AV8parametroCode ;
      private string AV9ParametroValor ;
      private string A410EmpresaParametroCode ;
      private string A411EmpresaParametroValor ;
      private IGxDataStore dsCouldAPP ;
      private IGxDataStore dsDefault ;
      private string aP2_ParametroValor ;
   }

   /// <summary>
   /// Cursor helper holding one read-only select at index 0.
   /// </summary>
   public class prcgetempresaparm__default : DataStoreHelperBase, IDataStoreHelper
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
            Object[] prmP005I2;
            prmP005I2 = new Object[] {
            new Object[] {"@AV10empresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@AV8parametroCode",SqlDbType.VarChar,40,0}
            };
            // WITH (NOLOCK) reads without taking shared locks, so the lookup can see values from
            // transactions not yet committed. The code parameter is bound as VarChar of up to 40
            // characters.
            def= new CursorDef[] {
                new CursorDef("P005I2", "SELECT [EmpresaParametroCode], [EmpresaId], [EmpresaParametroValor] FROM [EmpresaParametros] WITH (NOLOCK) WHERE [EmpresaId] = @AV10empresaId and [EmpresaParametroCode] = @AV8parametroCode ORDER BY [EmpresaId], [EmpresaParametroCode] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP005I2, 1,0,false,true )
            };
         }
      }

      /// <summary>
      /// Writes result columns 1 to 3 into buffer slots 0 to 2 in SELECT order.
      /// </summary>
      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               case 0 :
                  ((string[]) buf[0])[0] = rslt.getVarchar(1);
                  ((long[]) buf[1])[0] = rslt.getLong(2);
                  ((string[]) buf[2])[0] = rslt.getVarchar(3);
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
                  stmt.SetParameter(1, (long)parms[0]);
                  stmt.SetParameter(2, (string)parms[1]);
                  break;
         }
      }

   }

}
