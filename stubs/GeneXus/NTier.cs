// Stand-in for the GeneXus runtime, which no registry serves: datastores, cursors and the provider
// that runs the procedures' SQL Server statements on SQLite through Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using GeneXus.Application;
using GeneXus.Configuration;
using GeneXus.Data;
using Microsoft.Data.Sqlite;

namespace GeneXus.Data.NTier
{
   public static class DataStoreUtil
   {
      // Settings file: <datastore name="..." connection="Data Source=FILE" /> elements under its root.
      public static void LoadDataStores( IGxContext context )
      {
         string file = String.IsNullOrEmpty( Config.ConfigFileName ) ? Path.Combine( AppContext.BaseDirectory, "settings.config" ) : Config.ConfigFileName;
         foreach ( XElement store in XDocument.Load( file ).Root.Elements( "datastore" ) )
            ((GxContext)context).DataStores[(string)store.Attribute( "name" )] = new GxDataStore( (string)store.Attribute( "connection" ) );
      }
   }

   public interface IGxDataStore
   {
      SmartCacheProvider SmartCacheProvider { get; }
   }

   // Nothing is cached, so there is nothing to drop when a table changes.
   public class SmartCacheProvider
   {
      public void SetUpdated( string table ) { }
   }

   // One connection, opened on first use. A write opens a transaction on it, which holds the write
   // lock until commit or close; reads outside one see what is committed.
   public class GxDataStore : IGxDataStore
   {
      internal readonly string ConnectionString;
      private SqliteConnection connection;
      private SqliteTransaction transaction;

      public SmartCacheProvider SmartCacheProvider { get; } = new SmartCacheProvider( );

      internal GxDataStore( string connectionString ) { ConnectionString = connectionString; }

      internal SqliteCommand CreateCommand( string statement, bool write )
      {
         if ( connection == null )
         {
            connection = new SqliteConnection( ConnectionString );
            connection.Open( );
            // Write-ahead logging lets one context read while another writes.
            using ( SqliteCommand wal = connection.CreateCommand( ) )
            {
               wal.CommandText = "PRAGMA journal_mode=WAL";
               wal.ExecuteNonQuery( );
            }
         }
         if ( write )
            transaction ??= connection.BeginTransaction( deferred: false );
         SqliteCommand command = connection.CreateCommand( );
         command.Transaction = transaction;
         command.CommandText = statement;
         return command;
      }

      internal void Commit( )
      {
         transaction?.Commit( );
         transaction = null;
      }

      // What was not committed is rolled back.
      internal void Close( )
      {
         transaction?.Dispose( );
         transaction = null;
         connection?.Dispose( );
         connection = null;
      }
   }

   public interface IDataStoreHelper
   {
      ICursor[] getCursors( );
      void getResults( int cursor, IFieldGetter rslt, Object[] buf );
      void setParameters( int cursor, IFieldSetter stmt, Object[] parms );
      Object[] getDynamicStatement( int cursor, IGxContext context, Object[] dynConstraints );
   }

   public class DataStoreHelperBase
   {
      // Only cursors built at run time have a dynamic statement.
      public virtual Object[] getDynamicStatement( int cursor, IGxContext context, Object[] dynConstraints ) => null;
   }

   public class CursorDef
   {
      internal readonly string Statement;
      internal readonly Object[] ParmBinds;

      public CursorDef( string name, string statement, bool forUpdate, int errorMask, bool hold, IDataStoreHelper parent, Object[] parmBinds, int blockSize, int cacheCategory, bool hasBlobs, bool firstOnly )
         : this( name, statement, errorMask, parmBinds ) { }

      public CursorDef( string name, string statement, int errorMask, Object[] parmBinds )
      {
         Statement = statement;
         ParmBinds = parmBinds;
      }
   }

   public interface ICursor { }

   public abstract class Cursor : ICursor
   {
      internal readonly CursorDef Def;
      internal SqliteCommand Command;
      internal Queue<Object[]> Rows;
      internal int Status;

      protected Cursor( CursorDef def ) { Def = def; }

      internal abstract void Open( );

      internal void Close( )
      {
         Command?.Dispose( );
         Rows = null;
         Command = null;
      }
   }

   public class ForEachCursor : Cursor
   {
      public ForEachCursor( CursorDef def ) : base( def ) { }

      // The rows are read at once, so that no statement stays open, on an older snapshot of the
      // database, while the procedure writes.
      internal override void Open( )
      {
         Rows = new Queue<Object[]>( );
         using ( SqliteDataReader reader = Command.ExecuteReader( ) )
            while ( reader.Read( ) )
            {
               Object[] row = new Object[reader.FieldCount];
               reader.GetValues( row );
               Rows.Enqueue( row );
            }
      }
   }

   public class UpdateCursor : Cursor
   {
      public UpdateCursor( CursorDef def ) : base( def ) { }

      internal override void Open( ) => Command.ExecuteNonQuery( );
   }

   public interface IDataStoreProvider
   {
      void dynParam( int cursor, Object[] dynConstraints );
      void execute( int cursor, Object[] parms );
      void readNext( int cursor );
      int getStatus( int cursor );
      void close( int cursor );
   }

   public class DataStoreProvider : IDataStoreProvider
   {
      private const int EndOfData = 101;
      private readonly IGxContext context;
      private readonly IDataStoreHelper helper;
      private readonly Object[][] buffers;
      private readonly ICursor[] cursors;
      private readonly Object[][] dynamicStatements;

      // buffers: for each cursor, the arrays that getResults fills with the current row.
      public DataStoreProvider( IGxContext context, IDataStoreHelper helper, Object[][] buffers )
      {
         this.context = context;
         this.helper = helper;
         this.buffers = buffers;
         cursors = helper.getCursors( );
         dynamicStatements = new Object[cursors.Length][];
      }

      // dynConstraints: the values the statement is built from, then their types.
      public void dynParam( int cursor, Object[] dynConstraints )
      {
         dynamicStatements[cursor] = helper.getDynamicStatement( cursor, context, (Object[])dynConstraints[0] );
      }

      public void execute( int cursor, Object[] parms )
      {
         Cursor current = (Cursor)cursors[cursor];
         string statement = current.Def.Statement;
         short[] skipFlags = new short[current.Def.ParmBinds.Length];
         if ( dynamicStatements[cursor] != null )
         {
            // A dynamic statement leaves out the parameters whose skip flag is set; setParameters
            // gets the flags first, then the values.
            statement = (string)dynamicStatements[cursor][0];
            skipFlags = (short[])dynamicStatements[cursor][1];
            Object[] flagged = new Object[skipFlags.Length + parms.Length];
            for ( int i = 0; i < skipFlags.Length; i++ )
               flagged[i] = skipFlags[i];
            parms.CopyTo( flagged, skipFlags.Length );
            parms = flagged;
         }
         List<string> names = new List<string>( );
         for ( int i = 0; i < current.Def.ParmBinds.Length; i++ )
            if ( skipFlags[i] == 0 )
               names.Add( (string)((Object[])current.Def.ParmBinds[i])[0] );
         current.Close( );
         current.Command = ((GxDataStore)context.GetDataStore( "Default" )).CreateCommand( ForSqlite( statement ), current is UpdateCursor );
         helper.setParameters( cursor, new FieldSetter( current.Command, names ), parms );
         current.Open( );
         if ( current.Rows != null )
            readNext( cursor );
      }

      public void readNext( int cursor )
      {
         Cursor current = (Cursor)cursors[cursor];
         if ( current.Rows.Count > 0 )
         {
            current.Status = 0;
            helper.getResults( cursor, new FieldGetter( current.Rows.Dequeue( ) ), buffers[cursor] );
         }
         else
            current.Status = EndOfData;
      }

      public int getStatus( int cursor ) => ((Cursor)cursors[cursor]).Status;

      public void close( int cursor ) => ((Cursor)cursors[cursor]).Close( );

      // SQLite takes brackets and @name parameters as they are; it has no lock hints and puts
      // LIMIT where SQL Server puts TOP.
      internal static string ForSqlite( string statement )
      {
         statement = Regex.Replace( statement, @"\s+WITH\s*\((NOLOCK|UPDLOCK)\)", "", RegexOptions.IgnoreCase );
         Match top = Regex.Match( statement, @"^\s*SELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase );
         return top.Success ? "SELECT " + statement.Substring( top.Length ) + " LIMIT " + top.Groups[1].Value : statement;
      }
   }
}
