/*
 * Page view model that holds an id and a page content object, raising a change notification only
 * when the content reference changes, and offers subclasses a helper that turns a
 * newline-separated list of patterns into one alternation regex.
 */
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.ViewModels.Abstract
{
    public class AbsCustomPageViewModel : CancellationViewModel
    {

        private CustomPageContent customPage;

        public CustomPageContent CustomPage
        {
            get { return customPage; }
            set
            {
                if (customPage != value)
                {
                    customPage = value;
                    OnPropertyChanged(nameof(CustomPage));
                }
            }
        }
        private int id;

        public int Id
        {
            get { return id; }
            set{ id = value; }
        }


        public AbsCustomPageViewModel(int id) {
            Id = id;
        }

        /// <summary>
        /// Each non-empty line is used as a raw, unescaped pattern, so "a.com\nb.org" becomes
        /// "(a.com)|(b.org)", where the dots match any character.
        /// </summary>
        protected Regex SkipUrlsRegex(string links) {
            var searchLinks = links.Split(new[] { "\n", "\r\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            var regexLinks = string.Join("|", searchLinks.Select(x => "(" + x + ")"));
            Regex moreUrlsRegex = null;
            try
            {
                moreUrlsRegex = new Regex(regexLinks);
            }
            catch (Exception exc)
            {
                ErrorLog.Instance.StartAddExceptionRecord(true, "Neplatný Regex v blockAddresses.txt.", exc);
            }
            // Null after an invalid pattern has been logged, so callers must check before
            // matching.
            return moreUrlsRegex;
        }
    }
}
