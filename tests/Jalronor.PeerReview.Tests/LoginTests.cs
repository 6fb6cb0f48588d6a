/*
 * Exercises the login endpoints end to end: setting, replacing and checking passwords, creating a
 * login only once per email, and ValidateData telling apart unknown emails, emails with a login
 * and profiles without one.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Jalronor.PeerReview.Database.Model;

namespace Jalronor.PeerReview.Tests;

public class LoginTests
{
    // The password goes in the form body, never in the URL.
    private static Task<HttpResponseMessage> PostPasswordAsync(string url, string password) =>
        Api.Client.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> { ["Password"] = password }));

    [Fact]
    public async Task APasswordSetByMailValidatesOnlyWithThatPassword()
    {
        // A fresh email on each run keeps earlier rows from the same database from affecting the
        // result.
        var email = Api.Unique("login") + "@example.org";

        Assert.True(await (await PostPasswordAsync($"/api/Login/InsertPasswordUser?EmailId={email}", "s3cret")).Content.ReadFromJsonAsync<bool>());

        Assert.True(await (await PostPasswordAsync($"/api/Login/ValidateLogin?Username={email}", "s3cret")).Content.ReadFromJsonAsync<bool>());
        // A wrong password gives 400 with a JSON false body, not just a false body with 200.
        var wrong = await PostPasswordAsync($"/api/Login/ValidateLogin?Username={email}", "other");
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        Assert.False(await wrong.Content.ReadFromJsonAsync<bool>());
    }

    [Fact]
    public async Task SettingThePasswordAgainReplacesTheOldOne()
    {
        var email = Api.Unique("reset") + "@example.org";
        await PostPasswordAsync($"/api/Login/InsertPasswordUser?EmailId={email}", "first");

        // The second call for the same email must succeed and not be refused as a duplicate.
        Assert.True(await (await PostPasswordAsync($"/api/Login/InsertPasswordUser?EmailId={email}", "second")).Content.ReadFromJsonAsync<bool>());

        Assert.True(await (await PostPasswordAsync($"/api/Login/ValidateLogin?Username={email}", "second")).Content.ReadFromJsonAsync<bool>());
        // After the replacement the first password no longer gives a success status.
        Assert.False((await PostPasswordAsync($"/api/Login/ValidateLogin?Username={email}", "first")).IsSuccessStatusCode);
    }

    [Fact]
    public async Task AddCreatesALoginOncePerEmail()
    {
        var login = new InsertUser { EmailId = Api.Unique("add") + "@example.org", Password = "pw" };

        Assert.True((await Api.PostJsonAsync("/api/Login/Add", login)).GetBoolean());
        // The same login posted again gives 400 with false, so the email is the key that makes a
        // login unique.
        var again = await Api.Client.PostAsJsonAsync("/api/Login/Add", login);

        Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
        Assert.False(await again.Content.ReadFromJsonAsync<bool>());
    }

    [Fact]
    public async Task ValidateDataTellsUnknownMatchingAndProfileWithoutPasswordApart()
    {
        var unknown = Api.Unique("nobody") + "@example.org";
        var withLogin = new InsertUser { EmailId = Api.Unique("known") + "@example.org", Password = "pw" };
        await Api.PostJsonAsync("/api/Login/Add", withLogin);
        // This user gets a profile through UserInfo but never a login, which is the third case
        // ValidateData must recognise.
        var profileOnly = UserInfoTests.NewUser("Grace");
        await Api.PostJsonAsync("/api/UserInfo/insert", profileOnly);

        // All three calls send the same password; only the email decides which of the three
        // answers comes back: false, true or the profile data.
        var none = await PostPasswordAsync($"/api/Login/ValidateData?EmailId={unknown}", "pw");
        var match = await PostPasswordAsync($"/api/Login/ValidateData?EmailId={withLogin.EmailId}", "pw");
        var data = await PostPasswordAsync($"/api/Login/ValidateData?EmailId={profileOnly.Email}", "pw");

        Assert.False(await none.Content.ReadFromJsonAsync<bool>());
        Assert.True(await match.Content.ReadFromJsonAsync<bool>());
        var user = await data.Content.ReadFromJsonAsync<DataValidation>();
        // The profile fields must come back as NewUser gave them, under the names DataValidation
        // uses.
        Assert.Equal(("Grace", "Lovelace", profileOnly.Email, "5550100", "PhD"),
            (user!.FirstName, user.LastName, user.Email, user.MobileNo, user.AccademicDegree));
    }

    [Fact]
    public async Task InsertLoginEntryNeedsTheRightPassword()
    {
        var login = new InsertUser { EmailId = Api.Unique("entry") + "@example.org", Password = "pw" };
        await Api.PostJsonAsync("/api/Login/Add", login);

        // The right password gives true, and a wrong one gives 400.
        var right = await PostPasswordAsync($"/api/Login/InsertLoginEntry?Username={login.EmailId}", "pw");
        var wrong = await PostPasswordAsync($"/api/Login/InsertLoginEntry?Username={login.EmailId}", "bad");

        Assert.True(await right.Content.ReadFromJsonAsync<bool>());
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
    }
}
