/*
 * Besides displaying the page, the view fetches the same URL again with a shared HttpClient and
 * reads the page's title element into the bindable Title. Each change of Source cancels the
 * previous fetch and starts a new one. RaiseUnloading cancels any fetch in progress and clears
 * Title.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WeldeRex.Shared.Control
{
    public class CustomWebView : WebView
    {
        /// <summary>
        /// One client is shared by all instances. Its 30-second timeout ends a fetch with
        /// TaskCanceledException, which Load swallows.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(CustomWebView));

        private CancellationTokenSource _loading;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            private set => SetValue(TitleProperty, value);
        }

        public void RaiseUnloading()
        {
            _loading?.Cancel();
            Title = null;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only URL sources produce a title; any other source passes null, which just clears
            // Title.
            if (propertyName == SourceProperty.PropertyName)
                Load((Source as UrlWebViewSource)?.Url);
        }

        private async void Load(string url)
        {
            _loading?.Cancel();
            _loading = new CancellationTokenSource();
            var token = _loading.Token;
            Title = null;
            if (string.IsNullOrEmpty(url))
                return;
            try
            {
                var html = await Client.GetStringAsync(url, token);
                var match = Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // Checked after the await because a newer Load may have replaced _loading in the
                // meantime, and its title must not be overwritten. A page without a title element
                // gets an empty string, while a missing URL or a failed fetch leaves Title null.
                if (!token.IsCancellationRequested)
                    Title = match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value.Trim()) : string.Empty;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
            }
        }
    }
}
