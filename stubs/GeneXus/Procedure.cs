// Stand-in for the GeneXus runtime, which no registry serves: the base class of every procedure.
using System;
using GeneXus.Application;

namespace GeneXus.Procedure
{
   public abstract class GXProcedure
   {
      protected IGxContext context;
      protected bool IsMain;
      protected MessageList GX_msglist = new MessageList( );

      public abstract void initialize( );

      // cleanup has already closed what the procedure opened; nothing else outlives it here.
      protected void exitApplication( ) { }
   }

   // A batch has no screen to show its messages on, so they go to standard output.
   public class MessageList
   {
      public void addItem( string message ) => Console.WriteLine( message );
   }
}
