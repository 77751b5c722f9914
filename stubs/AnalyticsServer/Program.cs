// Stand-in for the game's analytics server, on 127.0.0.1 at the port given: prints each post and
// answers the start-up with data.json, the time in seconds and the number of devices started.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

JsonElement data = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).RootElement;
HashSet<string> devices = new();
HttpListener listener = new();
listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
listener.Start();
while (true)
{
    HttpListenerContext context = listener.GetContext();
    string page = context.Request.Url.Segments.Last(), form = new StreamReader(context.Request.InputStream).ReadToEnd();
    Console.WriteLine(page + " " + HttpUtility.UrlDecode(form));
    string answer = "";
    if (page == "on_start.php")
    {
        devices.Add(HttpUtility.ParseQueryString(form)["AID"]);
        answer = $"V|{data.GetProperty("version")}-{data.GetProperty("versionStart")}-{DateTimeOffset.UtcNow.ToUnixTimeSeconds()}-{devices.Count}"
            + $"^CP|{data.GetProperty("crossPromotion")}^R|{data.GetProperty("switches")}";
    }
    context.Response.Close(Encoding.UTF8.GetBytes(answer), false);
}
