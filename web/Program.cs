// Host of the page MainEnviarCorreosEE.aspx, which the batch calls when CMD_CORREO is not 1: it
// sends the mail of the company whose id is the query ("?15") through prcenviacorreo, and answers
// with the error text when there is one. \config:FILE picks the settings file, as for the batch.
using GeneXus.Configuration;
using GeneXus.Programs;
using GeneXus.Utils;

foreach (string a in args.Where(a => a.StartsWith(@"\config:")))
   Config.ConfigFileName = a.Substring(8);
WebApplication app = WebApplication.Create(args.Where(a => !a.StartsWith(@"\config:")).ToArray());
new prcgetparm().execute("BASEURL", out string baseUrl);
app.MapGet(baseUrl + "MainEnviarCorreosEE.aspx", (HttpRequest request) =>
{
   new prcenviacorreo().execute((long)NumberUtil.Val(request.QueryString.ToString().TrimStart('?'), "."), out string errorMsg, out bool error);
   return error ? errorMsg : "";
});
app.Run();
