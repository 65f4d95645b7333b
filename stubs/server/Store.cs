// Stand-in server: its data. Users come from data/users.json; everything the server records
// (sign-in sessions, certificates, confirmations) is kept in memory and in DataDir/state.json.
using System.Text.Json;

namespace StandIn;

public class User
{
    public Guid Id { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
    public string Email { get; set; }
    public bool Disabled { get; set; }
    public bool MustChangePassword { get; set; }
}

public class State
{
    public List<User> Users { get; set; } = new();
    public List<CertificateRecord> Certificates { get; set; } = new();
    public List<Confirmation> Confirmations { get; set; } = new();
    public List<string> ConfirmedEmails { get; set; } = new();
    public List<DocumentRecord> Documents { get; set; } = new();
    public int LastRequestId { get; set; }
    public long LastSerial { get; set; } = 0x1000;
    public int LastCrlNumber { get; set; }
}

public class Store
{
    public static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = null, WriteIndented = true, PropertyNameCaseInsensitive = true };
    private readonly string _stateFile;
    public State State { get; }
    public string DataDir { get; }

    public Store(string dataDir, string stateDir)
    {
        DataDir = dataDir;
        Directory.CreateDirectory(stateDir);
        _stateFile = Path.Combine(stateDir, "state.json");
        State = File.Exists(_stateFile)
            ? JsonSerializer.Deserialize<State>(File.ReadAllText(_stateFile), Json)
            : JsonSerializer.Deserialize<State>(File.ReadAllText(Path.Combine(dataDir, "users.json")), Json);
        Save();
    }

    public void Save()
    {
        lock (this)
            File.WriteAllText(_stateFile, JsonSerializer.Serialize(State, Json));
    }
}
