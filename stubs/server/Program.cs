// Stand-in server for what the program calls over HTTP: the Keycloak-style sign-in pages and token
// endpoint (SignIn.cs), the CA's REST API (CaApi.cs) and the time-stamping authority (Tsa.cs).
// Codes that a real service would mail or text are written to its log.
using StandIn;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.Logging.AddSimpleConsole(o => { o.SingleLine = true; o.TimestampFormat = "HH:mm:ss "; });
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
var app = builder.Build();

string dataDir = app.Configuration["DataDir"] ?? Path.Combine(AppContext.BaseDirectory, "state");
var store = Program.Store = new Store(Path.Combine(AppContext.BaseDirectory, "data"), dataDir);
var log = app.Logger;

SignIn.Map(app, store, log);
if (File.Exists(Path.Combine(AppContext.BaseDirectory, "data", "ca", "issuing.key")))
{
    var ca = new TestCa(Path.Combine(AppContext.BaseDirectory, "data", "ca"), store);
    CaApi.Map(app, store, ca, log);
    Tsa.Map(app, ca);
}
// Started by the tests: end with the test process.
if (int.TryParse(app.Configuration["ParentPid"], out int parentPid))
    _ = Task.Run(async () =>
    {
        while (true)
        {
            await Task.Delay(1000);
            try { if (System.Diagnostics.Process.GetProcessById(parentPid).HasExited) break; }
            catch (ArgumentException) { break; }
        }
        Environment.Exit(0);
    });
app.Run();

public partial class Program
{
    public static Store Store;
}
