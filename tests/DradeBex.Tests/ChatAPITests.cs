/*
 * Calls ChatAPI.GetOpenApiGPT3_5 against an AI server and checks the request it builds, the credit
 * it takes and the text it returns on failure. The constructor resets the install with 5 credits
 * and no subscription. Dispose puts OPENAI_BASE_URL back to the shared server and clears
 * OPENAI_API_KEY, because tests here change both. Conversation builds alternating messages whose
 * text carries an HTML line break.
 */
using System.Text.Json.Nodes;
using DradeBex.Classes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace DradeBex.Tests;

public class ChatAPITests : IDisposable
{
    public ChatAPITests()
    {
        TestRun.NewInstall();
        Globals.IsSubscribed = false;
        Globals.Credits = 5;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("OPENAI_BASE_URL", TestRun.AiServerUrl);
        Environment.SetEnvironmentVariable("OPENAI_API_KEY", null);
    }

    /// <summary>
    /// Odd-numbered lines belong to the person and even ones to the machine. For count 5 that gives
    /// person, machine, person, machine, person.
    /// </summary>
    private static List<Convo> Conversation(int count) => Enumerable.Range(1, count)
        .Select(i => new Convo { Text = $"line {i}<br />more", Speaker = i % 2 == 1 ? Convo.SpeakerEnum.Person : Convo.SpeakerEnum.Machine })
        .ToList();

    [Fact]
    public async Task SendsTheLastThreeMessagesWithTheirRolesAndMaxTokens()
    {
        JsonNode sent = null;
        string authorization = null;
        await using var server = WebApplication.CreateBuilder().Build();
        // Port 0 lets the system pick a free port, and the bound address is read back from Urls
        // after StartAsync.
        server.Urls.Add("http://127.0.0.1:0");
        server.MapPost("/v1/chat/completions", async (HttpRequest request) =>
        {
            authorization = request.Headers.Authorization;
            sent = await JsonNode.ParseAsync(request.Body);
            // Answers in the shape of a chat completion, so the client can read its reply out of
            // choices.
            return Results.Json(new { choices = new[] { new { message = new { content = "fine" } } } });
        });
        await server.StartAsync();
        Environment.SetEnvironmentVariable("OPENAI_BASE_URL", server.Urls.First());
        Environment.SetEnvironmentVariable("OPENAI_API_KEY", "key-from-the-setting");

        Assert.Equal("fine", await new ChatAPI().GetOpenApiGPT3_5("line 5", Conversation(5), 42));

        // The key is taken from the OPENAI_API_KEY variable and sent as a bearer token.
        Assert.Equal("Bearer key-from-the-setting", authorization);
        Assert.Equal(42, (int)sent["max_tokens"]);
        var messages = sent["messages"].AsArray().Select(m => ((string)m["role"], (string)m["content"]));
        Assert.Equal(new[] { ("user", "line 3\nmore"), ("assistant", "line 4\nmore"), ("user", "line 5\nmore") }, messages);
    }

    [Fact]
    public async Task TakesACreditOnlyFromUsersWhoAreNotSubscribed()
    {
        // With max tokens 3 the expected reply stops after the message count, and one credit is
        // taken, so 5 becomes 4.
        var reply = await new ChatAPI().GetOpenApiGPT3_5("one two three", Conversation(1), 3);
        Assert.Equal("Messages received: 1.", reply);
        Assert.Equal(4, Globals.Credits);

        Globals.IsSubscribed = true;
        // A subscriber pays nothing, so the balance stays at 4.
        await new ChatAPI().GetOpenApiGPT3_5("line 1", Conversation(1), 250);
        Assert.Equal(4, Globals.Credits);
    }

    [Fact]
    public async Task GivesItsErrorTextWhenTheServerFails()
    {
        // The stand-in refuses a request with no messages.
        var reply = await new ChatAPI().GetOpenApiGPT3_5("", new List<Convo>(), 250);
        Assert.Equal("There was an error reaching the AI. Please try again later.", reply);
        Assert.Equal(5, Globals.Credits);

        // An address that can't be reached gives the same error text and again takes no credit.
        Environment.SetEnvironmentVariable("OPENAI_BASE_URL", "http://127.0.0.1:9");
        reply = await new ChatAPI().GetOpenApiGPT3_5("", Conversation(1), 250);
        Assert.Equal("There was an error reaching the AI. Please try again later.", reply);
        Assert.Equal(5, Globals.Credits);
    }
}
