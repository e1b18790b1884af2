// Stand-in for the GeneXus runtime, which no registry serves: the HTTP client that the batch calls
// its web page with.
using System.Net.Http;
using System.Threading;
using GeneXus.Application;

namespace GeneXus.Http.Client
{
   public class GxHttpClient
   {
      public GxHttpClient( IGxContext context ) { }

      public string BaseURL { get; set; } = "";
      public string Host { get; set; } = "";
      public int Port { get; set; } = 80;

      // Sends the request to http://Host:Port + BaseURL + name and waits for the whole answer.
      public void Execute( string method, string name )
      {
         using ( System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = Timeout.InfiniteTimeSpan } )
         using ( HttpRequestMessage request = new HttpRequestMessage( new HttpMethod( method ), "http://" + Host + ":" + Port + BaseURL + name ) )
            client.Send( request ).Dispose( );
      }
   }
}
