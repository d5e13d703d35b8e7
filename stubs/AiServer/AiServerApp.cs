// Stand-in for the OpenAI web API, which can't be reached from here and whose models no served package can run.
// Its answers are computed from the request: a chat reply names how many messages it got and repeats the last one,
// cut to max_tokens words; an image is a PNG of one colour taken from the prompt, served back from the URL it
// returns. A request without a bearer token gets 401, one with no messages or no prompt 400.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace AiServer;

public static class AiServerApp
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var images = new ConcurrentDictionary<string, byte[]>();

        app.MapPost("/v1/chat/completions", async (HttpRequest request) =>
        {
            if (!HasBearerToken(request))
            {
                return Results.Unauthorized();
            }
            var body = await JsonNode.ParseAsync(request.Body);
            if (body?["messages"] is not JsonArray { Count: > 0 } messages)
            {
                return Results.BadRequest(new { error = new { message = "'messages' must hold at least one message." } });
            }
            var words = $"Messages received: {messages.Count}. You said: {messages[^1]?["content"]}"
                .Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var maxTokens = (int?)body["max_tokens"] ?? words.Length;
            var reply = string.Join(' ', words.Take(maxTokens));
            // The reply carries only choices with an index and a message, without the id, usage
            // and finish_reason fields that the OpenAI API also returns.
            return Results.Json(new { choices = new[] { new { index = 0, message = new { role = "assistant", content = reply } } } });
        });

        app.MapPost("/v1/images/generations", async (HttpRequest request) =>
        {
            if (!HasBearerToken(request))
            {
                return Results.Unauthorized();
            }
            var body = await JsonNode.ParseAsync(request.Body);
            var prompt = (string)body?["prompt"];
            if (string.IsNullOrWhiteSpace(prompt))
            {
                return Results.BadRequest(new { error = new { message = "'prompt' is required." } });
            }
            // With no size given, the picture is 256 pixels square here, while the OpenAI image
            // endpoint defaults to 1024x1024.
            var size = ((string)body["size"] ?? "256x256").Split('x').Select(int.Parse).ToArray();
            var id = Guid.NewGuid().ToString("N");
            images[id] = Png(size[0], size[1], SHA256.HashData(Encoding.UTF8.GetBytes(prompt))[..3]);
            var url = $"{request.Scheme}://{request.Host}/images/{id}.png";
            return Results.Json(new { created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), data = new[] { new { url } } });
        });

        app.MapGet("/images/{id}.png", (string id) =>
            images.TryGetValue(id, out var png) ? Results.Bytes(png, "image/png") : Results.NotFound());

        return app;
    }

    private static bool HasBearerToken(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        // Any non-empty token passes here, unlike the OpenAI API, which answers 401 to a key it
        // does not recognise.
        return header.StartsWith("Bearer ") && header.Length > "Bearer ".Length;
    }

    /// <summary>A PNG of width x height pixels, all of the colour rgb.</summary>
    private static byte[] Png(int width, int height, byte[] rgb)
    {
        var pixels = new MemoryStream();
        using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, leaveOpen: true))
        {
            var row = new byte[1 + 3 * width];
            for (int x = 0; x < width; x++)
            {
                rgb.CopyTo(row, 1 + 3 * x);
            }
            for (int y = 0; y < height; y++)
            {
                zlib.Write(row);
            }
        }
        var header = new byte[13];
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, width);
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8; // bit depth
        header[9] = 2; // truecolour

        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
        WriteChunk(png, "IHDR", header);
        WriteChunk(png, "IDAT", pixels.ToArray());
        WriteChunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    private static void WriteChunk(Stream png, string type, byte[] data)
    {
        var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        var number = new byte[4];
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
        png.Write(number);
        png.Write(typed);
        System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(number, Crc32(typed));
        png.Write(number);
    }

    private static uint Crc32(byte[] bytes)
    {
        uint crc = 0xFFFFFFFF;
        foreach (var b in bytes)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
        }
        return ~crc;
    }
}
