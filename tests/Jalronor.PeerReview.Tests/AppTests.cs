/*
 * Checks the template weather endpoint's Celsius-to-Fahrenheit rule and that Swagger lists some of
 * the API's paths.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace Jalronor.PeerReview.Tests;

public class AppTests
{
    [Fact]
    public async Task WeatherForecastGivesFiveDaysWithFahrenheitFromCelsius()
    {
        var forecasts = await Api.Client.GetFromJsonAsync<WeatherForecast[]>("/WeatherForecast");

        Assert.Equal(5, forecasts!.Length);
        // The expected value truncates before adding 32: for 20 °C, 20 / 0.5556 = 35.997, which
        // becomes 35, giving 67.
        Assert.All(forecasts, f => Assert.Equal(32 + (int)(f.TemperatureC / 0.5556), f.TemperatureF));
    }

    [Fact]
    public async Task SwaggerListsTheApiPaths()
    {
        var document = await Api.GetJsonAsync("/swagger/v1/swagger.json");
        var paths = document.GetProperty("paths").EnumerateObject().Select(p => p.Name).ToList();

        Assert.Contains("/api/UserInfo/insert", paths);
        Assert.Contains("/api/AutoOrcid/GetManualScript", paths);
        Assert.Contains("/getFile", paths);
    }
}
