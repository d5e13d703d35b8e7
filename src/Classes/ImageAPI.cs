/*
 * Generates images from a text prompt through two services. OpenAI's image generation endpoint
 * returns a link to one 256x256 image, and Stability's stable-diffusion text-to-image endpoint
 * returns the first artifact's base64 data. Both methods share one static HttpClient and set its
 * bearer header with their own key from Globals before posting. On success each charges IMAGE_COST
 * to non-subscribers. Unlike ChatAPI, failures are logged to App Center Crashes and then rethrown,
 * so callers must handle exceptions.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace DradeBex.Classes
{
    internal class ImageAPI
    {
        private static HttpClient _client = new HttpClient();

        public ImageAPI()
        {

        }

        /// <summary>
        /// Gets an image url back from dalle that represents created image from Prompt.
        /// </summary>
        /// <param name="prompt"></param>
        /// <returns></returns>
        public async Task<string> GetImageUrlUsingDalleAPI(string prompt)
        {

            // The header is set on every call because GetImageStabilityAPI puts a different key on
            // this same shared client.
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Globals.OpenAIApiKey);

            // Creating Content Payload
            var jsonContent = new StringContent(JsonConvert.SerializeObject(new
            {
                prompt = prompt,
                n = 1,
                size = "256x256"
            }), Encoding.UTF8, "application/json");

            try
            {
                // Api call to the image generation endpoint
                var response = await _client.PostAsync(Globals.OpenAIBaseUrl + "/v1/images/generations", jsonContent);
                // A non-success status is turned into an exception so that it reaches the catch
                // below and is logged like any other failure.
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();


                    // Extracting the URL of the generated image
                    var result = JsonConvert.DeserializeObject<dynamic>(responseContent);
                    // Takes the link from the first element of data; n is 1, so the request asks
                    // for one image.
                    string url = result.data[0].url;

                    if (!Globals.IsSubscribed)
                    {
                        // IMAGE_COST is 10, so a non-subscriber with 25 credits is left with 15.
                        Globals.Credits -= Globals.IMAGE_COST;
                    }

                    return url;
                }
                else
                {
                    throw new Exception("Calling the AI did not succeed");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // A bare throw rethrows the original exception with its stack trace after it has
                // been logged.
                throw;
            }
        }

        /// <summary>
        /// Gets a base64 encoded image back from Stability that represents created image from Prompt.
        /// </summary>
        /// <param name="prompt"></param>
        /// <returns></returns>
        public async Task<string> GetImageStabilityAPI(string prompt)
        {
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Globals.StabilityApiKey);
            // Creating Content Payload
            var jsonContent = new StringContent(JsonConvert.SerializeObject(new
            {
                text_prompts = new[] { new { text = prompt } },
                cfg_scale = 7,
                width = 512,
                height = 512,
                steps = 1,
                samples = 30,
            }), Encoding.UTF8, "application/json");

            try
            {
                // Api call to the text-to-image endpoint
                var response = await _client.PostAsync("https://api.stability.ai/v1/generation/stable-diffusion-v1-5/text-to-image", jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // Extracting the base64 data of the generated image
                    var result = JsonConvert.DeserializeObject<dynamic>(responseContent);
                    // Only the first artifact's base64 string is returned; turning it into an
                    // image is left to the caller.
                    string img64 = (string)result["artifacts"][0]["base64"];

                    if (!Globals.IsSubscribed)
                    {
                        Globals.Credits -= Globals.IMAGE_COST;
                    }

                    return img64;
                }
                else
                {
                    throw new Exception("Calling the AI did not succeed");
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                throw;
            }
        }
    }
}
