/*
 * Exercises the peer-review endpoints over HTTP for book, manuscript and conference reviews. Each
 * lifecycle test builds records with a factory method, posts two, lists them by user id, posts one
 * again with its stored Id to update it, deletes the other by a title or key, and lists again. The
 * final checks show that an Add call carrying a stored Id updates that row and keeps its Id. The
 * exact list assertions need the user id from Api.UniqueId to have no earlier rows.
 */
using System.Net.Http.Json;
using Jalronor.PeerReview.Database.Model;

namespace Jalronor.PeerReview.Tests;

public class ReviewTests
{
    private const string Base = "/api/PeerReviewValidation";

    /// <summary>
    /// The review time 13:45 is set so the listing check can show that DateReview keeps its time of
    /// day, not only the date.
    /// </summary>
    private static BookReview Book(int userId, string title) => new BookReview
    {
        UserId = userId, OrcidId = "0000-0002", PublisherName = "Springer", BooKVolumnTitle = title,
        DateReview = new DateTime(2024, 5, 1, 13, 45, 0), ISBN = "978-3", EditorialOfficeEmail = "office@example.org",
        HandlingEditorName = "Ed", HandlingEditorEmail = "ed@example.org", PublicationDOI = "10.1000/b"
    };

    private static ManuscriptReview Manuscript(int userId, string journal, string manuscriptId) => new ManuscriptReview
    {
        UserId = userId, OrcidId = "0000-0002", PublisherName = "Elsevier", JournalName = journal,
        DateReview = new DateTime(2024, 6, 2), ManuscriptId = manuscriptId, EditorialOfficeEmail = "office@example.org",
        HandlingEditorName = "Ed", HandlingEditorEmail = "ed@example.org", PublicationDOI = "10.1000/m"
    };

    private static ConferenceReview Conference(int userId, string title, string manuscriptId) => new ConferenceReview
    {
        UserId = userId, OrcidId = "0000-0002", ConferenceTitle = title, ConferenceCountry = "Norway",
        DateReviewCompleted = new DateTime(2024, 7, 3), PaperTitle = "A paper", ConferenceWebsite = "https://conf.example.org",
        ManuscriptId = manuscriptId, ConferenceOrganizerName = "Org", ConferenceOrganizerEmail = "org@example.org"
    };

    [Fact]
    public async Task BookReviewsAreAddedListedUpdatedAndDeleted()
    {
        int userId = Api.UniqueId();
        string first = Api.Unique("Volume"), second = Api.Unique("Volume");
        // The book and conference Add endpoints reply with a JSON boolean, read here through
        // GetBoolean.
        Assert.True((await Api.PostJsonAsync($"{Base}/AddBookReviewInfo", Book(userId, first))).GetBoolean());
        Assert.True((await Api.PostJsonAsync($"{Base}/AddBookReviewInfo", Book(userId, second))).GetBoolean());

        var listed = await Api.Client.GetFromJsonAsync<List<BookReview>>($"{Base}/GetbookReview?UserId={userId}");
        // The listing must return both rows in insertion order, because the update below picks
        // listed[1] as the second title.
        Assert.Equal(new[] { first, second }, listed!.Select(r => r.BooKVolumnTitle));
        Assert.Equal(new DateTime(2024, 5, 1, 13, 45, 0), listed[0].DateReview);

        var changed = Book(userId, second);
        // Copying the stored Id turns the same Add call into an update; the last assertion expects
        // this Id to survive with the new publisher.
        changed.Id = listed[1].Id;
        changed.PublisherName = "Wiley";
        Assert.True((await Api.PostJsonAsync($"{Base}/AddBookReviewInfo", changed)).GetBoolean());
        // Deletion is keyed by the volume title alone, not the user id, so the title must match
        // only this test's row; Api.Unique supplies it.
        Assert.True((await Api.Client.DeleteFromJsonAsync<bool>($"{Base}/DeleteBook?BooKVolumnTitle={first}")));

        var after = await Api.Client.GetFromJsonAsync<List<BookReview>>($"{Base}/GetbookReview?UserId={userId}");
        var left = Assert.Single(after!);
        Assert.Equal((changed.Id, second, "Wiley"), (left.Id, left.BooKVolumnTitle, left.PublisherName));
    }

    [Fact]
    public async Task ManuscriptReviewsAreAddedListedUpdatedAndDeleted()
    {
        int userId = Api.UniqueId();
        string first = Api.Unique("Journal"), second = Api.Unique("Journal");
        // The manuscript Add endpoint is checked by its raw body text "true", where the book and
        // conference Add endpoints are read as JSON booleans.
        Assert.Equal("true", await (await Api.Client.PostAsJsonAsync($"{Base}/AddManuscriptReviewInfo", Manuscript(userId, first, "M-1"))).Content.ReadAsStringAsync());
        Assert.Equal("true", await (await Api.Client.PostAsJsonAsync($"{Base}/AddManuscriptReviewInfo", Manuscript(userId, second, "M-2"))).Content.ReadAsStringAsync());

        var listed = await Api.Client.GetFromJsonAsync<List<ManuscriptReview>>($"{Base}/GetManuscript?userId={userId}");
        Assert.Equal(new[] { "M-1", "M-2" }, listed!.Select(r => r.ManuscriptId));

        // The update keeps ManuscriptId M-2 of the stored row and still gets "true", so the
        // duplicate refusal tested below does not stop a post that carries the row's own Id.
        var changed = Manuscript(userId, second, "M-2");
        changed.Id = listed[1].Id;
        changed.PublisherName = "Nature";
        Assert.Equal("true", await (await Api.Client.PostAsJsonAsync($"{Base}/AddManuscriptReviewInfo", changed)).Content.ReadAsStringAsync());
        // Manuscripts are deleted by journal name alone.
        Assert.True(await Api.Client.DeleteFromJsonAsync<bool>($"{Base}/DeleteManulCript?journal={first}"));

        var after = await Api.Client.GetFromJsonAsync<List<ManuscriptReview>>($"{Base}/GetManuscript?userId={userId}");
        var left = Assert.Single(after!);
        // DateReview is compared as well, showing that the update keeps the date posted with the
        // record.
        Assert.Equal((changed.Id, "M-2", "Nature", new DateTime(2024, 6, 2)), (left.Id, left.ManuscriptId, left.PublisherName, left.DateReview));
    }

    [Fact]
    public async Task ASecondManuscriptReviewWithTheSameManuscriptIdIsADuplicate()
    {
        int userId = Api.UniqueId();
        // This reply is not checked; the test only needs the first row to exist.
        await Api.Client.PostAsJsonAsync($"{Base}/AddManuscriptReviewInfo", Manuscript(userId, "Cell", "M-9"));

        // Only the journal differs from the first post, so the refusal comes from the repeated
        // user and ManuscriptId.
        var again = await Api.Client.PostAsJsonAsync($"{Base}/AddManuscriptReviewInfo", Manuscript(userId, "Lancet", "M-9"));

        // The refusal arrives as body text, and the listing shows that the second record was not
        // stored.
        Assert.Equal("Duplicate ManulaScript", await again.Content.ReadAsStringAsync());
        Assert.Single((await Api.Client.GetFromJsonAsync<List<ManuscriptReview>>($"{Base}/GetManuscript?userId={userId}"))!);
    }

    [Fact]
    public async Task ConferenceReviewsAreAddedListedUpdatedAndDeleted()
    {
        int userId = Api.UniqueId();
        string first = Api.Unique("Conf"), second = Api.Unique("Conf");
        Assert.True((await Api.PostJsonAsync($"{Base}/AddConferenceReviewInfo", Conference(userId, first, "C-1"))).GetBoolean());
        Assert.True((await Api.PostJsonAsync($"{Base}/AddConferenceReviewInfo", Conference(userId, second, "C-2"))).GetBoolean());

        var listed = await Api.Client.GetFromJsonAsync<List<ConferenceReview>>($"{Base}/GetConference?UserId={userId}");
        Assert.Equal(new[] { first, second }, listed!.Select(r => r.ConferenceTitle));

        var changed = Conference(userId, second, "C-2");
        changed.Id = listed[1].Id;
        changed.PaperTitle = "Revised paper";
        Assert.True((await Api.PostJsonAsync($"{Base}/AddConferenceReviewInfo", changed)).GetBoolean());
        // Conference deletion needs both the manuscript id and the conference title in the query.
        Assert.True(await Api.Client.DeleteFromJsonAsync<bool>($"{Base}/Deleteconfrence?ManuaScriptId=C-1&Confrence={first}"));

        var after = await Api.Client.GetFromJsonAsync<List<ConferenceReview>>($"{Base}/GetConference?UserId={userId}");
        var left = Assert.Single(after!);
        // DateReviewCompleted is checked to show that the update keeps the date posted with the
        // record.
        Assert.Equal((changed.Id, second, "Revised paper", new DateTime(2024, 7, 3)), (left.Id, left.ConferenceTitle, left.PaperTitle, left.DateReviewCompleted));
    }
}
