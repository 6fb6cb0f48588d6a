using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Jalronor.PeerReview.Database.Model;

namespace Jalronor.PeerReview.Tests;

public class LoginTests
{
    [Fact]
    public async Task APasswordSetByMailValidatesOnlyWithThatPassword()
    {
        var email = Api.Unique("login") + "@example.org";

        Assert.True((await Api.GetJsonAsync($"/api/Login/InsertPasswordUser?EmailId={email}&Password=s3cret")).GetBoolean());

        Assert.True((await Api.GetJsonAsync($"/api/Login/ValidateLogin?Username={email}&Password=s3cret")).GetBoolean());
        var wrong = await Api.Client.GetAsync($"/api/Login/ValidateLogin?Username={email}&Password=other");
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        Assert.False(await wrong.Content.ReadFromJsonAsync<bool>());
    }

    [Fact]
    public async Task SettingThePasswordAgainReplacesTheOldOne()
    {
        var email = Api.Unique("reset") + "@example.org";
        await Api.GetJsonAsync($"/api/Login/InsertPasswordUser?EmailId={email}&Password=first");

        Assert.True((await Api.GetJsonAsync($"/api/Login/InsertPasswordUser?EmailId={email}&Password=second")).GetBoolean());

        Assert.True((await Api.GetJsonAsync($"/api/Login/ValidateLogin?Username={email}&Password=second")).GetBoolean());
        Assert.False((await Api.Client.GetAsync($"/api/Login/ValidateLogin?Username={email}&Password=first")).IsSuccessStatusCode);
    }

    [Fact]
    public async Task AddCreatesALoginOncePerEmail()
    {
        var login = new InserUsercs { EmailId = Api.Unique("add") + "@example.org", Password = "pw" };

        Assert.True((await Api.PostJsonAsync("/api/Login/Add", login)).GetBoolean());
        var again = await Api.Client.PostAsJsonAsync("/api/Login/Add", login);

        Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
        Assert.False(await again.Content.ReadFromJsonAsync<bool>());
    }

    [Fact]
    public async Task ValidateDataTellsUnknownMatchingAndProfileWithoutPasswordApart()
    {
        var unknown = Api.Unique("nobody") + "@example.org";
        var withLogin = new InserUsercs { EmailId = Api.Unique("known") + "@example.org", Password = "pw" };
        await Api.PostJsonAsync("/api/Login/Add", withLogin);
        var profileOnly = UserInfoTests.NewUser("Grace");
        await Api.PostJsonAsync("/api/UserInfo/insert", profileOnly);

        var none = await Api.Client.PostAsync($"/api/Login/ValidateData?EmailId={unknown}&Password=pw", null);
        var match = await Api.Client.PostAsync($"/api/Login/ValidateData?EmailId={withLogin.EmailId}&Password=pw", null);
        var data = await Api.Client.PostAsync($"/api/Login/ValidateData?EmailId={profileOnly.Email}&Password=pw", null);

        Assert.False(await none.Content.ReadFromJsonAsync<bool>());
        Assert.True(await match.Content.ReadFromJsonAsync<bool>());
        var user = await data.Content.ReadFromJsonAsync<DataValidation>();
        Assert.Equal(("Grace", "Lovelace", profileOnly.Email, "5550100", "PhD"),
            (user!.FirstName, user.LastName, user.Email, user.MobileNo, user.AccademicDegree));
    }

    [Fact]
    public async Task InsertLoginEntryNeedsTheRightPassword()
    {
        var login = new InserUsercs { EmailId = Api.Unique("entry") + "@example.org", Password = "pw" };
        await Api.PostJsonAsync("/api/Login/Add", login);

        var right = await Api.Client.PostAsync($"/api/Login/InsertLoginEntry?Username={login.EmailId}&Password=pw", null);
        var wrong = await Api.Client.PostAsync($"/api/Login/InsertLoginEntry?Username={login.EmailId}&Password=bad", null);

        Assert.True(await right.Content.ReadFromJsonAsync<bool>());
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
    }
}
