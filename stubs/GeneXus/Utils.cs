// Stand-in for the GeneXus runtime, which no registry serves: the string, number, date, file and
// logging helpers that the procedures call. String positions are numbered from 1.
using System;
using System.Globalization;
using System.IO;
using GeneXus.Application;

namespace GeneXus.Utils
{
   public static class StringUtil
   {
      // The number with the given decimals, right-aligned in a field of the given length.
      public static string Str( decimal value, int length, int decimals ) =>
         Math.Round( value, decimals ).ToString( "F" + decimals, CultureInfo.InvariantCulture ).PadLeft( length );

      // Trim and RTrim drop blanks only; other white space, such as a tab, stays.
      public static string Trim( string value ) => value.Trim( ' ' );

      public static string RTrim( string value ) => value.TrimEnd( ' ' );

      // Trailing blanks don't count, as in fixed-length columns.
      public static int StrCmp( string left, string right ) => String.CompareOrdinal( RTrim( left ), RTrim( right ) );

      public static int Len( string value ) => value.Length;

      public static string Substring( string value, int start, int length )
      {
         int from = Math.Max( start - 1, 0 );
         return from >= value.Length ? "" : value.Substring( from, Math.Min( length, value.Length - from ) );
      }

      public static string Chr( int code ) => ((char)code).ToString( );
   }

   public static class NumberUtil
   {
      // Text that is not a number gives 0.
      public static decimal Val( string value, string decimalSeparator ) =>
         Decimal.TryParse( value.Trim( ).Replace( decimalSeparator, "." ), NumberStyles.Float, CultureInfo.InvariantCulture, out decimal number ) ? number : 0;
   }

   public static class DateTimeUtil
   {
      public static DateTime Today( IGxContext context ) => DateTime.Today;

      // The database runs on this machine, so its clock is the server's.
      public static DateTime ServerNow( IGxContext context, string dataStore ) => DateTime.Now;
   }

   public static class GXUtil
   {
      // There is no event log here: the entry goes to standard error.
      public static void SaveToEventLog( string source, Exception e ) => Console.Error.WriteLine( source + ": " + e );
   }

   public class GxFile
   {
      private readonly string baseDirectory;

      // Relative paths are taken from baseDirectory.
      public GxFile( string baseDirectory ) { this.baseDirectory = baseDirectory; }

      public string Source { get; set; }

      public void Copy( string target ) =>
         File.Copy( Path.Combine( baseDirectory, Source ), Path.Combine( baseDirectory, target ), true );
   }
}
