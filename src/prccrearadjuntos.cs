/*
 * Copies every stored attachment of one mail message into a folder on disk. The procedure reads
 * the folder path through prcgetparm, opens a cursor for the message row matching the company and
 * message ids, then walks that message's attachment rows and copies each stored file to the folder
 * under its trimmed name plus trimmed type. The second class defines the two SQL cursors, binds
 * their parameters and fills the one-element buffer arrays that the procedure reads after each
 * fetch. initialize must run before executePrivate because it builds the data-store provider and
 * those buffers.
 */
using System;
using System.Data;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Procedure;
using GeneXus.Programs;
using GeneXus.Utils;
namespace GeneXus.Programs
{
	public class prccrearadjuntos : GXProcedure
	{
		public prccrearadjuntos( )
		{
			// This constructor owns a fresh context, so IsMain is true and cleanup will close its
			// connections.
			context = new GxContext( ) ;
			DataStoreUtil.LoadDataStores( context);
			dsCouldAPP = context.GetDataStore( "CouldAPP");
			dsDefault = context.GetDataStore( "Default");
			IsMain = true;
			context.SetDefaultTheme("Classic");
		}

		/// <summary>
		/// This constructor shares the caller's context; IsMain is false, so cleanup leaves the
		/// caller's connections open.
		/// </summary>
		public prccrearadjuntos( IGxContext context )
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
		/// Both ref values are only read during the run, so the caller gets back the same ids it
		/// passed in.
		/// </summary>
		public void execute( ref long aP0_EmpresaId ,
							 ref long aP1_MailMensajeId )
		{
			this.AV8EmpresaId = aP0_EmpresaId;
			this.AV9MailMensajeId = aP1_MailMensajeId;
			initialize();
			executePrivate();
			aP0_EmpresaId=this.AV8EmpresaId;
			aP1_MailMensajeId=this.AV9MailMensajeId;
		}

		public long executeUdp( ref long aP0_EmpresaId )
		{
			this.AV8EmpresaId = aP0_EmpresaId;
			this.AV9MailMensajeId = aP1_MailMensajeId;
			initialize();
			executePrivate();
			aP0_EmpresaId=this.AV8EmpresaId;
			aP1_MailMensajeId=this.AV9MailMensajeId;
			// The returned value is the message id held after the run.
			return AV9MailMensajeId ;
		}

		/// <summary>
		/// Runs on a separate instance on a thread-pool thread and returns before the copying
		/// finishes; the ref arguments receive this instance's fields, not the worker's.
		/// </summary>
		public void executeSubmit( ref long aP0_EmpresaId ,
								   ref long aP1_MailMensajeId )
		{
			prccrearadjuntos objprccrearadjuntos;
			objprccrearadjuntos = new prccrearadjuntos();
			objprccrearadjuntos.AV8EmpresaId = aP0_EmpresaId;
			objprccrearadjuntos.AV9MailMensajeId = aP1_MailMensajeId;
			objprccrearadjuntos.context.SetSubmitInitialConfig(context);
			objprccrearadjuntos.initialize();
			System.Threading.ThreadPool.QueueUserWorkItem( new System.Threading.WaitCallback( executePrivateCatch ),objprccrearadjuntos);
			aP0_EmpresaId=this.AV8EmpresaId;
			aP1_MailMensajeId=this.AV9MailMensajeId;
		}

		private void executePrivateCatch( object stateInfo )
		{
			try
			{
				((prccrearadjuntos)stateInfo).executePrivate();
			}
			catch (Exception e)
			{
				// The exception is logged and then rethrown on the worker thread, where no caller
				// of executeSubmit can catch it.
				GXUtil.SaveToEventLog("Design", e);
				throw e;
			}
		}

		void executePrivate( )
		{
			// The folder is joined to file names by plain concatenation, so it needs a trailing
			// separator for the files to land inside it.
			new prcgetparm(context ).execute( "MAILCARPETAENVIOADJUNTOS", out  AV11directorioAdjuntos) ;
			/* Using cursor P006X2 */
			pr_default.execute(0, new Object[] {AV8EmpresaId, AV9MailMensajeId});
			// Status 101 marks the end of the cursor's rows.
			while ( (pr_default.getStatus(0) != 101) )
			{
				A282MailMensajeId = P006X2_A282MailMensajeId[0];
				A1EmpresaId = P006X2_A1EmpresaId[0];
				/* Using cursor P006X3 */
				pr_default.execute(1, new Object[] {A1EmpresaId, A282MailMensajeId});
				while ( (pr_default.getStatus(1) != 101) )
				{
					A293MailMensajeBodyAttachmentFileN = P006X3_A293MailMensajeBodyAttachmentFileN[0];
					A294MailMensajeBodyAttachmentFileT = P006X3_A294MailMensajeBodyAttachmentFileT[0];
					A291MailMensajeBodyAttachmentId = P006X3_A291MailMensajeBodyAttachmentId[0];
					A292MailMensajeBodyAttachmentFile = P006X3_A292MailMensajeBodyAttachmentFile[0];
					// A new GxFile is made for each attachment, and its Source is the file
					// produced for the BLOB column by getResults.
					AV10file = new GxFile(context.GetPhysicalPath());
					AV10file.Source = A292MailMensajeBodyAttachmentFile;
					// For example, folder "C:\adj\", name " informe " and type ".pdf" give
					// "C:\adj\informe.pdf"; GetFileName drops any directory part of the combined
					// name, so the copy stays in the folder.
					AV12realFileName = AV11directorioAdjuntos + System.IO.Path.GetFileName( StringUtil.Trim( A293MailMensajeBodyAttachmentFileN) + StringUtil.Trim( A294MailMensajeBodyAttachmentFileT));
					AV10file.Copy(AV12realFileName);
					pr_default.readNext(1);
				}
				pr_default.close(1);
				// The outer loop stops after the first message row; the query filters on both key
				// columns, so no further row is expected.
				if (true) break;
			}
			pr_default.close(0);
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
		}

		public override void initialize( )
		{
			AV11directorioAdjuntos = "";
			scmdbuf = "";
			P006X2_A282MailMensajeId = new long[1] ;
			P006X2_A1EmpresaId = new long[1] ;
			P006X3_A1EmpresaId = new long[1] ;
			P006X3_A282MailMensajeId = new long[1] ;
			P006X3_A293MailMensajeBodyAttachmentFileN = new string[] {""} ;
			P006X3_A294MailMensajeBodyAttachmentFileT = new string[] {""} ;
			P006X3_A291MailMensajeBodyAttachmentId = new long[1] ;
			P006X3_A292MailMensajeBodyAttachmentFile = new string[] {""} ;
			A293MailMensajeBodyAttachmentFileN = "";
			A294MailMensajeBodyAttachmentFileT = "";
			A292MailMensajeBodyAttachmentFile = "";
			AV10file = new GxFile(context.GetPhysicalPath());
			AV12realFileName = "";
			// The buffer groups are matched to cursors by position: group 0 receives the message
			// row and group 1 the attachment row, in the same order getResults writes them.
			pr_default = new DataStoreProvider(context, new prccrearadjuntos__default(),
				new Object[][] {
					new Object[] {
					P006X2_A282MailMensajeId, P006X2_A1EmpresaId
					}
					, new Object[] {
					P006X3_A1EmpresaId, P006X3_A282MailMensajeId, P006X3_A293MailMensajeBodyAttachmentFileN, P006X3_A294MailMensajeBodyAttachmentFileT, P006X3_A291MailMensajeBodyAttachmentId, P006X3_A292MailMensajeBodyAttachmentFile
					}
				}
			);
			context.Gx_err = 0;
		}

		private String scmdbuf ;
		private long aP0_EmpresaId ;
		private long aP1_MailMensajeId ;
		private long AV8EmpresaId ;
		private long AV9MailMensajeId ;
		private long A282MailMensajeId ;
		private long A1EmpresaId ;
		private long A291MailMensajeBodyAttachmentId ;
		private IGxDataStore dsCouldAPP ;
		private IGxDataStore dsDefault ;
		private IDataStoreProvider pr_default ;
		private long[] P006X2_A282MailMensajeId ;
		private long[] P006X2_A1EmpresaId ;
		private long[] P006X3_A1EmpresaId ;
		private long[] P006X3_A282MailMensajeId ;
		private String[] P006X3_A293MailMensajeBodyAttachmentFileN ;
		private String[] P006X3_A294MailMensajeBodyAttachmentFileT ;
		private long[] P006X3_A291MailMensajeBodyAttachmentId ;
		private String[] P006X3_A292MailMensajeBodyAttachmentFile ;
		private String AV11directorioAdjuntos ;
		private String A293MailMensajeBodyAttachmentFileN ;
		private String A294MailMensajeBodyAttachmentFileT ;
		private String AV12realFileName ;
		private String A292MailMensajeBodyAttachmentFile ;
		private GxFile AV10file ;
	}

	/// <summary>
	/// Supplies the cursor definitions, parameter binding and row reading for the procedure's
	/// data-store provider.
	/// </summary>
	public class prccrearadjuntos__default : DataStoreHelperBase, IDataStoreHelper
	{
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
					new ForEachCursor(def[0])
					,new ForEachCursor(def[1])
			};
		}

		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			// The definitions are built once and cached in a static field shared by all instances.
			if ( def == null )
			{
				Object[] prmP006X2 ;
				prmP006X2 = new Object[] {
				new Object[] {"@AV8EmpresaId",SqlDbType.Decimal,18,0} ,
				new Object[] {"@AV9MailMensajeId",SqlDbType.Decimal,12,0}
				} ;
				Object[] prmP006X3 ;
				prmP006X3 = new Object[] {
				new Object[] {"@EmpresaId",SqlDbType.Decimal,18,0} ,
				new Object[] {"@MailMensajeId",SqlDbType.Decimal,12,0}
				} ;
				 def = new CursorDef[] {
					 new CursorDef("P006X2", "SELECT [MailMensajeId], [EmpresaId] FROM [MailMensaje] WITH (NOLOCK) WHERE [EmpresaId] = @AV8EmpresaId and [MailMensajeId] = @AV9MailMensajeId ORDER BY [EmpresaId], [MailMensajeId] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP006X2, 1, 0 ,true, true )
					,new CursorDef("P006X3", "SELECT [EmpresaId], [MailMensajeId], [MailMensajeBodyAttachmentFileN], [MailMensajeBodyAttachmentFileT], [MailMensajeBodyAttachmentId], [MailMensajeBodyAttachmentFile] FROM [MailMensajeAdjuntos] WITH (NOLOCK) WHERE [EmpresaId] = @EmpresaId and [MailMensajeId] = @MailMensajeId ORDER BY [EmpresaId], [MailMensajeId] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP006X3, 100, 0 ,false, false )
				};
			}
		}

		/// <summary>
		/// Each buf index matches the array order given in initialize for the same cursor.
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
						return;
					case 1 :
						((long[]) buf[0])[0] = rslt.getLong(1);
						((long[]) buf[1])[0] = rslt.getLong(2);
						((String[]) buf[2])[0] = rslt.getVarchar(3);
						((String[]) buf[3])[0] = rslt.getVarchar(4);
						((long[]) buf[4])[0] = rslt.getLong(5);
						((String[]) buf[5])[0] = rslt.getBLOBFile(6, rslt.getVarchar(4), rslt.getVarchar(3));
						return;
			}
		}

		public void setParameters( int cursor ,
								   IFieldSetter stmt ,
								   Object[] parms )
		{
			switch ( cursor )
			{
					case 0 :
						// Both cursors take the company id first and the message id second, each
						// as a long.
						stmt.SetParameter(1, (long)parms[0]);
						stmt.SetParameter(2, (long)parms[1]);
						return;
					case 1 :
						stmt.SetParameter(1, (long)parms[0]);
						stmt.SetParameter(2, (long)parms[1]);
						return;
			}
		}
	}

}
