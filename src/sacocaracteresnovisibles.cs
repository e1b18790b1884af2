/*
 * Removes line-feed (char 10) and carriage-return (char 13) characters from a string and returns
 * the remaining characters in their original order. execute copies the input to a field, and
 * executePrivate builds the result one character at a time. The result comes back through the out
 * parameter or as the executeUdp return value, and the ref input is handed back as received. No
 * table is read or written.
 */
using System;
using System.Web;
using System.Threading;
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
namespace GeneXus.Programs {
   public class sacocaracteresnovisibles : GXProcedure
   {
      public sacocaracteresnovisibles( )
      {
         context = new GeneXus.Application.GxContext();
         GeneXus.Data.NTier.DataStoreUtil.LoadDataStores( context);
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      public sacocaracteresnovisibles( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      public void release( )
      {
      }

      /// <summary>
      /// The ref parameter is written back from AV9varchar100, which executePrivate never changes,
      /// so the caller's string stays as it was passed.
      /// </summary>
      public void execute( ref string aP0_varchar100 ,
                           out string aP1_varchar )
      {
         this.AV9varchar100 = aP0_varchar100;
         this.AV8varchar = "" ;
         initialize();
         executePrivate();
         aP0_varchar100=this.AV9varchar100;
         aP1_varchar=this.AV8varchar;
      }

      /// <summary>
      /// Returns the cleaned string as the method result.
      /// </summary>
      public string executeUdp( ref string aP0_varchar100 )
      {
         this.AV9varchar100 = aP0_varchar100;
         this.AV8varchar = "" ;
         initialize();
         executePrivate();
         aP0_varchar100=this.AV9varchar100;
         aP1_varchar=this.AV8varchar;
         return AV8varchar ;
      }

      /// <summary>
      /// Queues the work on the thread pool and returns immediately. The new instance is set up
      /// with the caller's submit configuration.
      /// </summary>
      public void executeSubmit( ref string aP0_varchar100 ,
                                 out string aP1_varchar )
      {
         sacocaracteresnovisibles objsacocaracteresnovisibles;
         objsacocaracteresnovisibles = new sacocaracteresnovisibles();
         objsacocaracteresnovisibles.AV9varchar100 = aP0_varchar100;
         objsacocaracteresnovisibles.AV8varchar = "" ;
         objsacocaracteresnovisibles.context.SetSubmitInitialConfig(context);
         objsacocaracteresnovisibles.initialize();
         System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(executePrivateCatch), objsacocaracteresnovisibles);
         aP0_varchar100=this.AV9varchar100;
         aP1_varchar=this.AV8varchar;
      }

      private void executePrivateCatch( Object stateInfo )
      {
         try
         {
            ((sacocaracteresnovisibles)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog("Design", e);
            throw;
         }
      }

      /// <summary>
      /// Example: "ab\r\ncd" keeps a, b, c and d and gives "abcd". Tabs and other control
      /// characters are kept, and an empty input gives "".
      /// </summary>
      void executePrivate( )
      {
         AV8varchar = "";
         // StringUtil.Substring is used with 1-based positions here, so the index runs from 1 to
         // Len inclusive.
         AV10i = 1;
         while ( AV10i <= StringUtil.Len( AV9varchar100) )
         {
            // Each character is compared as a one-character string against Chr(10) and Chr(13),
            // and it is appended only when it matches neither.
            if ( ( StringUtil.StrCmp(StringUtil.Substring( AV9varchar100, AV10i, 1), StringUtil.Chr( 10)) != 0 ) && ( StringUtil.StrCmp(StringUtil.Substring( AV9varchar100, AV10i, 1), StringUtil.Chr( 13)) != 0 ) )
            {
               AV8varchar = AV8varchar + StringUtil.Substring( AV9varchar100, AV10i, 1);
            }
            AV10i = (short)(AV10i+1);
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
      /// Only the context's error code is reset here, because there are no buffers or cursors to
      /// set up.
      /// </summary>
      public override void initialize( )
      {
         context.Gx_err = 0;
         /* GeneXus formulas. */
      }

      private short AV10i ;
      private string AV9varchar100 ;
      private string AV8varchar ;
      private string aP0_varchar100 ;
      private string aP1_varchar ;
   }

}
