// Stand-in for System.Windows.Navigation and the phone's frame: pages by URI, back stack, navigation events.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; }

        public Uri Uri { get; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationContext
    {
        internal Uri Uri;

        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; }
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return frame.CanGoBack; }
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<Page> backStack = new Stack<Page>();
        private readonly NavigationService service;
        private bool goBackPending;

        public PhoneApplicationFrame()
        {
            service = new NavigationService(this);
            Current = this;
        }

        internal static PhoneApplicationFrame Current { get; private set; }

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        public Uri CurrentSource { get; private set; }

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        // carried out on the Dispatcher after the caller returns
        public bool Navigate(Uri source)
        {
            // No Navigating event is raised, so a navigation here can't be cancelled. The phone's
            // frame raises Navigating first, with a Cancel flag.
            Dispatcher.BeginInvoke(() => Show(source, null));
            return true;
        }

        // a second GoBack asked for while one is pending goes back once
        public void GoBack()
        {
            if (goBackPending)
            {
                return;
            }
            goBackPending = true;
            Dispatcher.BeginInvoke(() =>
            {
                goBackPending = false;
                Page leaving = Content as Page;
                Page page = backStack.Pop();
                Enter(page, leaving, page.NavigationContext.Uri);
            });
        }

        // the hardware back key: BackKeyPress, then back unless cancelled; back from the first page closes the app
        internal void BackKey()
        {
            var args = new CancelEventArgs();
            (Content as PhoneApplicationPage)?.RaiseBackKeyPress(args);
            if (args.Cancel)
            {
                return;
            }
            if (CanGoBack)
            {
                GoBack();
                return;
            }
            Dispatcher.BeginInvoke(() =>
            {
                if (!goBackPending && !CanGoBack)
                {
                    Close();
                }
            });
        }

        internal void Close()
        {
            PhoneApplicationService.Current?.RaiseClosing();
            (Content as Page)?.NavigatedFrom(new NavigationEventArgs(null, new Uri("app://external/")));
            Handset.AppEnded("closed");
        }

        internal void Show(Uri source, Page page)
        {
            try
            {
                page = page ?? CreatePage(source);
            }
            catch (Exception exception)
            {
                var failed = new NavigationFailedEventArgs(source, exception);
                NavigationFailed?.Invoke(this, failed);
                if (!failed.Handled)
                {
                    throw;
                }
                return;
            }
            Page leaving = Content as Page;
            if (leaving != null)
            {
                backStack.Push(leaving);
            }
            Enter(page, leaving, source);
        }

        private void Enter(Page page, Page leaving, Uri source)
        {
            var args = new NavigationEventArgs(page, source);
            leaving?.NavigatedFrom(args);
            Content = page;
            CurrentSource = source;
            Navigated?.Invoke(this, args);
            page.NavigatedTo(args);
            page.RaiseLoaded();
        }

        private Page CreatePage(Uri source)
        {
            string[] parts = source.OriginalString.Split('?');
            string path = parts[0].TrimStart('/');
            var query = new Dictionary<string, string>();
            if (parts.Length > 1)
            {
                foreach (string pair in parts[1].Split('&'))
                {
                    string[] keyValue = pair.Split('=');
                    query[Uri.UnescapeDataString(keyValue[0])] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : "";
                }
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                using (Stream xaml = assembly.GetManifestResourceStream(path))
                {
                    if (xaml == null)
                    {
                        continue;
                    }
                    string cls = (string)XDocument.Load(xaml).Root.Attribute((XNamespace)"http://schemas.microsoft.com/winfx/2006/xaml" + "Class");
                    var page = (Page)Activator.CreateInstance(assembly.GetType(cls, true));
                    page.NavigationService = service;
                    page.NavigationContext = new NavigationContext(query) { Uri = source };
                    return page;
                }
            }
            throw new InvalidOperationException("No XAML file at " + source);
        }

        internal void ShowPage(Page page, Uri source)
        {
            page.NavigationService = service;
            page.NavigationContext = new NavigationContext(new Dictionary<string, string>()) { Uri = source };
            Show(source, page);
        }
    }

    /// <summary>
    /// This frame behaves exactly like PhoneApplicationFrame, with no page transitions played. The
    /// toolkit's TransitionFrame animates each page change.
    /// </summary>
    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitOrLandscape = 3
    }

    public enum PageOrientation
    {
        None = 0,
        Portrait = 1,
        Landscape = 2
    }

    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }

        public SupportedPageOrientation SupportedOrientations { get; set; }

        public PageOrientation Orientation { get; set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
            BackKeyPress?.Invoke(this, e);
        }

        internal void RaiseBackKeyPress(CancelEventArgs e)
        {
            OnBackKeyPress(e);
        }
    }
}
