// Stand-in for the GeneXus runtime, which no registry serves: the context a procedure runs in,
// holding the datastores that the settings file names. Only what the procedures in src/ call.
using System;
using System.Collections.Generic;
using GeneXus.Data.NTier;

namespace GeneXus.Application
{
   public interface IGxContext
   {
      short Gx_err { get; set; }
      IGxDataStore GetDataStore( string name );
      void SetDefaultTheme( string theme );
      void SetSubmitInitialConfig( IGxContext context );
      void CommitDataStores( string callerName );
      void CloseConnections( );
      string GetPhysicalPath( );
   }

   public class GxContext : IGxContext
   {
      internal readonly Dictionary<string, GxDataStore> DataStores = new Dictionary<string, GxDataStore>( StringComparer.OrdinalIgnoreCase );

      public short Gx_err { get; set; }

      public IGxDataStore GetDataStore( string name ) => DataStores[name];

      // A batch has no pages, so there is no theme to apply.
      public void SetDefaultTheme( string theme ) { }

      // A queued run opens its own connections, to the datastores that its caller was set up with.
      public void SetSubmitInitialConfig( IGxContext context )
      {
         CloseConnections( );
         DataStores.Clear( );
         foreach ( KeyValuePair<string, GxDataStore> store in ((GxContext)context).DataStores )
            DataStores[store.Key] = new GxDataStore( store.Value.ConnectionString );
      }

      public void CommitDataStores( string callerName )
      {
         foreach ( GxDataStore store in DataStores.Values )
            store.Commit( );
      }

      public void CloseConnections( )
      {
         foreach ( GxDataStore store in DataStores.Values )
            store.Close( );
      }

      public string GetPhysicalPath( ) => AppContext.BaseDirectory;
   }
}
