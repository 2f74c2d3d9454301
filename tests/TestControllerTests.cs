/*
 * Runs the whole app in memory and drives the Test controller over HTTP. The data store is static
 * and the app is shared across the class, so records from one test remain for the others. Each
 * test therefore uses its own names and result-date years to keep its checks apart.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

public class TestControllerTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets a fresh client with an
    /// empty cookie jar.
    /// </summary>
    readonly HttpClient client = factory.CreateClient();

    async Task<string> Post(string url, Dictionary<string, string> form)
    {
        // Fetches the form page first and copies its hidden antiforgery token into the posted
        // form.
        form["__RequestVerificationToken"] = Regex.Match(await client.GetStringAsync(url), "value=\"(CfDJ[^\"]+)").Groups[1].Value;
        return await (await client.PostAsync(url, new FormUrlEncodedContent(form))).Content.ReadAsStringAsync();
    }

    async Task<string> Create(string name, string resultDate) =>
        (await Post("/Test/Create", new() { ["Name"] = name, ["ExamDate"] = "2030-01-01", ["ResultDate"] = resultDate })).Trim('"');

    [Fact]
    public async Task PagesOpen()
    {
        // Details and Edit must open even for an id that matches no patient.
        foreach (var url in new[] { "/", "/Test/Details/1", "/Test/Edit/1" })
            (await client.GetAsync(url)).EnsureSuccessStatusCode();
    }

    [Fact]
    public async Task CreateAnswersNewKeyOrZero()
    {
        await Create("Ann", "2031-01-01");
        var key = await Create("Amy", "2031-01-01");
        // Caller=1 returns the list as JSON, and the key returned by Create must sit beside the
        // name it was made with.
        Assert.Contains($"\"key\":\"{key}\",\"name\":\"Amy\"", await client.GetStringAsync("/Test/List?Caller=1&pagesize=99"));
        // An empty result date gives "0" instead of a key.
        Assert.Equal("0", await Create("Bob", ""));
    }

    [Fact]
    public async Task ListFiltersByResultDateAndPages()
    {
        await Create("N1", "2032-01-01");
        await Create("N2", "2032-01-31");
        await Create("N3", "2032-02-01");
        var url = "/Test/List?ResultDate_From=2032-01-01&ResultDate_To=2032-01-31&pagesize=1";
        // Both date bounds are inclusive: N1 and N2 match and N3 on Feb 1 falls out. With pagesize
        // 1 that gives 2 pages, and N2 comes first as the newer record.
        Assert.Matches("\"N2\".*\"pagesNum\":2,\"totalNum\":2", await client.GetStringAsync(url + "&Caller=1"));
        // Without Caller, the page comes back as HTML: page 2 shows N1 with no N2 before its pager
        // link, where & is encoded as &amp;.
        Assert.Matches("N1(?s:(?!N2).)*pagesize=1&amp;pageNum=2", await client.GetStringAsync(url + "&pageNum=2"));
    }

    [Fact]
    public async Task ReportsArePdfOrNotFound()
    {
        var key = await Create("Rex", "2033-01-01");
        foreach (var action in new[] { "Report", "PrintReport" })
        {
            // GetStringAsync throws on a failing status, so this also requires success. A PDF file
            // starts with %PDF.
            Assert.StartsWith("%PDF", await client.GetStringAsync($"/Test/{action}/{key}"));
            Assert.Equal(404, (int)(await client.GetAsync($"/Test/{action}/none")).StatusCode);
        }
    }

    [Fact]
    public async Task OnlyAdminDeletes()
    {
        var key = await Create("Del", "2034-01-01");
        // The anonymous request goes to the stub login, which signs in a user with no role and
        // returns here. The role check then sends it to AccessDenied, which gives 403.
        Assert.Equal(403, (int)(await client.GetAsync("/Test/Delete/" + key)).StatusCode);
        // Signs this client in with the Admin role, and the cookie is kept for the requests that
        // follow.
        await client.GetAsync("/Account/Login?role=Admin");
        await Post("/Test/Delete/" + key, new());
        Assert.DoesNotContain(key, await client.GetStringAsync("/Test/List?Caller=1&pagesize=99"));
    }
}
