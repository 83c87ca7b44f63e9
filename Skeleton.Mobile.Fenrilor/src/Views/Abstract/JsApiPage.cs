/*
 * Hosts web content for a page and lets its JavaScript drive the native page. JavaScriptAction
 * receives an action name and HTML-encoded data, handles toolbar and loading-indicator commands
 * itself, and passes any other action to JSAPIFactory. Non-empty results and toolbar clicks go
 * back to listeners through the InvokeJavaScript event. Toolbar items added by script are kept
 * under their script-given id so that a later remove can find them. URL and Cookies raise property
 * change notifications, and subclasses react to web navigation by overriding the two empty hooks.
 */
using Skeleton.Mobile.Fenrilor.JSAPI;
using Skeleton.Mobile.Fenrilor.JSAPI.Models;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Framework.Controls.Forms.ProgressIndication;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace Skeleton.Mobile.Fenrilor.Views.Abstract
{
    public abstract class JsApiPage : FenrilorPage
    {
        private string url;
        public string URL
        {
            get => url;
            protected set
            {
                // Notifies only when the value actually changes, so assigning the same string
                // raises no event.
                if (url != value)
                {
                    url = value;
                    OnPropertyChanged(nameof(URL));
                }
            }
        }
        /// <summary>
        /// Maps the script-supplied id to the exact ToolbarItem instance, which is needed to remove
        /// it from ToolbarItems later; a second add with the same id is ignored.
        /// </summary>
        private Dictionary<string, ToolbarItem> JSToolbarItems { get; set; } = new Dictionary<string, ToolbarItem>();

        private CookieCollection cookies;
        public CookieCollection Cookies
        {
            get => cookies;
            protected set
            {
                if (cookies != value)
                {
                    cookies = value;
                    OnPropertyChanged(nameof(Cookies));
                }
            }
        }

        /// <summary>
        /// Carries script text back to listeners: non-empty factory results and the Click string of
        /// a script-made toolbar item.
        /// </summary>
        public event EventHandler<string> InvokeJavaScript;

        public event EventHandler Pause;

        /// <summary>
        /// Result starts with " - ", e.g. " - Fenrilor 2.1 - Android 11" for version 2.1 on Android
        /// 11.
        /// </summary>
        public static string GetCustomUserAgent()
        {
            return " - Fenrilor " + 
                Skeleton.Mobile.Framework.Device.Device.Instance.CurrentAppManager.Version + 
                " - " + 
                Skeleton.Mobile.Framework.Device.Device.Instance.CurrentDeviceManager.OS + 
                " " + 
                Skeleton.Mobile.Framework.Device.Device.Instance.CurrentDeviceManager.OSVersion;

        }

        void OnInvokeJavaScript(string result)
        {
            InvokeJavaScript?.Invoke(this, result);
        }
        /// <summary>
        /// Empty by default; the ref flag lets an override set cancel to true to stop the
        /// navigation.
        /// </summary>
        public virtual void OnWebViewNavigating(string url, ref bool cancel)
        {

        }

        public virtual void OnWebViewNavigated(string url, bool success = true)
        {

        }

        public void OnPause()
        {
            Pause?.Invoke(this, EventArgs.Empty);
        }

        public async void JavaScriptAction(string action, string data)
        {
            // Decoded before any JSON parsing, so an entity such as &quot; reaches the
            // deserializer as a real quote.
            string decodedData = HttpUtility.HtmlDecode(data);
            switch (action)
            {
                case "addToolbarItem": await SafeFunctionCall(AddToolbarItem, decodedData); break;
                case "removeToolbarItem": await SafeFunctionCall(RemoveToolbarItem, decodedData); break;
                case "setBackgroundWorking": await SafeFunctionCall(SetBackgroundWorking, decodedData); break;
                // Unknown actions go to the factory; a null, empty or whitespace result is not
                // raised.
                default:
                    string result = await JSAPIFactory.JavaScriptAction(action, decodedData);
                    if (!String.IsNullOrWhiteSpace(result))
                    {
                        OnInvokeJavaScript(result);
                    }
                    break;
            }
        }

        /// <summary>
        /// The action runs synchronously; any exception it throws is logged through ErrorLog and
        /// not rethrown, so a bad payload leaves the page as it was.
        /// </summary>
        private async Task SafeFunctionCall(Action<string> function, string decodedData)
        {
            try
            {
                function.Invoke(decodedData);
            }
            catch (Exception E)
            {
                await ErrorLog.Instance.AddExceptionRecord(true, E);
            }
        }
        void AddToolbarItem(string data)
        {
            ToolbarItemAddData parsedData = JsonConvert.DeserializeObject<ToolbarItemAddData>(data);
            // An id that is already present makes the whole call a no-op.
            if (!JSToolbarItems.ContainsKey(parsedData.Id))
            {
                string fontResource = App.GetFontResource(parsedData.FontKey);
                // The font family differs by platform: on iOS it is the resource name itself,
                // elsewhere a resource "Icons" becomes "fonts/Icons.ttf#".
                ToolbarItem item = new ToolbarItem
                {
                    Text = parsedData.Text,
                    IconImageSource = new FontImageSource
                    {
                        Glyph = parsedData.Icon,
                        FontFamily = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ? 
                        fontResource : "fonts/" + fontResource + ".ttf#",
                        Color = (Color)Application.Current.Resources["PrimaryTextColor"],
                        Size = 24
                    }
                };
                item.Clicked += (sender, e) =>
                {
                    OnInvokeJavaScript(parsedData.Click);
                };

                // Both collections are updated together so the dictionary always matches what
                // script added.
                ToolbarItems.Add(item);
                JSToolbarItems.Add(parsedData.Id, item);
            }
        }

        void RemoveToolbarItem(string data)
        {
            ToolbarItemRemoveData parsedData =
                    JsonConvert.DeserializeObject<ToolbarItemRemoveData>(data);
            // Unknown ids are ignored.
            if (JSToolbarItems.ContainsKey(parsedData.Id))
            {
                ToolbarItems.Remove(JSToolbarItems[parsedData.Id]);
                JSToolbarItems.Remove(parsedData.Id);
            }

        }

        void SetBackgroundWorking(string data)
        {
            SetBackgroundWorkingData parsedData =
                    JsonConvert.DeserializeObject<SetBackgroundWorkingData>(data);
            // Forwards the flag and loading text to the base page's working indicator.
            SetBackgroundWorkingInternal(parsedData.IsInBackgroundWorking, parsedData.LoadingText);
        }
    }
}
