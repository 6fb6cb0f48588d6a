// Stand-in for the mail service that the welcome email goes to: an SMTP server from the SmtpServer
// package with STARTTLS and AUTH (any login is taken) that saves every message it accepts as a .eml
// file in a folder. It delivers nothing further.
using System.Buffers;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace Jalronor.PeerReview.Stubs;

public class SmtpStandIn : MessageStore
{
    private readonly string _folder;

    public SmtpStandIn(string folder)
    {
        _folder = folder;
        Directory.CreateDirectory(folder);
    }

    public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction,
        ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
    {
        var path = Path.Combine(_folder, $"{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}-{Guid.NewGuid():N}.eml");
        await using var file = File.Create(path);
        foreach (var segment in buffer)
        {
            await file.WriteAsync(segment, cancellationToken);
        }
        return SmtpResponse.Ok;
    }

    public static Task RunAsync(IPEndPoint endpoint, string folder, X509Certificate2 certificate)
    {
        var options = new SmtpServerOptionsBuilder()
            .ServerName("localhost")
            .Endpoint(builder => builder.Endpoint(endpoint).Certificate(certificate).AuthenticationRequired())
            .Build();
        var services = new SmtpServer.ComponentModel.ServiceProvider();
        services.Add(new SmtpStandIn(folder));
        services.Add(new DelegatingUserAuthenticator((user, password) => user.Length > 0));
        return new SmtpServer.SmtpServer(options, services).StartAsync(CancellationToken.None);
    }
}
