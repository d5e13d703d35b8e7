/*
 * Runs a chat-style screen where the user types or dictates a description and gets back a
 * generated image. A prompt goes from the Question input to GenerateImage, which checks credits,
 * subscription and network. GetImage then fetches an image URL, downloads it with SaveImageFromUrl
 * and appends a Convo to Conversation. BuildRenderTree draws one bubble per Conversation entry and
 * passes each its list position, so Delete can remove it. Code that adds bubbles sets
 * ScrollNeeded, and OnAfterRenderAsync uses it once to scroll the page through JavaScript.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Blazored.Modal;
using Blazored.Modal.Services;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.Networking;
using Plugin.MauiMTAdmob;
using DradeBex;
using DradeBex.Classes;
using DradeBex.Models;
using DradeBex.Views.Modals;
using DradeBex.Views.Parts;
namespace DradeBex.Views.Parts
{
	public class Art : ComponentBase
	{
		/// <summary>
		/// Injected services are not yet set when the constructor runs, so it only touches static
		/// state and fields. Conversation's initializer has already run, so the greeting can be
		/// added here.
		/// </summary>
		public Art()
		{
			if (!CrossMauiMTAdmob.Current.IsRewardedLoaded())
			{
				Globals.LoadRewardedVideo();
			}
			this.Speech = DradeBex.Classes.SpeechToText.Default;
			this.ImageAPI = new DradeBex.Classes.ImageAPI();
			this.ScrollNeeded = true;
			this.Conversation.Add(new Convo
			{
				Text = "Hi! Please describe what you want to draw. Use as much detail as you want.",
				Speaker = Convo.SpeakerEnum.Start
			});
		}

		/// <summary>
		/// Scrolls after a render that set the flag, so new bubbles come into view.
		/// </summary>
		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			// The flag is cleared before the await, so a render that happens during the JavaScript
			// call does not scroll a second time.
			if (this.ScrollNeeded)
			{
				this.ScrollNeeded = false;
				await this.ScrollToBottom();
			}
			await base.OnAfterRenderAsync(firstRender);
		}

		private async Task ScrollToBottom()
		{
			// Calls a page-level JavaScript function named scrollToBottom, which must be defined
			// in the host page's scripts.
			await this.JSRuntime.InvokeVoidAsync("scrollToBottom");
		}

		/// <summary>
		/// Toggles dictation: the first tap starts listening after a permission check, and a tap
		/// while listening cancels it through CancelListen.
		/// </summary>
		private async Task ListenToggle()
		{
			if (!this.Listening)
			{
				if (await this.Speech.RequestPermissions())
				{
					this.CancelListen = new CancellationTokenSource();
					CancellationToken cancelToken = this.CancelListen.Token;
					// Set while the listen runs, so only a tap during it cancels.
					this.Listening = true;
					try
					{
						// Each partial result is appended to Question with a trailing space, so
						// the input fills as the user speaks. When Listen completes, its return
						// value replaces Question.
						this.Question = await this.Speech.Listen(CultureInfo.GetCultureInfo("en-us"), new Progress<string>(partialText =>
						{
							this.Question = this.Question + partialText + " ";
						}), cancelToken);
						this.Listening = false;
					}
					catch (Exception ex)
					{
						await Toast.Make(ex.Message, ToastDuration.Short, 14.0).Show(cancelToken);
						this.Listening = false;
					}
				}
				else
				{
					await Toast.Make("Permission denied", ToastDuration.Short, 14.0).Show();
					this.Listening = false;
				}
			}
			else
			{
				// Listening is only true while a Listen runs, so CancelListen has been
				// created by then.
				this.CancelListen.Cancel();
				this.Listening = false;
			}
		}

		public async Task GenerateImage()
		{
			// A subscriber may generate with any credit balance. Anyone else needs at least
			// IMAGE_COST credits, or gets the reward pop-up instead.
			if (Globals.Credits >= Globals.IMAGE_COST || Globals.IsSubscribed)
			{
				if (!string.IsNullOrEmpty(this.Question))
				{
					if (Connectivity.NetworkAccess == NetworkAccess.Internet || Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
					{
						this.ShowWait = true;
						this.Conversation.Add(new Convo
						{
							Text = this.Question,
							Speaker = Convo.SpeakerEnum.Person
						});
						// The prompt is copied before Question is cleared, so the input empties at
						// once while the request still uses the typed text.
						string prompt = this.Question;
						this.Question = "";
						this.ScrollNeeded = true;
						// Blazor renders once when this handler first yields, so the user's bubble
						// and the spinner appear while the image request is pending.
						try
						{
							await this.GetImage(prompt, "dalle");
						}
						catch (Exception ex)
						{
							// A failure appears as a greeting-style bubble in the chat instead of
							// propagating out of the event handler.
							this.Conversation.Add(new Convo
							{
								Text = "An error occurred. " + ex.Message,
								Speaker = Convo.SpeakerEnum.Start
							});
						}
						this.ShowWait = false;
						this.ScrollNeeded = true;
						// Next(1, 3) returns 1 or 2, so while NeverShowAgain is false the rating
						// prompt shows after about half of the generations.
						if (!Globals.NeverShowAgain && new Random().Next(1, 3) == 1)
						{
							ModalOptions reviewOptions = new ModalOptions
							{
								Position = ModalPosition.BottomLeft,
								HideCloseButton = true,
								HideHeader = true,
								Class = "modal-review",
								DisableBackgroundCancel = true
							};
							this.Modal.Show<RateUs>(string.Empty, reviewOptions);
						}
					}
					else
					{
						await Toast.Make("Please check your network connection and try again.", ToastDuration.Short, 14.0).Show();
					}
				}
				else
				{
					await Toast.Make("Please write something first", ToastDuration.Short, 14.0).Show();
				}
			}
			else
			{
				// Sets the global disabled flag before showing the reward pop-up, which runs in
				// its own component.
				Globals.IsButtonDisabled = true;
				ModalOptions rewardOptions = new ModalOptions
				{
					Position = ModalPosition.BottomLeft,
					HideCloseButton = true,
					HideHeader = true,
					Class = "modal-reward",
					DisableBackgroundCancel = true
				};
				this.Modal.Show<RewardPopUp>(string.Empty, rewardOptions);
			}
		}

		public async Task SaveImageFromUrl(string imageUrl)
		{
			string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			// The name has one-second resolution, so two saves within the same second get the same
			// path, and File.Create overwrites the first. savePath is assigned before the network
			// check, so it holds a path even when no file gets written.
			this.savePath = Path.Combine(documentsPath, $"image_{DateTime.Now:yyyyMMddHHmmss}.png");
			if (Connectivity.NetworkAccess == NetworkAccess.Internet || Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
			{
				using (HttpClient httpClient = new HttpClient())
				{
					HttpResponseMessage response = await httpClient.GetAsync(imageUrl);
					if (response.IsSuccessStatusCode)
					{
						using (Stream stream = await response.Content.ReadAsStreamAsync())
						{
							using (FileStream fileStream = File.Create(this.savePath))
							{
								await stream.CopyToAsync(fileStream);
							}
						}
					}
				}
			}
			else
			{
				await Toast.Make("Please check your network connection and try again.", ToastDuration.Short, 14.0).Show();
			}
		}

		/// <summary>
		/// item is the Serial a bubble received at render time. After removal, StateHasChanged
		/// re-renders the list, so the remaining bubbles get new serials that match their
		/// positions.
		/// </summary>
		private void Delete(int item)
		{
			if (item <= this.Conversation.Count - 1)
			{
				this.Conversation.RemoveAt(item);
				base.StateHasChanged();
				return;
			}
			Toast.Make("There's nothing to delete", ToastDuration.Short, 14.0).Show();
		}

		private async Task GetImage(string prompt, string apiName)
		{
			// The branch is picked by exact string match; any other apiName adds nothing to
			// Conversation.
			if (apiName == "dalle")
			{
				this.generatedImageUrl = await this.ImageAPI.GetImageUrlUsingDalleAPI(prompt);
				// GetImage reads savePath right after this call, so the download must finish
				// before the Convo is built.
				await this.SaveImageFromUrl(this.generatedImageUrl);
				this.Conversation.Add(new Convo
				{
					ImageUrl = this.generatedImageUrl,
					ImagePath = this.savePath,
					Speaker = Convo.SpeakerEnum.Machine
				});
			}
			else if (apiName == "stability.ai")
			{
				string base64Image = await this.ImageAPI.GetImageStabilityAPI(prompt);
				// The data URL lets the bubble show the image inline without a network fetch. The
				// decoded bytes are also written to a timestamped file under local application
				// data.
				string dataUrl = "data:image/png;base64," + base64Image;
				byte[] imageBytes = Convert.FromBase64String(base64Image);
				string imagePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $"image_{DateTime.Now:yyyyMMddHHmmss}.png");
				File.WriteAllBytes(imagePath, imageBytes);
				this.Conversation.Add(new Convo
				{
					ImageUrl = dataUrl,
					ImagePath = imagePath,
					Speaker = Convo.SpeakerEnum.Machine
				});
			}
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "section");
			builder.AddAttribute(1, "class", "chatarea");

			
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "container");
			int index = 0;

			// Every entry shares the same sequence numbers for its bubble type, and the running
			// index gives each bubble its position for Delete.
			foreach (Convo convo in this.Conversation)
			{
				if (convo.Speaker == Convo.SpeakerEnum.Start)
				{
					builder.OpenComponent<AIBubble>(4);
					builder.AddAttribute(5, "Text", convo.Text);
					builder.AddAttribute(6, "DeleteItem", new Action<int>(this.Delete));
					builder.AddAttribute(7, "Serial", index);
					builder.CloseComponent();
				}
				else if (convo.Speaker == Convo.SpeakerEnum.Machine)
				{
					builder.OpenComponent<ImageBubble>(8);
					builder.AddAttribute(9, "ImageUrl", convo.ImageUrl);
					builder.AddAttribute(10, "ImagePath", convo.ImagePath);
					builder.AddAttribute(11, "DeleteItem", new Action<int>(this.Delete));
					builder.AddAttribute(12, "Serial", index);
					builder.CloseComponent();
				}
				else
				{
					builder.OpenComponent<MeBubble>(13);
					builder.AddAttribute(14, "Text", convo.Text);
					builder.AddAttribute(15, "DeleteItem", new Action<int>(this.Delete));
					builder.AddAttribute(16, "Serial", index);
					builder.CloseComponent();
				}
				index++;
			}

			builder.OpenElement(17, "div");
			// Blazor leaves out a boolean attribute when it is false, so the spinner is hidden
			// unless ShowWait is true.
			builder.AddAttribute(18, "hidden", !this.ShowWait);
			builder.AddAttribute(19, "class", "spinner");
			builder.AddMarkupContent(20, "<img width=\"48\" src=\"/images/spinner.svg\">");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(21, "\r\n\r\n");
			builder.OpenElement(22, "section");
			builder.AddAttribute(23, "class", "que-sec");
			builder.OpenElement(24, "div");
			builder.AddAttribute(25, "class", "container");
			builder.OpenElement(26, "div");
			builder.AddAttribute(27, "class", "row");
			builder.OpenElement(28, "div");
			builder.AddAttribute(29, "class", "col-lg-12");
			builder.OpenElement(30, "div");
			builder.AddAttribute(31, "style", "position: relative;");
			builder.OpenElement(32, "button");
			builder.AddAttribute(33, "name", "btnSpeak");
			// Each click calls ListenToggle, which either starts or cancels dictation depending on
			// Listening.
			builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.ListenToggle));
			builder.AddAttribute(35, "class", "mic-btn");
			builder.AddMarkupContent(36, "<img src=\"/images/mic.png\" width=\"15\" alt>");
			builder.CloseElement();
			builder.AddMarkupContent(37, "\r\n                    ");
			builder.OpenElement(38, "form");
			builder.AddAttribute(39, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, this.GenerateImage));
			builder.OpenElement(40, "input");
			builder.AddAttribute(41, "id", "question");
			builder.AddAttribute(42, "name", "question");
			builder.AddAttribute(43, "type", "text");
			builder.AddAttribute(44, "enterkeyhint", "send");
			builder.AddAttribute(45, "placeholder", "What do you want to create?");
			builder.AddAttribute(46, "class", "form-control");
			builder.AddAttribute(47, "value", BindConverter.FormatValue(this.Question));
			// Two-way binding: the change event writes the input's text back to Question.
			// SetUpdatesAttributeName tells the renderer that this event updates the value
			// attribute.
			builder.AddAttribute(48, "onchange", EventCallback.Factory.CreateBinder(this, value => this.Question = value, this.Question));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.AddMarkupContent(49, "\r\n                        ");
			builder.AddMarkupContent(50, "<button type=\"submit\" class=\"send-btn\" name=\"btnSend\" id=\"btnSend\"><img src=\"/images/send.png\" width=\"15\" alt></button>");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// Set by GetImage and then passed to SaveImageFromUrl.
		/// </summary>
		private string generatedImageUrl;

		/// <summary>
		/// Written by SaveImageFromUrl and read by GetImage for the new Convo's ImagePath.
		/// </summary>
		private string savePath;

		private DradeBex.Classes.ImageAPI ImageAPI;

		/// <summary>
		/// A new source is created for each listen, and a second tap cancels it.
		/// </summary>
		private CancellationTokenSource CancelListen;

		private readonly DradeBex.Classes.ISpeechToText Speech;

		/// <summary>
		/// True only while a Listen call is running; ListenToggle uses it to decide between
		/// starting and cancelling.
		/// </summary>
		private bool Listening;

		[Inject]
		private Database Db { get; set; }

		[Inject]
		private NavigationManager Navigation { get; set; }

		[Inject]
		private IModalService Modal { get; set; }

		[Inject]
		private IJSRuntime JSRuntime { get; set; }

		public bool ShowWait { get; set; }

		public string Question { get; set; }

		private bool ScrollNeeded { get; set; }

		/// <summary>
		/// Holds the chat in display order; list positions are the Serial values used by Delete.
		/// </summary>
		private List<Convo> Conversation { get; set; } = new List<Convo>();
	}
}
