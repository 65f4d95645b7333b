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

public class Client
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string LastName { get; set; }
    public string FirstName { get; set; }
    public string MiddleName { get; set; }
    public string FIO => $"{LastName} {FirstName} {MiddleName}".Trim();
    public string PassportSerial { get; set; }
    public string PassportNumber { get; set; }
    public int PassportTypeId { get; set; }
    public string PassportIssuedBy { get; set; }
    public DateTime? PassportIssuedOn { get; set; }
    public int SubjectTypeId { get; set; }
    public int SubjectSubTypeId { get; set; }
    public int AuthorityTypeId { get; set; }
}

public class CertificateRecord
{
    public Guid Id { get; set; }
    public Guid SubjectId { get; set; }
    public int RequestId { get; set; }
    public string CSR { get; set; }
    public string CommonName { get; set; }
    public string SubjectDN { get; set; }
    public string EMail { get; set; }
    public DateTime SubmittedWhen { get; set; }
    public DateTime? ResolvedWhen { get; set; }
    public DateTime? NotBefore { get; set; }
    public DateTime? NotAfter { get; set; }
    public string SerialNumber { get; set; }
    public string Thumbprint { get; set; }
    public string RawCertificate { get; set; }
    public int Disposition { get; set; }
    public int RevocationReason { get; set; }
    public string RevocationReasonComment { get; set; }
    public DateTime? RevokedWhen { get; set; }
    public int? PausedDays { get; set; }
    public string TokenSerialNumber { get; set; }
    public string XadesXml { get; set; }
    public bool IsCertificateWrittenToSmartCard { get; set; }
}

public class Confirmation
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string Email { get; set; }
    public string CheckCode { get; set; }
}

public class DocumentRecord
{
    public Guid Id { get; set; }
    public Guid OwnerEntityId { get; set; }
    public int ReportDocumentType { get; set; }
    public string Sha256 { get; set; }
    public int RevokeResumeAction { get; set; }
    public int Reason { get; set; }
    public int? PausedDays { get; set; }
}

public class SoftVersion
{
    public string SoftName { get; set; }
    public string Version { get; set; }
}

public class State
{
    public List<User> Users { get; set; } = new();
    public List<Client> Clients { get; set; } = new();
    public List<SoftVersion> SoftVersions { get; set; } = new();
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
