/*
 * Exercises the user endpoints over HTTP: registering a user, refusing a repeated email, the
 * password creation email that registration writes, and saving and reading the fuller profile.
 * NewUser and Profile give each call a fresh address from Api.Unique, so one test's records do not
 * collide with another's. The mail test reads the .eml files under stubs/mail in the repository
 * root and finds its message by recipient address.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Jalronor.PeerReview.Database.Model;
using MimeKit;

namespace Jalronor.PeerReview.Tests;

public class UserInfoTests
{
    /// <summary>
    /// Internal, so other classes in the test assembly can use it. The email is made unique on each
    /// call because insert refuses an address it has already stored.
    /// </summary>
    internal static UserInfo NewUser(string firstName = "Ada") => new UserInfo
    {
        Title = "Dr", FirstName = firstName, LastName = "Lovelace", MobileNo = "5550100",
        Email = Api.Unique("ada") + "@example.org", AccademicDegree = "PhD", country = "Norway"
    };

    [Fact]
    public async Task InsertGivesTheNewIdAndGetGivesTheUserBack()
    {
        var user = NewUser();

        var inserted = await Api.PostJsonAsync("/api/UserInfo/insert", user);
        var stored = await Api.Client.GetFromJsonAsync<UserInfo>($"/api/UserInfo/Get?EmailId={user.Email}");

        // Insert answers with a JSON object whose userid property holds the new positive id, and
        // Get by email must return that same value as Id.
        Assert.True(inserted.GetProperty("userid").GetInt32() > 0);
        Assert.Equal(inserted.GetProperty("userid").GetInt32(), stored!.Id);
        Assert.Equal(("Dr", "Ada", "Lovelace", "5550100", "PhD", "Norway"),
            (stored.Title, stored.FirstName, stored.LastName, stored.MobileNo, stored.AccademicDegree, stored.country));
    }

    [Fact]
    public async Task InsertingTheSameEmailAgainIsRefused()
    {
        var user = NewUser();
        await Api.PostJsonAsync("/api/UserInfo/insert", user);

        var again = await Api.Client.PostAsJsonAsync("/api/UserInfo/insert", user);

        // A repeated email gives 400 Bad Request, with the reason in the errorType property of the
        // JSON body.
        Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
        var body = await again.Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal("Duplicate Eamil Id is not accepted!", body.GetProperty("errorType").GetString());
    }

    [Fact]
    public async Task InsertSendsThePasswordCreationEmailWithItsImages()
    {
        // The angle brackets in the first name check that the name is HTML-encoded in the mail
        // body.
        var user = NewUser("<Ada>");

        await Api.PostJsonAsync("/api/UserInfo/insert", user);

        // The address is new to this test, so filtering the stored messages by recipient finds
        // only mail from this insert, and Assert.Single requires exactly one.
        var mails = Directory.GetFiles(Path.Combine(Api.RepositoryRoot, "stubs", "mail"), "*.eml")
            .Select(path => MimeMessage.Load(path))
            .Where(m => m.To.Mailboxes.Any(to => to.Address == user.Email)).ToList();
        var mail = Assert.Single(mails);
        Assert.Equal("Password Creation Email", mail.Subject);
        Assert.Contains("Dear &lt;Ada&gt;", mail.HtmlBody);
        // The two inline PNG parts are matched by Content-Id; sorting with Order makes the check
        // independent of part order.
        Assert.Equal(new[] { "PeerReviewPath", "PeerReviewSubmit" },
            mail.BodyParts.Where(p => p.ContentType.MimeType == "image/png").Select(p => p.ContentId).Order());
    }

    private static BasicUserInfo Profile() => new BasicUserInfo
    {
        Title = "Prof", FirstName = "Alan", LastName = "Turing", MobileNo = "5550101",
        EmailId = Api.Unique("alan") + "@example.org", AccademicDegree = "PhD", AlternateEmail = "alt@example.org",
        Gender = "M", BirthYear = 1912, CareerStage = "Senior", PrimaryResearchTopic = new List<string> { "Logic", "Computing" },
        OrcidId = "0000-0001", ScopusId = "S1", WebOfScienceId = "W1", GoogleScholerId = "G1"
    };

    [Fact]
    public async Task AddBasicUserThenGetGivesTheProfileBack()
    {
        var info = Profile();

        Assert.True((await Api.PostJsonAsync("/api/UserInfo/AddBasicUser", info)).GetBoolean());
        var stored = await Api.Client.GetFromJsonAsync<BasicUserInfo>($"/api/UserInfo/GetbasucUserInfo?EmailId={info.EmailId}");

        Assert.Equal(("Prof", "Alan", "Turing", "5550101", "PhD", "alt@example.org", "M", 1912, "Senior"),
            (stored!.Title, stored.FirstName, stored.LastName, stored.MobileNo, stored.AccademicDegree,
             stored.AlternateEmail, stored.Gender, stored.BirthYear, stored.CareerStage));
        // The topic list must come back with its order intact.
        Assert.Equal(new[] { "Logic", "Computing" }, stored.PrimaryResearchTopic);
        Assert.Equal(("0000-0001", "S1", "W1", "G1"), (stored.OrcidId, stored.ScopusId, stored.WebOfScienceId, stored.GoogleScholerId));
    }

    [Fact]
    public async Task AddBasicUserAgainUpdatesThatEmailsProfile()
    {
        var info = Profile();
        // The first reply is ignored. A second post with the same EmailId must change that
        // profile's CareerStage and return true.
        await Api.PostJsonAsync("/api/UserInfo/AddBasicUser", info);
        info.CareerStage = "Emeritus";

        Assert.True((await Api.PostJsonAsync("/api/UserInfo/AddBasicUser", info)).GetBoolean());

        var stored = await Api.Client.GetFromJsonAsync<BasicUserInfo>($"/api/UserInfo/GetbasucUserInfo?EmailId={info.EmailId}");
        Assert.Equal("Emeritus", stored!.CareerStage);
    }
}
