/*
 * Sends a company's pending outgoing mail messages over SMTP, one at a time, and stores each
 * outcome on the message's row. execute copies the company and message ids into fields, then
 * initialize builds the one-row buffers and the provider over the two cursors of
 * prcenviacorreosimple__default. executePrivate then reads the SMTP settings once, walks cursor 0
 * over the messages and, for each message, walks cursor 1 over its attachments. A failing message
 * is recorded and reported to the caller, and the loop goes on to the next message. These methods
 * share the fields, so initialize must run before executePrivate.
 */
using System;
using System.Data;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs {
   /// <summary>
   /// Sends one company's pending outgoing messages over SMTP (MailMensajeId 0: every one), with the
   /// attachments that prccrearadjuntos copies out, and records each outcome through prcgrabarcorreo.
   /// A failure is returned as error, with its text, and the next message is still tried.
   /// </summary>
   public class prcenviacorreosimple : GXProcedure
   {
      /// <summary>
      /// The context is the caller's: the cursors run on its Default datastore, and attachment
      /// paths start at its physical path.
      /// </summary>
      public prcenviacorreosimple( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /// <summary>
      /// The two outputs report only the last failure. error becomes true at the first failing
      /// message and stays true, while errorMsg is overwritten by each later failure, so if
      /// messages 3 and 5 fail the caller gets 5's text. With nothing pending they stay "" and
      /// false.
      /// </summary>
      public void execute( long aP0_EmpresaId ,
                           long aP1_MailMensajeId ,
                           out string aP2_errorMsg ,
                           out bool aP3_error )
      {
         this.AV8EmpresaId = aP0_EmpresaId;
         this.AV9MailMensajeId = aP1_MailMensajeId;
         this.AV10errorMsg = "" ;
         this.AV11error = false ;
         // initialize creates pr_default and the buffers that the loop in executePrivate reads, so
         // it must come first.
         initialize();
         executePrivate();
         aP2_errorMsg=this.AV10errorMsg;
         aP3_error=this.AV11error;
      }

      void executePrivate( )
      {
         // The settings are read once per run, before any message, from the company's own
         // parameters; a code the company lacks comes back as "".
         new prcgetempresaparm(context ).execute(  AV8EmpresaId,  "MAILSERVIDOR", out  AV12servidor) ;
         new prcgetempresaparm(context ).execute(  AV8EmpresaId,  "MAILPUERTO", out  AV13puerto) ;
         new prcgetempresaparm(context ).execute(  AV8EmpresaId,  "MAILREMITENTE", out  AV14remitente) ;
         new prcgetempresaparm(context ).execute(  AV8EmpresaId,  "MAILUSUARIO", out  AV15usuario) ;
         new prcgetempresaparm(context ).execute(  AV8EmpresaId,  "MAILCLAVE", out  AV16clave) ;
         // This folder is general, not per company, and it is joined to each file name by plain
         // concatenation, so it must end in a separator: "adjuntos/" gives "adjuntos/factura.pdf",
         // but "adjuntos" would give "adjuntosfactura.pdf".
         new prcgetparm(context ).execute(  "MAILCARPETAENVIOADJUNTOS", out  AV17directorioAdjuntos) ;
         /* Using cursor P00EC2 */
         pr_default.execute(0, new Object[] {AV8EmpresaId, AV9MailMensajeId});
         // execute has already fetched the first row, status 101 means no row is left, and
         // readNext at the end of the loop moves to the next message. The filter keeps only
         // outgoing ('S') messages that are neither processed nor flagged as failed, so id 0 sends
         // every pending message and any other id sends that message only while it is still
         // pending.
         while ( (pr_default.getStatus(0) != 101) )
         {
            A1EmpresaId = P00EC2_A1EmpresaId[0];
            A282MailMensajeId = P00EC2_A282MailMensajeId[0];
            A283MailMensajeTo = P00EC2_A283MailMensajeTo[0];
            A284MailMensajeSubject = P00EC2_A284MailMensajeSubject[0];
            A286MailMensajeBody = P00EC2_A286MailMensajeBody[0];
            // Line breaks are stripped from the address and the subject but not from the body;
            // MailMessage rejects a subject that contains CR or LF.
            new sacocaracteresnovisibles(context ).execute( ref  A283MailMensajeTo, out  AV18to) ;
            new sacocaracteresnovisibles(context ).execute( ref  A284MailMensajeSubject, out  AV19subject) ;
            // Everything from copying the attachments to sending sits in one try. A malformed
            // address, a missing attachment file, a rejected port or an SMTP failure therefore
            // ends in the catch, for this message alone.
            try
            {
               // The files are copied out first because cursor 1 yields only names and types, and
               // each attachment is opened from that folder.
               new prccrearadjuntos(context ).execute( ref  A1EmpresaId, ref  A282MailMensajeId) ;
               // The using blocks dispose the message, which also disposes its attachments and
               // releases their open files, and the client, whether the send succeeds or throws.
               // The cleaned address is the To line, which may hold several addresses separated by
               // commas.
               using ( System.Net.Mail.MailMessage AV20mensaje = new System.Net.Mail.MailMessage( AV14remitente, AV18to, AV19subject, A286MailMensajeBody) )
               using ( System.Net.Mail.SmtpClient AV21smtp = new System.Net.Mail.SmtpClient( AV12servidor) )
               {
                  /* Using cursor P00EC3 */
                  pr_default.execute(1, new Object[] {A1EmpresaId, A282MailMensajeId});
                  // Attachments are added in attachment id order, and a message with no attachment
                  // rows goes out with none.
                  while ( (pr_default.getStatus(1) != 101) )
                  {
                     // Each attachment is taken from where prccrearadjuntos copied it: folder, then
                     // name and type, a relative folder from the program's folder as GxFile takes it.
                     AV20mensaje.Attachments.Add( new System.Net.Mail.Attachment( System.IO.Path.Combine( context.GetPhysicalPath(), AV17directorioAdjuntos + System.IO.Path.GetFileName( StringUtil.Trim( P00EC3_A293MailMensajeBodyAttachmentFileN[0]) + StringUtil.Trim( P00EC3_A294MailMensajeBodyAttachmentFileT[0])))));
                     pr_default.readNext(1);
                  }
                  // Cursor 1 is executed again for every message, so it is closed here before the
                  // next message.
                  pr_default.close(1);
                  // An empty or blank port leaves the client's default port in place.
                  if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV13puerto)) )
                  {
                     // The text is parsed with '.' as the decimal separator and cast to int, so
                     // "587" gives 587 and "25.9" gives 25. Text that is not a number gives 0,
                     // which SmtpClient.Port rejects, so every message then fails into the catch.
                     AV21smtp.Port = (int)(NumberUtil.Val( AV13puerto, "."));
                  }
                  // The login is sent only when a user is set.
                  if ( ! String.IsNullOrEmpty(StringUtil.RTrim( AV15usuario)) )
                  {
                     AV21smtp.Credentials = new System.Net.NetworkCredential( AV15usuario, AV16clave);
                  }
                  AV21smtp.Send( AV20mensaje);
               }
               // These lines are reached only after Send returns, so the row is recorded with an
               // empty error and flag 0.
               AV22MailMensajeError = "";
               AV23MailMensajeErrorBool = 0;
            }
            catch ( Exception e )
            {
               // GetBaseException returns the innermost exception, so when an SmtpException wraps
               // a socket error, the stored text is the socket's message.
               AV22MailMensajeError = e.GetBaseException().Message;
               AV23MailMensajeErrorBool = 1;
               AV10errorMsg = AV22MailMensajeError;
               AV11error = true;
            }
            // Processed is 1 for failures too. With the error flag also set, cursor 0 will not
            // select a failed message again in a later run.
            AV24mailMensajeProcesado = 1;
            // Each outcome is written before the loop moves on, so messages already sent keep
            // their record even when a later one fails.
            new prcgrabarcorreo(context ).execute( ref  A1EmpresaId, ref  A282MailMensajeId, ref  AV22MailMensajeError, ref  AV23MailMensajeErrorBool, ref  AV24mailMensajeProcesado) ;
            pr_default.readNext(0);
         }
         pr_default.close(0);
         cleanup();
      }

      /// <summary>
      /// The caller's context stays open: its connections are the caller's to close.
      /// </summary>
      public void cleanup( )
      {
         exitApplication();
      }

      /// <summary>
      /// Each buffer is a one-element array that getResults overwrites with the current row. The
      /// provider receives them per cursor in the order getResults indexes them (for cursor 0,
      /// buf[0] is the company id and buf[4] the body), so reordering either side puts values in
      /// the wrong fields or breaks the casts.
      /// </summary>
      public override void initialize( )
      {
         AV12servidor = "";
         AV13puerto = "";
         AV14remitente = "";
         AV15usuario = "";
         AV16clave = "";
         AV17directorioAdjuntos = "";
         AV18to = "";
         AV19subject = "";
         AV22MailMensajeError = "";
         P00EC2_A1EmpresaId = new long[1] ;
         P00EC2_A282MailMensajeId = new long[1] ;
         P00EC2_A283MailMensajeTo = new string[] {""} ;
         P00EC2_A284MailMensajeSubject = new string[] {""} ;
         P00EC2_A286MailMensajeBody = new string[] {""} ;
         P00EC3_A293MailMensajeBodyAttachmentFileN = new string[] {""} ;
         P00EC3_A294MailMensajeBodyAttachmentFileT = new string[] {""} ;
         A283MailMensajeTo = "";
         A284MailMensajeSubject = "";
         A286MailMensajeBody = "";
         pr_default = new DataStoreProvider(context, new prcenviacorreosimple__default(),
            new Object[][] {
                new Object[] {
               P00EC2_A1EmpresaId, P00EC2_A282MailMensajeId, P00EC2_A283MailMensajeTo, P00EC2_A284MailMensajeSubject, P00EC2_A286MailMensajeBody
               }
               , new Object[] {
               P00EC3_A293MailMensajeBodyAttachmentFileN, P00EC3_A294MailMensajeBodyAttachmentFileT
               }
            }
         );
         context.Gx_err = 0;
      }

      /// <summary>
      /// 0 after a successful send and 1 after a failure; cursor 0 selects only rows where this
      /// column is 0.
      /// </summary>
      private short AV23MailMensajeErrorBool ;
      private short AV24mailMensajeProcesado ;
      private long AV8EmpresaId ;
      private long AV9MailMensajeId ;
      private long A1EmpresaId ;
      private long A282MailMensajeId ;
      private bool AV11error ;
      /// <summary>
      /// Holds the text of the last failing send, or "" when every send succeeded.
      /// </summary>
      private string AV10errorMsg ;
      private string AV12servidor ;
      private string AV13puerto ;
      private string AV14remitente ;
      private string AV15usuario ;
      private string AV16clave ;
      private string AV17directorioAdjuntos ;
      private string AV18to ;
      private string AV19subject ;
      private string AV22MailMensajeError ;
      private string A283MailMensajeTo ;
      private string A284MailMensajeSubject ;
      private string A286MailMensajeBody ;
      private IDataStoreProvider pr_default ;
      private long[] P00EC2_A1EmpresaId ;
      private long[] P00EC2_A282MailMensajeId ;
      private string[] P00EC2_A283MailMensajeTo ;
      private string[] P00EC2_A284MailMensajeSubject ;
      private string[] P00EC2_A286MailMensajeBody ;
      private string[] P00EC3_A293MailMensajeBodyAttachmentFileN ;
      private string[] P00EC3_A294MailMensajeBodyAttachmentFileT ;
   }

   /// <summary>
   /// Cursor 0 reads the company's pending outgoing messages (all of them when the message id is
   /// 0); cursor 1 the names and types of one message's attachments.
   /// </summary>
   public class prcenviacorreosimple__default : DataStoreHelperBase, IDataStoreHelper
   {
      /// <summary>
      /// Indexes 0 and 1 in this array are the cursor numbers that executePrivate passes to
      /// pr_default and that getResults and setParameters switch on.
      /// </summary>
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          new ForEachCursor(def[0])
         ,new ForEachCursor(def[1])
         };
      }

      /// <summary>
      /// Built on first use and then shared by every instance, since the statements never change.
      /// </summary>
      private static CursorDef[] def;
      private void cursorDefinitions( )
      {
         if ( def == null )
         {
            Object[] prmP00EC2;
            // Parameters are bound by name; cursor 0 uses @AV9MailMensajeId twice but binds it
            // once.
            prmP00EC2 = new Object[] {
            new Object[] {"@AV8EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@AV9MailMensajeId",SqlDbType.Decimal,12,0}
            };
            Object[] prmP00EC3;
            prmP00EC3 = new Object[] {
            new Object[] {"@EmpresaId",SqlDbType.Decimal,18,0} ,
            new Object[] {"@MailMensajeId",SqlDbType.Decimal,12,0}
            };
            // In cursor 0, id 0 makes the last condition true for every row, so id 0 selects all
            // of the company's pending messages and id 42 selects message 42 alone.
            def= new CursorDef[] {
                new CursorDef("P00EC2", "SELECT [EmpresaId], [MailMensajeId], [MailMensajeTo], [MailMensajeSubject], [MailMensajeBody] FROM [MailMensaje] WITH (NOLOCK) WHERE [EmpresaId] = @AV8EmpresaId and [MailMensajeEntradaSalida] = 'S' and [MailMensajeProcesado] = 0 and [MailMensajeErrorBool] = 0 and (@AV9MailMensajeId = 0 or [MailMensajeId] = @AV9MailMensajeId) ORDER BY [EmpresaId], [MailMensajeId] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00EC2, 100,0,false,false )
               ,new CursorDef("P00EC3", "SELECT [MailMensajeBodyAttachmentFileN], [MailMensajeBodyAttachmentFileT] FROM [MailMensajeAdjuntos] WITH (NOLOCK) WHERE [EmpresaId] = @EmpresaId and [MailMensajeId] = @MailMensajeId ORDER BY [EmpresaId], [MailMensajeId], [MailMensajeBodyAttachmentId] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP00EC3, 100,0,false,false )
            };
         }
      }

      /// <summary>
      /// Columns are numbered from 1 and buffer positions from 0, so column 3 (MailMensajeTo) lands
      /// in buf[2]; a NULL column comes back as 0 or "".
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
                  ((string[]) buf[3])[0] = rslt.getVarchar(4);
                  ((string[]) buf[4])[0] = rslt.getVarchar(5);
                  break;
               case 1 :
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
               // Both cursors take the company id and then the message id. The casts need boxed
               // longs, so passing an int would throw InvalidCastException.
               case 0 :
               case 1 :
                  stmt.SetParameter(1, (long)parms[0]);
                  stmt.SetParameter(2, (long)parms[1]);
                  break;
         }
      }

   }

}
