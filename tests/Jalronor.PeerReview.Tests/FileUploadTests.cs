/*
 * Uploads files through multipart forms for random user ids, then checks the listing, the download
 * link, the 404 for an unknown name and the refusal of an empty file.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace Jalronor.PeerReview.Tests;

public class FileUploadTests
{
    /// <summary>
    /// The form field is named "file", and the given name is the file name the server stores and
    /// lists.
    /// </summary>
    private static MultipartFormDataContent Form(byte[] bytes, string name) =>
        new MultipartFormDataContent { { new ByteArrayContent(bytes), "file", name } };

    [Fact]
    public async Task AnUploadedFileIsListedAndItsLinkGivesItBack()
    {
        int userId = Api.UniqueId();
        // The bytes include 0x00 and 0xFF, so the download check below proves a byte-for-byte
        // round trip rather than a text one.
        var bytes = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x00, 0xFF, 0x10 };

        var upload = await Api.Client.PostAsync($"/uploadFile?UserID={userId}", Form(bytes, "review.pdf"));
        var listed = await Api.GetJsonAsync($"/listFiles?userId={userId}");

        Assert.Equal("File uploaded successfully.", await upload.Content.ReadAsStringAsync());
        var file = Assert.Single(listed.EnumerateArray());
        Assert.Equal("review.pdf", file.GetProperty("fileName").GetString());
        // The listed url has no leading slash, so one is added before it is requested.
        Assert.Equal(bytes, await Api.Client.GetByteArrayAsync("/" + file.GetProperty("url").GetString()));
        Assert.Equal(HttpStatusCode.NotFound, (await Api.Client.GetAsync($"/getFile?userId={userId}&fileName=other.pdf")).StatusCode);
    }

    [Fact]
    public async Task AnEmptyFileIsRefused()
    {
        var upload = await Api.Client.PostAsync($"/uploadFile?UserID={Api.UniqueId()}", Form(Array.Empty<byte>(), "empty.txt"));

        Assert.Equal(HttpStatusCode.BadRequest, upload.StatusCode);
        Assert.Equal("File is null or empty.", await upload.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ListingAUserWithoutAFolderIsNotFound()
    {
        // A fresh random id has never uploaded anything, so there is nothing to list for it.
        var listed = await Api.Client.GetAsync($"/listFiles?userId={Api.UniqueId()}");

        Assert.Equal(HttpStatusCode.NotFound, listed.StatusCode);
    }
}
