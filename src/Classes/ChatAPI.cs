/*
 * Sends chat prompts to the OpenAI chat completions endpoint with the gpt-3.5-turbo model and
 * returns the reply text. Two overloads take a conversation list, one of Convo and one of
 * Models.ConvoManager.Convo, and send at most its last three entries as user or assistant turns
 * with a token limit. The third overload sends a single prompt after a fixed system message and
 * asks for under 100 words. All three share one static HttpClient and set its bearer key from
 * Globals before posting. On success they charge CHAT_COST to non-subscribers. On an error status
 * or a request exception they return a fixed apology string instead of throwing, and exceptions
 * are logged to App Center Crashes first.
 */
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace DradeBex.Classes
{
    internal class ChatAPI
    {

        public ChatAPI()
        {

        }
        /// <summary>
        /// Shared by all instances and all three methods; because the authorization header lives in
        /// its DefaultRequestHeaders, each method sets it again just before posting.
        /// </summary>
        private static HttpClient _client = new HttpClient();

        public async Task<string> GetOpenApiGPT3_5(string prompt, List<Convo> conversation, int maxTokens)
        {
            // Authenticate using Authorization Header (bearer)
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Globals.OpenAIApiKey);

            // Limit the number of previous conversations that will be sent.
            int messageCount = 3;
            // Caps the history at the last three entries, and at fewer when the list is shorter; a
            // list of two entries gives messageCount 2.
            if(conversation.Count() < messageCount)
            {
                messageCount = conversation.Count();
            }
            var messages = new object[messageCount];

            // The loop starts at Count minus messageCount and shifts each index down by that
            // amount, so the array fills from zero. With five entries, i runs from 2 to 4 and
            // fills slots 0 to 2. In each entry's text, HTML line breaks become newlines.
            for (int i = conversation.Count() - messageCount; i < conversation.Count(); i++)
            {
                // Add conversation
                messages[i - (conversation.Count() - messageCount)] = new
                {
                    role = (conversation[i].Speaker == Convo.SpeakerEnum.Machine ? "assistant" : "user"),
                    content = conversation[i].Text.Replace("<br />", "\n")
                };
            }

            // Creating Content Payload
            var jsonContent = new StringContent(JsonConvert.SerializeObject(new
            {
                model = "gpt-3.5-turbo",
                messages = messages,
                temperature = 0.7,
                max_tokens = maxTokens // Specify the desired maximum length
            }), Encoding.UTF8, "application/json");

            try
            {
                // Api call to gpt-3.5-turbo model
                var response = await _client.PostAsync(Globals.OpenAIBaseUrl + "/v1/chat/completions", jsonContent);
                // On an error status the body is not read and no credit is charged.
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // Get text out of response content
                    foreach (var item in JToken.Parse(responseContent)["choices"])
                    {
                        // Each choice overwrites responseContent, so the text of the last choice
                        // is what gets returned.
                        responseContent = item["message"]["content"].ToString();
                    }

                    // Subscribers are never charged. Others lose CHAT_COST through the Credits
                    // setter, which saves the new value and raises CreditsChanged.
                    if (!Globals.IsSubscribed)
                    {
                        Globals.Credits -= Globals.CHAT_COST;
                    }
                    
                    return responseContent;
                }
                else
                {
                    return "There was an error reaching the AI. Please try again later.";
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return "There was an error reaching the AI. Please try again later.";
            }

        }
        /// <summary>
        /// Same flow as the overload above, but for Models.ConvoManager.Convo lists, whose Speaker
        /// is compared with Models.ConvoManager.SpeakerEnum.Machine to pick the assistant role.
        /// </summary>
        public async Task<string> GetOpenApiGPT3_5(string prompt, List<Models.ConvoManager.Convo> conversation, int maxTokens)
        {
            // Authenticate using Authorization Header (bearer)
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Globals.OpenAIApiKey);

            // Limit the number of previous conversations that will be sent.
            int messageCount = 3;
            if(conversation.Count() < messageCount)
            {
                messageCount = conversation.Count();
            }
            var messages = new object[messageCount];
            
            for (int i = conversation.Count() - messageCount; i < conversation.Count(); i++)
            {
                // Add conversation
                messages[i - (conversation.Count() - messageCount)] = new
                {
                    role = (conversation[i].Speaker == Models.ConvoManager.SpeakerEnum.Machine ? "assistant" : "user"),
                    content = conversation[i].Text.Replace("<br />", "\n")
                };
            }

            // Creating Content Payload
            var jsonContent = new StringContent(JsonConvert.SerializeObject(new
            {
                model = "gpt-3.5-turbo",
                messages = messages,
                temperature = 0.7,
                max_tokens = maxTokens // Specify the desired maximum length
            }), Encoding.UTF8, "application/json");

            try
            {
                // Api call to gpt-3.5-turbo model
                var response = await _client.PostAsync(Globals.OpenAIBaseUrl + "/v1/chat/completions", jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // Get text out of response content
                    foreach (var item in JToken.Parse(responseContent)["choices"])
                    {
                        responseContent = item["message"]["content"].ToString();
                    }

                    if (!Globals.IsSubscribed)
                    {
                        Globals.Credits -= Globals.CHAT_COST;
                    }

                    return responseContent;
                }
                else
                {
                    return "There was an error reaching the AI. Please try again later.";
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return "There was an error reaching the AI. Please try again later.";
            }

        }

        /// <summary>
        /// Single-turn request with no history: a fixed system message comes before the prompt, and
        /// unlike the overloads above no max_tokens is sent.
        /// </summary>
        public async Task<string> GetOpenApiGPT3_5(string prompt)
        {
            // The length request is appended to the prompt text itself, so the model receives it
            // as part of the user's message.
            prompt += ", Please respond in less than 100 words.";
            // Authenticate using Authorization Header (bearer)
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Globals.OpenAIApiKey);
            var messages = new[]
            {
                new { role = "system", content = "You are a helpful assistant." },
                new { role = "user", content = prompt }
            };

            // Creating Content Payload
            var jsonContent = new StringContent(JsonConvert.SerializeObject(new
            {
                model = "gpt-3.5-turbo",
                messages = messages,
                temperature = 0.7
            }), Encoding.UTF8, "application/json");

            try
            {
                // Api call to gpt-3.5-turbo model
                var response = await _client.PostAsync(Globals.OpenAIBaseUrl + "/v1/chat/completions", jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // Get text out of response content
                    foreach (var item in JToken.Parse(responseContent)["choices"])
                    {
                        responseContent = item["message"]["content"].ToString();
                    }

                    if (!Globals.IsSubscribed)
                    {
                        Globals.Credits -= Globals.CHAT_COST;
                    }
                    
                    return responseContent;
                }
                else
                {
                    return "There was an error reaching the AI. Please try again later.";
                }
            }
            catch (Exception ex)
            {
                // The exception is logged to App Center and not rethrown; callers get the same
                // apology text as for an error status.
                Crashes.TrackError(ex);
                return "There was an error reaching the AI. Please try again later.";
            }
        }
    }
}
