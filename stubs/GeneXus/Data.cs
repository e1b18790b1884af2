// Stand-in for the GeneXus runtime, which no registry serves: how a cursor reads its columns and
// binds its parameters, over Microsoft.Data.Sqlite. Columns and parameters are numbered from 1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;

namespace GeneXus.Data
{
   public static class GxErrorMask
   {
      public const int GX_NOMASK = 0;
      public const int GX_MASKLOOPLOCK = 1;
   }

   public interface IFieldGetter
   {
      long getLong( int id );
      short getShort( int id );
      string getVarchar( int id );
      string getString( int id, int size );
      DateTime getGXDateTime( int id );
      string getBLOBFile( int id, string fileType, string fileName );
   }

   public interface IFieldSetter
   {
      void SetParameter( int id, long value );
      void SetParameter( int id, short value );
      void SetParameter( int id, string value );
      void SetParameter( int id, DateTime value );
      void SetParameterDatetime( int id, DateTime value );
   }

   internal class FieldGetter : IFieldGetter
   {
      private readonly Object[] row;

      // row: the values of one row as SQLite gives them, read before the procedure handles it.
      internal FieldGetter( Object[] row ) { this.row = row; }

      private bool isNull( int id ) => row[id - 1] is DBNull;

      public long getLong( int id ) => isNull( id ) ? 0 : Convert.ToInt64( row[id - 1], CultureInfo.InvariantCulture );

      public short getShort( int id ) => isNull( id ) ? (short)0 : Convert.ToInt16( row[id - 1], CultureInfo.InvariantCulture );

      public string getVarchar( int id ) => isNull( id ) ? "" : Convert.ToString( row[id - 1], CultureInfo.InvariantCulture );

      // A fixed-length column comes back blank-padded to its size.
      public string getString( int id, int size ) => getVarchar( id ).PadRight( size );

      public DateTime getGXDateTime( int id ) => isNull( id ) ? DateTime.MinValue : Convert.ToDateTime( row[id - 1], CultureInfo.InvariantCulture );

      // The blob is written to a file of its own, whose path is the value; the caller names the copy.
      public string getBLOBFile( int id, string fileType, string fileName )
      {
         string path = Path.GetTempFileName( );
         File.WriteAllBytes( path, isNull( id ) ? Array.Empty<byte>( ) : (byte[])row[id - 1] );
         return path;
      }
   }

   internal class FieldSetter : IFieldSetter
   {
      private readonly SqliteCommand command;
      private readonly List<string> names;

      // names: the statement's parameters in the order that setParameters numbers them.
      internal FieldSetter( SqliteCommand command, List<string> names )
      {
         this.command = command;
         this.names = names;
      }

      private void set( int id, object value ) => command.Parameters.AddWithValue( names[id - 1], value );

      public void SetParameter( int id, long value ) => set( id, value );

      public void SetParameter( int id, short value ) => set( id, value );

      public void SetParameter( int id, string value ) => set( id, value );

      public void SetParameter( int id, DateTime value ) => set( id, value );

      public void SetParameterDatetime( int id, DateTime value ) => set( id, value );
   }
}
