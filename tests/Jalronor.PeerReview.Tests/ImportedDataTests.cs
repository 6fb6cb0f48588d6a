/*
 * Writes rows straight into the import and invitation tables, then reads them back through the API
 * to check that each call filters by its keys and maps every column.
 */
using System.Net.Http.Json;
using Jalronor.PeerReview.Database.Model;

namespace Jalronor.PeerReview.Tests;

public class ImportedDataTests
{
    [Fact]
    public async Task TheOrcidCallsGiveThatOrcidIdsWorksByTypeAndItsReviews()
    {
        // A second ORCID id gets rows too, so each call must leave them out to pass the Single
        // checks.
        string orcid = Api.Unique("orcid"), other = Api.Unique("orcid");
        string[] columns = { "OrcidId", "Title", "Contributors", "Sources", "LastModified", "AddedDatge", "DOI", "Typess", "Years" };
        // The first three rows belong to the same ORCID id, one per type, so each of the three
        // work calls must pick exactly one of them by its type.
        await Api.InsertRowsAsync("OrcidWork", columns,
            new object[] { orcid, "Article", "A. Author", "ORCID", "2024-02-01", "2024-01-01", "10.1/a", "journal-article", "2023" },
            new object[] { orcid, "Chapter", "B. Author", "ORCID", "2024-02-02", "2024-01-02", "10.1/b", "book-chapter", "2022" },
            new object[] { orcid, "Talk", "C. Author", "ORCID", "2024-02-03", "2024-01-03", "10.1/c", "conference-paper", "2021" },
            new object[] { other, "Elsewhere", "D. Author", "ORCID", "2024-02-04", "2024-01-04", "10.1/d", "journal-article", "2020" });
        await Api.InsertRowsAsync("OrcidReview", new[] { "OrcidId", "ReviewType", "Sources", "Org", "ReviewId", "CompletionDate" },
            new object[] { orcid, "review", "ORCID", "Publons", "R-1", "2024-03-03" },
            new object[] { other, "review", "ORCID", "Publons", "R-2", "2024-03-04" });

        var works = await Api.Client.GetFromJsonAsync<List<AutoManualScript>>($"/api/AutoOrcid/GetManualScript?OrcidId={orcid}");
        var books = await Api.Client.GetFromJsonAsync<List<AutoManualScript>>($"/api/AutoOrcid/GetBook?OrcidId={orcid}");
        var talks = await Api.Client.GetFromJsonAsync<List<AutoManualScript>>($"/api/AutoOrcid/GetConference?OrcidId={orcid}");
        var reviews = await Api.Client.GetFromJsonAsync<List<AutoPeerReview>>($"/api/AutoOrcid/GetAutoReview?OrcidId={orcid}");

        var work = Assert.Single(works!);
        // Comparing tuples checks every mapped field in one assert, including the Typess column
        // arriving as Types.
        Assert.Equal(("Article", "A. Author", "ORCID", "2024-02-01", "2024-01-01", "10.1/a", "journal-article", "2023"),
            (work.Title, work.Contributors, work.Sources, work.LastModified, work.AddedDatge, work.DOI, work.Types, work.Years));
        Assert.Equal("Chapter", Assert.Single(books!).Title);
        Assert.Equal("Talk", Assert.Single(talks!).Title);
        var review = Assert.Single(reviews!);
        Assert.Equal(("review", "ORCID", "Publons", "R-1", "2024-03-03"),
            (review.ReviewType, review.Sources, review.Org, review.ReviewId, review.CompletionDate));
    }

    [Fact]
    public async Task GetMyAssignmentInfoGivesTheInvitationsMatchingBothFilters()
    {
        string job = Api.Unique("job");
        // The second row matches the job but not the status, and the third matches the status but
        // not the job, so each filter alone would let one extra row through.
        await Api.InsertRowsAsync("Invitation", new[] { "JobId", "Status", "Role", "AssignTo", "Action", "CreatedOn", "TAT" },
            new object[] { job, "Open", "Reviewer", "ada", "Accept", "2024-01-01", "14" },
            new object[] { job, "Closed", "Reviewer", "alan", "None", "2024-01-02", "7" },
            new object[] { Api.Unique("job"), "Open", "Editor", "grace", "None", "2024-01-03", "3" });

        var assignments = await Api.Client.GetFromJsonAsync<List<MyAssignment>>($"/api/MyAssignment/GetMyAssignmentInfo?JobId={job}&Status=Open");

        var assignment = Assert.Single(assignments!);
        Assert.Equal((job, "Open", "Reviewer", "ada", "Accept", "2024-01-01", "14"),
            (assignment.JobId, assignment.Status, assignment.Role, assignment.AssignTo, assignment.Action, assignment.CreatedOn, assignment.TAT));
    }
}
