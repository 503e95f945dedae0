/*
 * Shows a web page passed in as the "WebItem" navigation argument, copying its Title and Url into
 * bindable properties when the view appears.
 */
using System;

using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.ViewModels
{
    public class WebViewViewModel : BaseViewModel
    {
        /// <summary>
        /// Throws ArgumentException when the argument is missing, so OnViewAppearing needs a
        /// "WebItem" entry.
        /// </summary>
        public WebPageItem WebItem
        {
            get
            {
                if (InputArgs.ContainsKey("WebItem"))
                {
                    return (WebPageItem)InputArgs["WebItem"];
                }
                throw new ArgumentException("WebItem");
            }
        }

        private string _pageUrl;
        public string PageUrl
        {
            get { return _pageUrl; }
            set
            { SetProperty(ref _pageUrl, value); }
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            Title = WebItem.Title;
            PageUrl = WebItem.Url;
        }
    }
}
