// Stand-in for the GeneXus runtime, which no registry serves: which settings file the program reads.
namespace GeneXus.Configuration
{
   public static class Config
   {
      // Set by the argument \config:FILE; when empty, settings.config beside the program is read.
      public static string ConfigFileName { get; set; }
   }
}
