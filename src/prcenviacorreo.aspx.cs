/*
 * Sends pending outgoing mail for one company or for every company, and reports the last failure.
 * execute resets the error outputs, initialize binds three cursors to buffers and sets today's
 * date, and executePrivate reads its switches through prcgetparm before walking the company
 * cursor. For each company it can first reset today's failed outgoing messages. It then checks for
 * one pending message and, if there is one, calls prcenviacorreosimple. The nested helper builds
 * the company query at run time from the company id and the independent-process switch, and
 * cleanup commits and ends the procedure.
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
using GeneXus.Data.NTier.ADO;
namespace GeneXus.Programs {
   public class prcenviacorreo : GXProcedure
   {
      public prcenviacorreo( )
      {
         context = new GeneXus.Application.GxContext();
         GeneXus.Data.NTier.DataStoreUtil.LoadDataStores( context);
         dsCouldAPP = context.GetDataStore("CouldAPP");
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      public prcenviacorreo( IGxContext context )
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
      /// Inputs are copied to fields and the outputs are reset before initialize. The outputs are
      /// read back from the fields only after executePrivate has finished.
      /// </summary>
      public void execute( long aP0_EmpresaID ,
                           out string aP1_errorMsg ,
                           out bool aP2_error )
      {
         this.AV8EmpresaID = aP0_EmpresaID;
         this.AV27errorMsg = "" ;
         this.AV26error = false ;
         initialize();
         executePrivate();
         aP1_errorMsg=this.AV27errorMsg;
         aP2_error=this.AV26error;
      }

      /// <summary>
      /// Performs the same run as execute, but returns the error flag as the method result and the
      /// message through the out parameter.
      /// </summary>
      public bool executeUdp( long aP0_EmpresaID ,
                              out string aP1_errorMsg )
      {
         this.AV8EmpresaID = aP0_EmpresaID;
         this.AV27errorMsg = "" ;
         this.AV26error = false ;
         initialize();
         executePrivate();
         aP1_errorMsg=this.AV27errorMsg;
         aP2_error=this.AV26error;
         return AV26error ;
      }

      /// <summary>
      /// Queues the run on the thread pool and returns without waiting. The queued instance gets
      /// its own context, set up with the caller's submit configuration.
      /// </summary>
      public void executeSubmit( long aP0_EmpresaID ,
                                 out string aP1_errorMsg ,
                                 out bool aP2_error )
      {
         prcenviacorreo objprcenviacorreo;
         objprcenviacorreo = new prcenviacorreo();
         objprcenviacorreo.AV8EmpresaID = aP0_EmpresaID;
         objprcenviacorreo.AV27errorMsg = "" ;
         objprcenviacorreo.AV26error = false ;
         objprcenviacorreo.context.SetSubmitInitialConfig(context);
         objprcenviacorreo.initialize();
         System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(executePrivateCatch), objprcenviacorreo);
         aP1_errorMsg=this.AV27errorMsg;
         aP2_error=this.AV26error;
      }

      /// <summary>
      /// Unlike the pool wrapper in aprocesoenviarcorreosee, this one logs the exception and then
      /// rethrows it on the pool thread.
      /// </summary>
      private void executePrivateCatch( Object stateInfo )
      {
         try
         {
            ((prcenviacorreo)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
            throw;
         }
      }

      void executePrivate( )
      {
         // When EJEC_PROC_INDEPENDIENTES is "S", the same variable is overwritten with
         // EJEC_ENVIOMAILS_INDEPENDIENTES, so that second parameter decides the company filter.
         // Otherwise the first value is used as it is.
         new prcgetparm(context ).execute(  "EJEC_PROC_INDEPENDIENTES", out  AV33EjecutarProcesosIndependientes) ;
         if ( StringUtil.StrCmp(AV33EjecutarProcesosIndependientes, "S") == 0 )
         {
            new prcgetparm(context ).execute(  "EJEC_ENVIOMAILS_INDEPENDIENTES", out  AV33EjecutarProcesosIndependientes) ;
         }
         // Adds the received company id to the context's message list.
         GX_msglist.addItem("el parametro empresaid recibido es : "+StringUtil.Str( AV8EmpresaID, 18, 0));
         // Only the exact value "S" turns on the resend step below. Any other value, or a missing
         // parameter read as "", leaves failed messages as they are.
         new prcgetparm(context ).execute(  "RE_ENVIA_MAILS", out  AV34REEnviaMails) ;
         if ( ! AV26error )
         {
            Console.WriteLine("no hay error");
            // Supplies the values that getDynamicStatement passes to conditional_P000Y2, which
            // builds the SQL for cursor 0 before execute runs it.
            pr_default.dynParam(0, new Object[]{ new Object[]{
                                                 AV8EmpresaID ,
                                                 AV33EjecutarProcesosIndependientes ,
                                                 A1EmpresaId } ,
                                                 new int[]{
                                                 4, 7, 4
                                                 }
            });
            /* Using cursor P000Y2 */
            pr_default.execute(0, new Object[] {AV8EmpresaID});
            // Walks companies in EmpresaId order. With the filter on, only rows with the given id
            // are read; with it off, every company is visited.
            while ( (pr_default.getStatus(0) != 101) )
            {
               A1EmpresaId = P000Y2_A1EmpresaId[0];
               Console.WriteLine("Empresa id recorrida "+StringUtil.Str( A1EmpresaId, 18, 0));
               if ( StringUtil.StrCmp(AV34REEnviaMails, "S") == 0 )
               {
                  Console.WriteLine("re procesa correos");
                  /* Using cursor P000Y3 */
                  pr_default.execute(1, new Object[] {A1EmpresaId, Gx_date});
                  pr_default.close(1);
                  // Tells the default store's smart cache that MailMensaje has changed.
                  dsDefault.SmartCacheProvider.SetUpdated("MailMensaje");
                  context.CommitDataStores("prcEnviaCorreo");
               }
               /* Using cursor P000Y4 */
               pr_default.execute(2, new Object[] {A1EmpresaId});
               while ( (pr_default.getStatus(2) != 101) )
               {
                  // These message fields only confirm that a pending message exists; the sender is
                  // called with the company id and 0, not with this message id.
                  A326MailMensajeErrorBool = P000Y4_A326MailMensajeErrorBool[0];
                  A288MailMensajeProcesado = P000Y4_A288MailMensajeProcesado[0];
                  A287MailMensajeEntradaSalida = P000Y4_A287MailMensajeEntradaSalida[0];
                  A282MailMensajeId = P000Y4_A282MailMensajeId[0];
                  // A company's failure is kept: a later company that sends does not clear it.
                  new prcenviacorreosimple(context ).execute(  A1EmpresaId,  0, out  GXt_char1, out  GXt_boolean2) ;
                  Console.WriteLine(GXt_char1);
                  // Each failing company overwrites AV27errorMsg, so after several failures the
                  // message returned is the last one.
                  if ( GXt_boolean2 )
                  {
                     AV27errorMsg = GXt_char1;
                     AV26error = true;
                  }
                  /* Exiting from a For First loop. */
                  if (true) break;
               }
               pr_default.close(2);
               Console.WriteLine("la empresa sigue siendo "+StringUtil.Str( A1EmpresaId, 18, 0));
               pr_default.readNext(0);
            }
            pr_default.close(0);
         }
         /*Execute user event: Cleanup */
         cleanup();
      }

      /// <summary>
      /// Commits the data stores again before closing, so the final state is committed even when
      /// the resend step did not run. Connections close only for a stand-alone run.
      /// </summary>
      public void cleanup( )
      {
         context.CommitDataStores("prcEnviaCorreo");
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
      /// Builds the buffers in the order getResults fills them: one for cursor 0, none for update
      /// cursor 1, and five for cursor 2.
      /// </summary>
      public override void initialize( )
      {
         AV33EjecutarProcesosIndependientes = "";
         AV34REEnviaMails = "";
         GXt_char1 = "";
         scmdbuf = "";
         P000Y2_A1EmpresaId = new long[1] ;
         Gx_date = DateTime.MinValue;
         P000Y4_A1EmpresaId = new long[1] ;
         P000Y4_A326MailMensajeErrorBool = new short[1] ;
         P000Y4_A288MailMensajeProcesado = new short[1] ;
         P000Y4_A287MailMensajeEntradaSalida = new string[] {""} ;
         P000Y4_A282MailMensajeId = new long[1] ;
         A287MailMensajeEntradaSalida = "";
         pr_default = new DataStoreProvider(context, new prcenviacorreo__default(),
            new Object[][] {
                new Object[] {
               P000Y2_A1EmpresaId
               }
               , new Object[] {
               }
               , new Object[] {
               P000Y4_A1EmpresaId, P000Y4_A326MailMensajeErrorBool, P000Y4_A288MailMensajeProcesado, P000Y4_A287MailMensajeEntradaSalida, P000Y4_A282MailMensajeId
               }
            }
         );
         // Gx_date is set to today's date after the provider is built, and P000Y3 compares send
         // times against it.
         Gx_date = DateTimeUtil.Today( context);
         /* GeneXus formulas. */
         context.Gx_err = 0;
      }

      private short A326MailMensajeErrorBool ;
      private short A288MailMensajeProcesado ;
      private long AV8EmpresaID ;
      private long A1EmpresaId ;
      private long A282MailMensajeId ;
      private string GXt_char1 ;
      private string scmdbuf ;
      private string A287MailMensajeEntradaSalida ;
      private DateTime Gx_date ;
      private bool AV26error ;
      private bool GXt_boolean2 ;
      private string AV33EjecutarProcesosIndependientes ;
      private string AV34REEnviaMails ;
      private string AV27errorMsg ;
      private IGxDataStore dsCouldAPP ;
      private IGxDataStore dsDefault ;
      private IDataStoreProvider pr_default ;
      private long[] P000Y2_A1EmpresaId ;
      private long[] P000Y4_A1EmpresaId ;
      private short[] P000Y4_A326MailMensajeErrorBool ;
      private short[] P000Y4_A288MailMensajeProcesado ;
      private string[] P000Y4_A287MailMensajeEntradaSalida ;
      private long[] P000Y4_A282MailMensajeId ;
      private string aP1_errorMsg ;
      private bool aP2_error ;
   }

   public class prcenviacorreo__default : DataStoreHelperBase, IDataStoreHelper
   {
      protected Object[] conditional_P000Y2( IGxContext context ,
                                             long AV8EmpresaID ,
                                             string AV33EjecutarProcesosIndependientes ,
                                             long A1EmpresaId )
      {
         string whereClause = "";
         string statement ;
         short[] skipFlags = new short[1] ;
         Object[] result = new Object[2] ;
         statement = "SELECT [EmpresaId] FROM [Empresa] WITH (NOLOCK)";
         if ( ( 0 != AV8EmpresaID ) || ( StringUtil.StrCmp(AV33EjecutarProcesosIndependientes, "S") == 0 ) )
         {
            whereClause = " ([EmpresaId] = @AV8EmpresaID)";
         }
         else
         {
            skipFlags[0] = 1;
         }
         // whereClause is empty exactly when the filter was skipped, so WHERE is only added
         // together with a condition.
         if ( StringUtil.StrCmp("", whereClause) != 0 )
         {
            statement = statement + " WHERE " + whereClause;
         }
         statement = statement + " ORDER BY [EmpresaId]";
         result[0] = statement;
         result[1] = skipFlags;
         return result ;
      }

      /// <summary>
      /// Only cursor 0 has SQL built at run time; any other cursor number goes to the base
      /// implementation.
      /// </summary>
      public override Object [] getDynamicStatement( int cursor ,
                                                     IGxContext context ,
                                                     Object [] dynConstraints )
      {
         switch ( cursor )
         {
               case 0 :
                  return conditional_P000Y2(context, (long)dynConstraints[0] , (string)dynConstraints[1] , (long)dynConstraints[2] );
         }
         return base.getDynamicStatement(cursor, context, dynConstraints);
      }

      /// <summary>
      /// The order here fixes the indices 0, 1 and 2 that executePrivate uses. The second cursor is
      /// an update and has no result buffer.
      /// </summary>
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          new ForEachCursor(def[0])
         ,new UpdateCursor(def[1])
         ,new ForEachCursor(def[2])
       };
    }

    private static CursorDef[] def;
    private void cursorDefinitions( )
    {
       if ( def == null )
       {
        Object[] prmP000Y2;
         prmP000Y2 = new Object[] {
         new Object[] {"@AV8EmpresaID",SqlDbType.Decimal,18,0}
         };
         Object[] prmP000Y3;
         prmP000Y3 = new Object[] {
         new Object[] {"@EmpresaId",SqlDbType.Decimal,18,0} ,
         new Object[] {"@Gx_date",SqlDbType.DateTime,8,0}
         };
         Object[] prmP000Y4;
         prmP000Y4 = new Object[] {
         new Object[] {"@EmpresaId",SqlDbType.Decimal,18,0}
         };
         // The statement for P000Y2 is produced by conditional_P000Y2 at run time rather than
         // taken from this definition.
         def= new CursorDef[] {
             new CursorDef("P000Y2", "scmdbuf",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP000Y2, 100,0,true,false )
            ,new CursorDef("P000Y3", "UPDATE [MailMensaje] SET [MailMensajeErrorBool]=0, [MailMensajeProcesado]=0  WHERE ([EmpresaId] = @EmpresaId) AND ([MailMensajeFechaHoraEnvio] >= @Gx_date) AND ([MailMensajeErrorBool] = 1) AND ([MailMensajeEntradaSalida] = 'S')", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK,prmP000Y3)
            ,new CursorDef("P000Y4", "SELECT TOP 1 [EmpresaId], [MailMensajeErrorBool], [MailMensajeProcesado], [MailMensajeEntradaSalida], [MailMensajeId] FROM [MailMensaje] WITH (NOLOCK) WHERE [EmpresaId] = @EmpresaId and [MailMensajeEntradaSalida] = 'S' and [MailMensajeProcesado] = 0 and [MailMensajeErrorBool] = 0 ORDER BY [EmpresaId], [MailMensajeEntradaSalida], [MailMensajeProcesado], [MailMensajeErrorBool], [MailMensajeId] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP000Y4, 1,0,true,true )
         };
       }
    }

    /// <summary>
    /// Cursor 1 is an update and returns no rows, so only cursors 0 and 2 are handled.
    /// </summary>
    public void getResults( int cursor ,
                            IFieldGetter rslt ,
                            Object[] buf )
    {
       switch ( cursor )
       {
             case 0 :
                ((long[]) buf[0])[0] = rslt.getLong(1);
                break;
             case 2 :
                ((long[]) buf[0])[0] = rslt.getLong(1);
                ((short[]) buf[1])[0] = rslt.getShort(2);
                ((short[]) buf[2])[0] = rslt.getShort(3);
                ((string[]) buf[3])[0] = rslt.getString(4, 1);
                ((long[]) buf[4])[0] = rslt.getLong(5);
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
                short parameterIndex = 0;
                // parms[0] is read as the skip flag from conditional_P000Y2. The id in parms[1] is
                // bound as parameter 1 only when the filter is in the statement, because otherwise
                // the SQL has no parameter to bind.
                if ( (short)parms[0] == 0 )
                {
                   parameterIndex = (short)(parameterIndex+1);
                   stmt.SetParameter(parameterIndex, (long)parms[1]);
                }
                break;
             case 1 :
                stmt.SetParameter(1, (long)parms[0]);
                // Binds the company id and today's date in the order of the @EmpresaId and
                // @Gx_date parameters in P000Y3.
                stmt.SetParameter(2, (DateTime)parms[1]);
                break;
             case 2 :
                stmt.SetParameter(1, (long)parms[0]);
                break;
       }
    }

   }

}
