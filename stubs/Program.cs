// Starts the stand-ins for the two servers these machines lack: SQL Server on 127.0.0.1:1433 (handing
// each stored-procedure call to PostgreSQL) and the SMTP mail service on 127.0.0.1:587.
// Settings (environment): STUB_POSTGRES, the PostgreSQL connection string; STUB_MAIL_DIR, where mail is
// saved; STUB_CERT and STUB_CERT_KEY, the PEM certificate and key that STARTTLS offers.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Jalronor.PeerReview.Stubs;

string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

var postgres = Setting("STUB_POSTGRES",
    "Host=127.0.0.1;Database=peerreview;Username=peerreview;Password=peerreview;Include Error Detail=true");
var certificate = X509Certificate2.CreateFromPemFile(Setting("STUB_CERT", "cert/localhost.crt"), Setting("STUB_CERT_KEY", "cert/localhost.key"));

Console.WriteLine("SQL Server stand-in on 127.0.0.1:1433, SMTP stand-in on 127.0.0.1:587");
await Task.WhenAll(
    new SqlServerStandIn(postgres).RunAsync(new IPEndPoint(IPAddress.Loopback, 1433)),
    SmtpStandIn.RunAsync(new IPEndPoint(IPAddress.Loopback, 587), Setting("STUB_MAIL_DIR", "mail"), certificate));
