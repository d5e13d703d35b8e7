/*
 * Shows one generated image in a chat-style bubble with Download, Delete and Share buttons.
 * BuildRenderTree builds the markup by hand and wires each button's click to a handler. ImageUrl
 * is only the displayed image source, while Share and Download both read the local file at
 * ImagePath. Delete only passes Serial to the parent's DeleteItem callback, so the parent does the
 * actual removal. Download first asks for read access through RequestPermissionAsync, then checks
 * or requests write access, copies the file into the public Downloads folder and reports each
 * outcome with a toast.
 */
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;
using Blazored.Modal;
using Blazored.Modal.Services;
using CommunityToolkit.Maui.Alerts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AppCenter.Crashes;
using Microsoft.JSInterop;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using System;
using System.IO;
using System.Threading.Tasks;
using DradeBex.Models;
using DradeBex.Views.Modals;
using PermissionStatus = Microsoft.Maui.ApplicationModel.PermissionStatus;

namespace DradeBex.Views.Parts
{
    public class ImageBubble : ComponentBase
    {
        [Inject]
        private Database Db { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private IModalService Modal { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// Used only as the src of the displayed img element.
        /// </summary>
        [Parameter]
        public string ImageUrl { get; set; }

        /// <summary>
        /// Called with Serial when Delete is clicked. When it is null, clicking Delete does
        /// nothing.
        /// </summary>
        [Parameter]
        public Action<int> DeleteItem { get; set; }

        /// <summary>
        /// Identifies this bubble to the parent, which receives it through DeleteItem.
        /// </summary>
        [Parameter]
        public int Serial { get; set; }

        /// <summary>
        /// Local file path that is shared and copied. Its file name becomes the name of the copy in
        /// Downloads.
        /// </summary>
        [Parameter]
        public string ImagePath { get; set; }
         

        //Methods
        private void Delete()
        {
            // The null check stops a bubble rendered without a delete handler from throwing on
            // click.
            if (DeleteItem != null)
            {
                DeleteItem(Serial);
            }
        }

        private async Task ShareImage()
        {

            // The share sheet gets the file at ImagePath, not the displayed ImageUrl.
            await Share.Default.RequestAsync(new ShareFileRequest
            {
                Title = "Share text file",
                File = new ShareFile(ImagePath)
            });
        }


        private async Task Download()
        {
            try
            {

                // Its boolean result is not used. Only the StorageWrite status below decides
                // whether the copy happens.
                await RequestPermissionAsync();

                var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

                if (status == PermissionStatus.Granted)
                {
                    // Destination is this folder plus the source file name, so a source ending in
                    // img_42.png is copied to Downloads/img_42.png.
                    var dirPublic = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);

                    if (File.Exists(ImagePath))
                    {
                        var filename = Path.GetFileName(ImagePath);

                        string destination = Path.Combine(dirPublic.ToString(), filename);

                        // An existing file with the same name is never overwritten. File.Copy
                        // without an overwrite flag would throw IOException here, so a toast is
                        // shown instead.
                        if(!File.Exists(destination))
                        {

                            File.Copy(ImagePath, destination);
                            await Toast.Make("Image downloaded successfully into your downloads folder.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                        }
                        else
                        {
                            await Toast.Make("Image already downloaded", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                        }

                    }
                    else
                    {
                        await Toast.Make("Source image doesn't exist!", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                    }
                }
                else
                {
                    // Reached only when write access was not already granted. The user is asked
                    // once, and on success the same copy steps run as in the branch above.
                    status = await Permissions.RequestAsync<Permissions.StorageWrite>();

                    if (status == PermissionStatus.Granted)
                    {
                        var dirPublic = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);

                        if (File.Exists(ImagePath))
                        {
                            var filename = Path.GetFileName(ImagePath);

                            string destination = Path.Combine(dirPublic.ToString(), filename);

                            if(!File.Exists(destination))
                            {
                                File.Copy(ImagePath, destination);

                                await Toast.Make("Image downloaded successfully into your downloads folder.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                            }
                            else
                            {
                                await Toast.Make("Image already downloaded into your downloads folder.", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                            }

                        }
                        else
                        {
                            await Toast.Make("Source image doesn't exist!", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
                        }
                    }
                    else
                    {
                        // handle permission not given

                        if (DeviceInfo.Platform == DevicePlatform.Android && Permissions.ShouldShowRationale<Permissions.StorageWrite>())
                        {
                            // The explanatory modal appears only when Android reports that a
                            // rationale should be shown. Otherwise the click ends with no message.
                            Modal.Show<StoragePermReq>();
                        }
                    }

                }
                
            }
            catch (Exception ex)
            {
                // Catches failures from the permission calls, the file checks and File.Copy. It
                // also catches the NullReferenceException that RequestPermissionAsync throws when
                // there is no current activity.
                await Toast.Make("Couldn't save image. Check permissions", CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
               
                // Sends the exception to App Center crash reporting after the user has seen the
                // toast.
                Crashes.TrackError(ex);
            }

        }


    /// <summary>
    /// Returns true only when ReadExternalStorage is already granted. Otherwise it may show a
    /// toast, waits on the StorageRead request, and returns false.
    /// </summary>
    public async Task<bool> RequestPermissionAsync()
    {
        // Needs a live Android activity for the permission calls, so a null activity ends the
        // method with an exception instead of a result.
        var activity = Platform.CurrentActivity ?? throw new NullReferenceException("Current activity is null");

        if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted)
        {
            return true;
        }


        // Android returns true here after the user has denied the permission once but not
        // permanently. In that case the toast explains the request before the dialog appears.
        if (ActivityCompat.ShouldShowRequestPermissionRationale(activity, Android.Manifest.Permission.ReadExternalStorage))
        {
            await Toast.Make("Please grant access to external storage", CommunityToolkit.Maui.Core.ToastDuration.Short, 12).Show();
        }
        // This waits for the user's answer, so Download's own request doesn't come while this
        // dialog is open. The method returns false whenever the permission was not already held.
        await Permissions.RequestAsync<Permissions.StorageRead>();
        


        return false;
    }


        /// <summary>
        /// The sequence numbers 0 to 26 are fixed literals that Blazor uses to match elements
        /// between renders, so they must stay constant and unique when markup is edited. The
        /// nesting is row, col-lg-12, image-msg-sec, then the image wrapper, the button list and
        /// the icon.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-lg-12");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "image-msg-sec");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "image-msg-content");
            builder.OpenElement(8, "img");
            builder.AddAttribute(9, "src", ImageUrl);
            builder.AddAttribute(10, "alt", "Generated Image");
            builder.AddAttribute(11, "class", "img-fluid");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(12, "\r\n            ");

            builder.OpenElement(13, "ul");
            builder.AddAttribute(14, "class", "image_button");

            builder.OpenElement(15, "li");
            // Creating the callback with this as receiver makes the component re-render after the
            // async handler finishes.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Download));
            builder.AddMarkupContent(17, "<img src=\"/images/download.png\" width=\"10\" alt> Download");
            builder.CloseElement();

            builder.AddMarkupContent(18, "\r\n                ");

            builder.OpenElement(19, "li");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Delete));
            builder.AddMarkupContent(21, "<img src=\"/images/delete.png\" width=\"10\" alt>Delete");
            builder.CloseElement();

            builder.AddMarkupContent(22, "\r\n                ");

            builder.OpenElement(23, "li");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShareImage));
            builder.AddMarkupContent(25, "<img src=\"/images/share.png\" width=\"10\" alt> Share");
            builder.CloseElement();

            // Closes the ul of buttons, so the icon markup that follows sits directly inside
            // image-msg-sec.
            builder.CloseElement();

            builder.AddMarkupContent(26, "\r\n\r\n            <img src=\"/images/icon.png\" alt class=\"ai-img\">");

            // These three calls close image-msg-sec, col-lg-12 and row, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
