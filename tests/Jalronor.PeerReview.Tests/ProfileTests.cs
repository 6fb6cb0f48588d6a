/*
 * Stores institutions and publications through the API and reads them back, checks that inserting
 * again updates the same user, and drives the check-box calls through InstitutionRepository
 * directly.
 */
using System.Net;
using System.Net.Http.Json;
using Jalronor.PeerReview.Database.Model;
using Jalronor.PeerReview.Database.Repositories;

namespace Jalronor.PeerReview.Tests;

public class ProfileTests
{
    [Fact]
    public async Task InsertInstitutionThenGetGivesItBack()
    {
        // Every field is set to a distinct value, so a swapped column in the mapping shows up in
        // the tuple compare below.
        var institution = new Institution
        {
            UseInfoId = Api.UniqueId(), DepartmentName = "Physics", InstitutionName = "University of Oslo",
            Address = "Problemveien 7", State = "Oslo", City = "Oslo", Country = "Norway", PostalCode = "0313", IscheckBox = true
        };

        Assert.True((await Api.PostJsonAsync("/insertInstitution", institution)).GetBoolean());
        var stored = await Api.Client.GetFromJsonAsync<Institution>($"/getInstitution?id={institution.UseInfoId}");

        Assert.Equal(("Physics", "University of Oslo", "Problemveien 7", "Oslo", "Oslo", "Norway", "0313", true),
            (stored!.DepartmentName, stored.InstitutionName, stored.Address, stored.State, stored.City,
             stored.Country, stored.PostalCode, stored.IscheckBox));
        // Id 0 is treated as a bad request, not as a user with no institution.
        Assert.Equal(HttpStatusCode.BadRequest, (await Api.Client.GetAsync("/getInstitution?id=0")).StatusCode);
    }

    [Fact]
    public async Task InsertInstitutionAgainUpdatesThatUsersInstitution()
    {
        var institution = new Institution { UseInfoId = Api.UniqueId(), InstitutionName = "NTNU", City = "Trondheim" };
        await Api.PostJsonAsync("/insertInstitution", institution);
        // Only the city changes, and the same UseInfoId is sent again, so the stored row must be
        // updated in place.
        institution.City = "Gjøvik";

        Assert.True((await Api.PostJsonAsync("/insertInstitution", institution)).GetBoolean());

        var stored = await Api.Client.GetFromJsonAsync<Institution>($"/getInstitution?id={institution.UseInfoId}");
        Assert.Equal(("NTNU", "Gjøvik"), (stored!.InstitutionName, stored.City));
    }

    [Fact]
    public async Task TheCheckBoxCallsSetAndReadIsCheckBox()
    {
        var institution = new Institution { UseInfoId = Api.UniqueId(), InstitutionName = "NTNU", IscheckBox = false };
        await Api.PostJsonAsync("/insertInstitution", institution);
        // The repository is called synchronously against the host's connection string, without
        // going through HTTP.
        var repository = new InstitutionRepository(Api.ConnectionString);

        // Setting true then false proves that both directions reach the database, since the row
        // starts as false.
        Assert.True(repository.UpdateInstitutionalCheck(institution.UseInfoId, true));
        Assert.True(repository.GetCheckBoxStatus(institution.UseInfoId));
        Assert.True(repository.UpdateInstitutionalCheck(institution.UseInfoId, false));
        Assert.False(repository.GetCheckBoxStatus(institution.UseInfoId));
    }

    [Fact]
    public async Task AddPublicationThenGetGivesThePreferencesBack()
    {
        // The lists have two, zero and one elements, so the round trip is checked for each size,
        // and DOI is left unset.
        var publication = new Publication
        {
            UserInfoID = Api.UniqueId(), Experties = new List<string> { "Optics", "Lasers" }, ArticleNo = 12,
            RejectedPublisher = new List<string> { "Acme", "Initech" }, RejectedJournal = new List<string>(), MeshKeyWord = new List<string> { "Light" },
            IsAffiliated = true, ExperienceIn = "10", JournalName = "Optica", TurnaroundTime = "2 weeks", Frequency = "Monthly",
            Interest = "High", IsSummaryReceive = true, ReviewType = "Double blind", Iscoreviewing = true, IsReward = "Yes"
        };

        Assert.True((await Api.PostJsonAsync("/AddPublication", publication)).GetBoolean());
        var stored = await Api.Client.GetFromJsonAsync<Publication>($"/GetPublication?id={publication.UserInfoID}");

        // DOI was never sent, and Assert.Empty fails on null, so it must come back as an empty
        // value rather than null.
        Assert.Empty(stored!.DOI);
        // The lists must come back in the order they were sent.
        Assert.Equal(new[] { "Optics", "Lasers" }, stored.Experties);
        Assert.Equal(new[] { "Acme", "Initech" }, stored.RejectedPublisher);
        Assert.Empty(stored.RejectedJournal);
        Assert.Equal(new[] { "Light" }, stored.MeshKeyWord);
        Assert.Equal((12, true, "10", "Optica", "2 weeks", "Monthly", "High", true, "Double blind", true, "Yes"),
            (stored.ArticleNo, stored.IsAffiliated, stored.ExperienceIn, stored.JournalName, stored.TurnaroundTime, stored.Frequency,
             stored.Interest, stored.IsSummaryReceive, stored.ReviewType, stored.Iscoreviewing, stored.IsReward));
    }
}
