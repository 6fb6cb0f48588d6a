/*
 * Shared helpers for every test class: a single in-process host and HttpClient, built on first use
 * of Api, plus JSON calls that throw on any non-success status, and direct row inserts into
 * PostgreSQL that bypass the application.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;

namespace Jalronor.PeerReview.Tests;

// One host for all tests: the real Program, against the stand-ins and PostgreSQL that
// stubs/setup.sh starts.
internal static class Api
{
    public static readonly WebApplicationFactory<Program> Factory = new();
    /// <summary>
    /// Static fields are initialised in textual order, so Factory must stay above Client, which is
    /// created from it.
    /// </summary>
    public static readonly HttpClient Client = Factory.CreateClient();

    /// <summary>
    /// This is read from the host's own configuration, so repositories built in tests use the same
    /// database as the application.
    /// </summary>
    public static string ConnectionString =>
        Factory.Services.GetRequiredService<IConfiguration>().GetConnectionString("DbConnection")!;

    public static string RepositoryRoot
    {
        get
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            // The loop climbs from the build output folder towards the root; if no folder holds
            // the solution file, Parent becomes null and the next check throws.
            while (!File.Exists(Path.Combine(folder.FullName, "Jalronor.PeerReview.sln")))
            {
                folder = folder.Parent!;
            }
            return folder.FullName;
        }
    }

    public static string Unique(string prefix) => $"{prefix}-{Guid.NewGuid():N}";

    /// <summary>
    /// Random.Shared.Next excludes the upper bound, so ids fall between 1,000,000 and int.MaxValue
    /// - 1; they are random, not checked against stored rows.
    /// </summary>
    public static int UniqueId() => Random.Shared.Next(1_000_000, int.MaxValue);

    public static async Task<JsonElement> GetJsonAsync(string url)
    {
        var response = await Client.GetAsync(url);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    public static async Task<JsonElement> PostJsonAsync(string url, object body)
    {
        var response = await Client.PostAsJsonAsync(url, body);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    // Fills the tables that only outside systems write (ORCID imports, invitations).
    public static async Task InsertRowsAsync(string table, string[] columns, params object[][] rows)
    {
        var connection = Environment.GetEnvironmentVariable("STUB_POSTGRES")
            ?? "Host=127.0.0.1;Database=peerreview;Username=peerreview;Password=peerreview";
        await using var source = NpgsqlDataSource.Create(connection);
        foreach (var row in rows)
        {
            // Names are spliced in unquoted and values go as positional parameters, one command
            // per row: columns {"JobId", "Status"} give INSERT INTO Invitation (JobId, Status)
            // VALUES ($1, $2).
            await using var command = source.CreateCommand(
                $"INSERT INTO {table} ({string.Join(", ", columns)}) VALUES ({string.Join(", ", columns.Select((_, i) => $"${i + 1}"))})");
            foreach (var value in row)
            {
                // No type is set, so Npgsql infers it from the CLR value, for example text for a
                // string.
                command.Parameters.Add(new NpgsqlParameter { Value = value });
            }
            await command.ExecuteNonQueryAsync();
        }
    }
}
