// Stand-in for the UI kit's content page, the base of every app page. The navigation page shows the page's
// frame (navigation bar + PageContent) and drives its lifecycle: OnAppearingStarted/Finished, OnDisappearingStarted/Finished.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DORDARIO_UI_Kit
{
    // Holds the page's Content inside the page frame.
    public class DordarioPageContent : ContentView
    {
        public int AnimationPosition { get; set; }
    }

    public class DordarioContentPage : ContentPage, IDisposable
    {
        public enum PageState
        {
            Created,        // constructed, not in a navigation
            Initializing,   // pushed, its appearing has not started
            Initialized,    // inserted below the top, never shown
            Appearing,      // the top page: from OnAppearingStarted until it starts to disappear
            Disappearing,   // covered or removed, transition running
            Disappeared,    // in the stack below the top
            Terminate,      // removed from the navigation and disposed
            Appeared = Appearing, AppearingCompleted = Appearing, ON_APPEARING_FINISHED = Appearing, Open = Appearing,
            RUNNING = Appearing, Foreground = Appearing, ENABLED = Appearing, Actived = Appearing,
        }

        class PageFrame : Layout<View>
        {
            readonly DordarioContentPage mPage;

            public PageFrame(DordarioContentPage aPage)
            {
                mPage = aPage;
                Children.Add(aPage.PageContent);
                Children.Add(aPage.NavigationBar);
            }

            protected override void LayoutChildren(double x, double y, double width, double height)
            {
                double top = mPage.ExpandContentToNavigationBar ? 0 : DordarioViewConstants.STATUS_BAR_HEIGHT + DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
                LayoutChildIntoBoundingRegion(mPage.PageContent, new Rectangle(x, y + top, width, height - top));
                LayoutChildIntoBoundingRegion(mPage.NavigationBar, new Rectangle(x, y + DordarioViewConstants.STATUS_BAR_HEIGHT, width, DordarioViewConstants.NAVIGATION_BAR_HEIGHT));
            }
        }

        DordarioNavigationPage mNavigation;
        bool mExpandContent, mStatusBarBackgroundVisible;
        int mAnimationCount;
        readonly List<string> mAnimations = new List<string>();
        readonly List<AlertArguments> mAlerts = new List<AlertArguments>();
        readonly List<AlertArguments> mGlobalAlerts = new List<AlertArguments>();
        readonly List<ActionSheetArguments> mActionSheets = new List<ActionSheetArguments>();

        public DordarioContentPage()
        {
            NavigationBar = new DordarioNavigationBar(this);
            PageView = new PageFrame(this);
            PageView.SizeChanged += (s, e) => Layout(PageView.Bounds);
            SizeChanged += (s, e) => OnSizeChanged();
        }

        public PageState State { get; internal set; } = PageState.Created;
        public DordarioNavigationBar NavigationBar { get; }
        public DordarioPageContent PageContent { get; } = new DordarioPageContent();
        // What the navigation shows for this page.
        public View PageView { get; }
        internal View NavBackground { get; set; }
        public string AppCategory { get; set; }

        public new DordarioNavigationPage Navigation
        {
            get { return mNavigation ?? Application.Current?.MainPage as DordarioNavigationPage; }
            internal set { mNavigation = value; }
        }

        public new View Content
        {
            get { return PageContent.Content; }
            set { PageContent.Content = value; }
        }

        public bool ExpandContentToNavigationBar
        {
            get { return mExpandContent; }
            set { mExpandContent = value; ((PageFrame)PageView).ForceLayout(); }
        }

        public bool StatusBarBackgroundVisible
        {
            get { return mStatusBarBackgroundVisible; }
            set
            {
                mStatusBarBackgroundVisible = value;
                if (mNavigation != null && mNavigation.CurrentPage == this)
                {
                    mNavigation.UpdateStatusBar();
                }
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == BackgroundColorProperty.PropertyName)
            {
                PageView.BackgroundColor = BackgroundColor;
            }
        }

        #region lifecycle, called by the navigation
        protected internal virtual void OnAppearingStarted()
        {
        }

        protected internal virtual void OnAppearingFinished()
        {
        }

        protected internal virtual void OnDisappearingStarted()
        {
        }

        protected internal virtual void OnDisappearingFinished()
        {
        }

        // Forms' page events for the top page (the activity paused or resumed; a navigation sends them before
        // the page changes state): it disappears and appears again.
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (State == PageState.Appearing)
            {
                OnAppearingStarted();
                OnAppearingFinished();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (State == PageState.Appearing)
            {
                OnDisappearingStarted();
                OnDisappearingFinished();
            }
        }

        public virtual void OnSizeChanged()
        {
        }

        // The navigation waits for this before it runs the transition.
        public virtual bool VerifyLayoutCompletion()
        {
            return true;
        }

        // True once the content and its visible children have been laid out.
        public bool VerifyStackLayoutCompletion()
        {
            var content = Content;
            if (content == null)
            {
                return true;
            }
            if (content.Width < 0 || content.Height < 0)
            {
                return false;
            }
            var layout = content as Layout<View>;
            return layout == null || layout.Children.Where(c => c.IsVisible).All(c => c.Width >= 0 && c.Height >= 0);
        }

        // As in Forms: a page returns true when it handled Back itself; false lets the navigation pop it.
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        // Back button of the device or of the navigation bar: pops this page when it is on top of another.
        internal bool Back()
        {
            if (SendBackButtonPressed())
            {
                return true;
            }
            var navigation = mNavigation;
            if (navigation != null && navigation.CurrentPage == this && navigation.CountPages > 1)
            {
                navigation.Pop();
                return true;
            }
            return false;
        }

        public virtual void Dispose()
        {
            AbortAllAnimations();
        }
        #endregion

        #region animations
        // Runs aAnimation on this page under a new name and returns the name; an abort calls OnAnimationAborted(name).
        public string StartAnimation(Animation aAnimation, double length, Easing easing = null, Action finished = null, uint rate = 16)
        {
            string name = GetType().Name + ".Animation" + (++mAnimationCount);
            mAnimations.Add(name);
            aAnimation.Commit(this, name, rate, (uint)length, easing ?? Easing.Linear, (v, aborted) =>
            {
                mAnimations.Remove(name);
                if (aborted)
                {
                    OnAnimationAborted(name);
                }
                else
                {
                    finished?.Invoke();
                }
            });
            return name;
        }

        public string StartAnimation(Animation aAnimation, double length, Easing easing, Action finished, int via)
        {
            return StartAnimation(aAnimation, length, easing, finished, (uint)via);
        }

        public string StartAnimation(Animation aAnimation, double length, Action animFinished, int delayStep)
        {
            return StartAnimation(aAnimation, length, null, animFinished, (uint)delayStep);
        }

        public bool AbortAnimation(string name)
        {
            return AnimationExtensions.AbortAnimation(this, name);
        }

        public void AbortAllAnimations()
        {
            foreach (var name in mAnimations.ToList())
            {
                AbortAnimation(name);
            }
        }

        protected virtual void OnAnimationAborted(string name)
        {
        }

        // The "send settings" button slides up into view / back down out of it.
        public void ShowSettingButtonAnimation(DordarioButton aButton)
        {
            aButton.IsVisible = true;
            aButton.TranslateTo(0, 0, 250, Easing.CubicOut);
        }

        public void HideSettingButtonAnimation(DordarioButton aButton)
        {
            aButton.TranslateTo(0, aButton.Height > 0 ? aButton.Height : aButton.HeightRequest, 250, Easing.CubicIn);
        }

        public void UnfocusControl(View aView)
        {
            ((aView as DordarioNavigationBar)?.SearchBar ?? aView).Unfocus();
        }
        #endregion

        #region alerts: sent like Page.DisplayAlert from the navigation page, answered by the platform
        Page AlertSender
        {
            get { return (Page)Navigation ?? this; }
        }

        Task<bool> SendAlert(List<AlertArguments> aList, string title, string message, string accept, string cancel)
        {
            var args = new AlertArguments(title, message, accept, cancel);
            aList.RemoveAll(a => a.Result.Task.IsCompleted);
            aList.Add(args);
            MessagingCenter.Send(AlertSender, AlertSignalName, args);
            return args.Result.Task;
        }

        public new Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return SendAlert(mAlerts, title, message, accept, cancel);
        }

        public new Task DisplayAlert(string title, string message, string cancel)
        {
            return SendAlert(mAlerts, title, message, null, cancel);
        }

        // An alert that stays until answered or DismissGlobalAlert.
        public Task ShowAlert(string title, string message, string cancel)
        {
            return SendAlert(mGlobalAlerts, title, message, null, cancel);
        }

        public new Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var args = new ActionSheetArguments(title, cancel, destruction, buttons);
            mActionSheets.Add(args);
            MessagingCenter.Send(AlertSender, ActionSheetSignalName, args);
            return args.Result.Task;
        }

        static void Dismiss(List<AlertArguments> aList)
        {
            foreach (var args in aList.ToList())
            {
                args.SetResult(false);
            }
            aList.Clear();
        }

        public void DismissAlert()
        {
            Dismiss(mAlerts);
        }

        public void DismissGlobalAlert()
        {
            Dismiss(mGlobalAlerts);
        }

        public void DismissActionSheet()
        {
            foreach (var args in mActionSheets)
            {
                args.SetResult(null);
            }
            mActionSheets.Clear();
        }
        #endregion
    }
}
