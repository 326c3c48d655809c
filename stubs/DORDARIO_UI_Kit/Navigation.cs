// Stand-in for the UI kit's navigation page: the app's root page and page stack. It shows, from back to front,
// the current page's background view, the page frames, the status bar background and the overlays.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    // Builds the transition from aPageFrom to aPageTo (backgrounds are null when unchanged).
    public delegate Animation PageTransitionAnimationCreator(DordarioContentPage aPageFrom, DordarioContentPage aPageTo,
        View aBGFrom, View aBGTo, DordarioNavigationPage aNavigation, bool aImmediate);

    public class DordarioContentPageSaveData
    {
        public string ClassName { get; set; }
    }

    public class DordarioNavigationPage : ContentPage, IPageContainer<DordarioContentPage>
    {
        const uint TRANSITION_LENGTH = 300;
        const int LAYOUT_WAIT_TICKS = 30;

        public static Thickness ContentsAreaMargin { get; } = new Thickness(0);

        readonly List<DordarioContentPage> mPages = new List<DordarioContentPage>();
        readonly List<IDordarioOverlay> mOverlays = new List<IDordarioOverlay>();
        readonly List<string> mHistory = new List<string>();
        readonly Queue<Action> mTransitions = new Queue<Action>();
        readonly AbsoluteLayout mRoot = new AbsoluteLayout();
        readonly AbsoluteLayout mBackgroundLayer = new AbsoluteLayout();
        readonly AbsoluteLayout mPageLayer = new AbsoluteLayout();
        readonly BoxView mStatusBar = new BoxView { IsVisible = false };
        readonly AbsoluteLayout mOverlayLayer = new AbsoluteLayout { InputTransparent = true };
        bool mBusy, mUserInteraction = true, mStatusBarVisible;
        Color mStatusBarColor;

        // Raised with the current page's StatusBarBackgroundVisible when it or StatusBarBackgroundColor changes.
        public event Action<bool> OnStatusBarBackgroundChanged;

        public DordarioNavigationPage(DordarioContentPage aPage, View aBackground, bool animated)
        {
            BuildLayers();
            Push(aPage, aBackground, animated);
        }

        // Restores the saved page stack; the last entry becomes the current page.
        public DordarioNavigationPage(List<DordarioContentPageSaveData> aSaveData, View aBackground)
        {
            BuildLayers();
            var kit = (IDordarioUIKit)Application.Current;
            for (int i = 0; i < aSaveData.Count - 1; i++)
            {
                InsertPage(kit.CreateInstance(aSaveData[i].ClassName), i, i == 0 ? aBackground : null);
            }
            Push(kit.CreateInstance(aSaveData[aSaveData.Count - 1].ClassName), aSaveData.Count == 1 ? aBackground : null, false);
        }

        void BuildLayers()
        {
            foreach (var layer in new View[] { mBackgroundLayer, mPageLayer, mOverlayLayer })
            {
                AbsoluteLayout.SetLayoutFlags(layer, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(layer, new Rectangle(0, 0, 1, 1));
                mRoot.Children.Add(layer);
            }
            AbsoluteLayout.SetLayoutFlags(mStatusBar, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mStatusBar, new Rectangle(0, 0, 1, DordarioViewConstants.STATUS_BAR_HEIGHT));
            mRoot.Children.Insert(2, mStatusBar);
            Content = mRoot;
        }

        #region state
        public IReadOnlyList<DordarioContentPage> Pages { get { return mPages; } }
        public IReadOnlyList<IDordarioOverlay> Overlays { get { return mOverlays; } }
        public DordarioContentPage CurrentPage { get { return mPages.LastOrDefault(); } }
        public int CountPages { get { return mPages.Count; } }
        // Milliseconds between a pop request and its transition.
        public int PopDelay { get; set; }

        public Rectangle ContentsArea
        {
            get
            {
                var m = ContentsAreaMargin;
                double w = Width > 0 ? Width : Device.Info.ScaledScreenSize.Width;
                double h = Height > 0 ? Height : Device.Info.ScaledScreenSize.Height;
                return new Rectangle(m.Left, m.Top, w - m.HorizontalThickness, h - m.VerticalThickness);
            }
        }

        public bool IsUserInteractionEnable
        {
            get { return mUserInteraction; }
            set { mUserInteraction = value; mRoot.InputTransparent = !value; }
        }

        public Color StatusBarBackgroundColor
        {
            get { return mStatusBarColor; }
            set { mStatusBarColor = value; mStatusBar.Color = value; OnStatusBarBackgroundChanged?.Invoke(mStatusBarVisible); }
        }

        internal void UpdateStatusBar()
        {
            bool visible = CurrentPage != null && CurrentPage.StatusBarBackgroundVisible;
            mStatusBar.IsVisible = visible;
            if (visible != mStatusBarVisible)
            {
                mStatusBarVisible = visible;
                OnStatusBarBackgroundChanged?.Invoke(visible);
            }
        }

        public DordarioContentPage PageAt(int index)
        {
            return index >= 0 && index < mPages.Count ? mPages[index] : null;
        }

        public int PageIndex(DordarioContentPage page)
        {
            return mPages.IndexOf(page);
        }

        // The background shown for the page at index: its own, else the nearest one below it.
        View BackgroundAt(int index)
        {
            for (int i = Math.Min(index, mPages.Count - 1); i >= 0; i--)
            {
                if (mPages[i].NavBackground != null)
                {
                    return mPages[i].NavBackground;
                }
            }
            return null;
        }
        #endregion

        #region stack operations
        // The stack changes at once; the transitions run one after another, so force/forcePop change nothing.
        public void Push(DordarioContentPage page, View background = null, bool animation = true, PageTransitionAnimationCreator creator = null, Action finished = null, bool force = false)
        {
            var from = CurrentPage;
            var bgFrom = BackgroundAt(mPages.Count - 1);
            Attach(page, background, DordarioContentPage.PageState.Initializing);
            mPages.Add(page);
            if (from != null)
            {
                page.NavigationBar.SetDefaultBackImage();
            }
            Log("Push " + page.GetType().Name);
            Transit(from, page, bgFrom, BackgroundAt(mPages.Count - 1), false, animation, creator, finished, new DordarioContentPage[0]);
        }

        public void Push(DordarioContentPage page, bool animated, PageTransitionAnimationCreator creator = null, Action finished = null, bool force = false)
        {
            Push(page, null, animated, creator, finished, force);
        }

        public void Pop(bool animated = true, PageTransitionAnimationCreator pageTransitionCreator = null, Action finished = null)
        {
            if (mPages.Count > 1)
            {
                PopTo(mPages[mPages.Count - 2], animated, pageTransitionCreator, finished);
            }
        }

        public void Pop(bool animated, PageTransitionAnimationCreator animFinishedChild)
        {
            Pop(animated, animFinishedChild, null);
        }

        // Removes every page above page and shows page.
        public void PopTo(DordarioContentPage page, bool animated = true, PageTransitionAnimationCreator creator = null, Action finished = null, bool forcePop = false)
        {
            int index = mPages.IndexOf(page);
            if (index < 0)
            {
                return;
            }
            var from = CurrentPage;
            var bgFrom = BackgroundAt(mPages.Count - 1);
            var removed = mPages.Skip(index + 1).ToArray();
            mPages.RemoveRange(index + 1, removed.Length);
            Log("PopTo " + page.GetType().Name);
            foreach (var overlay in mOverlays.Where(o => removed.Length > 0 && o.IsCancelAtPop()).ToList())
            {
                HideOverlay(overlay);
            }
            Transit(from, page, bgFrom, BackgroundAt(index), true, animated, creator, finished, removed);
        }

        public void InsertPage(DordarioContentPage page, long index, View background = null)
        {
            Attach(page, background, DordarioContentPage.PageState.Initialized);
            mPages.Insert((int)index, page);
            Log("Insert " + page.GetType().Name + " at " + index);
        }

        public void RemovePage(long index)
        {
            var page = mPages[(int)index];
            mPages.RemoveAt((int)index);
            // The page above it keeps showing the background it inherited.
            if (page.NavBackground != null && index < mPages.Count && mPages[(int)index].NavBackground == null)
            {
                mPages[(int)index].NavBackground = page.NavBackground;
            }
            // A page that has become the root has no back arrow.
            if (index == 0 && mPages.Count > 0)
            {
                mPages[0].NavigationBar.SetDefaultBackImage(false);
            }
            Log("Remove " + page.GetType().Name);
            Terminate(page);
        }

        // Removes every page below the current one.
        public void RemoveAllBackgroundPages()
        {
            while (mPages.Count > 1)
            {
                RemovePage(0);
            }
        }

        void Attach(DordarioContentPage page, View background, DordarioContentPage.PageState state)
        {
            page.Navigation = this;
            page.NavBackground = background;
            page.State = state;
        }

        void Terminate(DordarioContentPage page)
        {
            page.State = DordarioContentPage.PageState.Terminate;
            page.Dispose();
        }

        void Log(string aEntry)
        {
            mHistory.Add(DateTime.Now.ToString("HH:mm:ss.fff ") + aEntry);
        }

        public string DumpPageStack()
        {
            return string.Join(", ", mPages.Select((page, i) => $"[{i}] {page.GetType().Name} {page.State}"));
        }

        public string DumpPageStackHistory()
        {
            return string.Join(", ", mHistory);
        }
        #endregion

        #region transitions: one at a time, on the main loop
        void Transit(DordarioContentPage from, DordarioContentPage to, View bgFrom, View bgTo, bool pop, bool animated,
            PageTransitionAnimationCreator creator, Action finished, DordarioContentPage[] removed)
        {
            mTransitions.Enqueue(() =>
            {
                if (from == to)
                {
                    Complete(finished, removed);
                    return;
                }
                if (pop && PopDelay > 0)
                {
                    Device.StartTimer(TimeSpan.FromMilliseconds(PopDelay), () =>
                    {
                        Begin(from, to, bgFrom, bgTo, pop, animated, creator, finished, removed);
                        return false;
                    });
                }
                else
                {
                    Begin(from, to, bgFrom, bgTo, pop, animated, creator, finished, removed);
                }
            });
            if (!mBusy)
            {
                mBusy = true;
                Device.BeginInvokeOnMainThread(RunNextTransition);
            }
        }

        void RunNextTransition()
        {
            if (mTransitions.Count == 0)
            {
                mBusy = false;
                return;
            }
            mTransitions.Dequeue()();
        }

        void Begin(DordarioContentPage from, DordarioContentPage to, View bgFrom, View bgTo, bool pop, bool animated,
            PageTransitionAnimationCreator creator, Action finished, DordarioContentPage[] removed)
        {
            if (bgTo != null && bgTo != bgFrom)
            {
                AddToLayer(mBackgroundLayer, bgTo, pop);
            }
            if (from != null)
            {
                from.State = DordarioContentPage.PageState.Disappearing;
                from.SendDisappearing();
                from.OnDisappearingStarted();
            }
            to.SendAppearing();
            to.State = DordarioContentPage.PageState.Appearing;
            to.OnAppearingStarted();
            // As on the device, the page is laid out after it has started appearing.
            AddToLayer(mPageLayer, to.PageView, pop);
            UpdateStatusBar();

            int ticks = 0;
            Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (!to.VerifyLayoutCompletion() && ++ticks < LAYOUT_WAIT_TICKS)
                {
                    return true;
                }
                Action end = () => End(from, to, bgFrom, bgTo, finished, removed);
                if (animated && creator != null && from != null)
                {
                    bool same = bgFrom == bgTo;
                    creator(from, to, same ? null : bgFrom, same ? null : bgTo, this, false)
                        .Commit(this, "DordarioPageTransition", 16, TRANSITION_LENGTH, Easing.Linear, (v, aborted) => end());
                }
                else
                {
                    end();
                }
                return false;
            });
        }

        void AddToLayer(AbsoluteLayout aLayer, View aView, bool aBelow)
        {
            if (aView.Parent == aLayer)
            {
                return;
            }
            AbsoluteLayout.SetLayoutFlags(aView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(aView, new Rectangle(0, 0, 1, 1));
            if (aBelow)
            {
                aLayer.Children.Insert(0, aView);
            }
            else
            {
                aLayer.Children.Add(aView);
            }
        }

        static void Reset(View aView)
        {
            aView.TranslationX = 0;
            aView.TranslationY = 0;
            aView.Opacity = 1;
            aView.IsVisible = true;
        }

        void End(DordarioContentPage from, DordarioContentPage to, View bgFrom, View bgTo, Action finished, DordarioContentPage[] removed)
        {
            if (from != null)
            {
                mPageLayer.Children.Remove(from.PageView);
                Reset(from.PageContent);
                Reset(from.NavigationBar.Content);
                from.State = DordarioContentPage.PageState.Disappeared;
                from.OnDisappearingFinished();
            }
            if (bgFrom != null && bgFrom != bgTo)
            {
                mBackgroundLayer.Children.Remove(bgFrom);
                Reset(bgFrom);
            }
            to.OnAppearingFinished();
            Complete(finished, removed);
        }

        void Complete(Action finished, DordarioContentPage[] removed)
        {
            foreach (var page in removed)
            {
                Terminate(page);
            }
            finished?.Invoke();
            RunNextTransition();
        }
        #endregion

        #region overlays and back button
        public void ShowOverlay(IDordarioOverlay overlay)
        {
            if (!mOverlays.Contains(overlay))
            {
                mOverlays.Add(overlay);
                mOverlayLayer.InputTransparent = false;
                overlay.Show(this, mOverlayLayer);
            }
        }

        public void HideOverlay(IDordarioOverlay overlay)
        {
            if (mOverlays.Remove(overlay))
            {
                mOverlayLayer.InputTransparent = mOverlays.Count == 0;
                overlay.OnCancel();
                var view = overlay as View;
                if (view != null && view.Parent == mOverlayLayer)
                {
                    mOverlayLayer.Children.Remove(view);
                }
            }
        }

        // The device back button: the top overlay if there is one, else the current page. Ignored while input is off or a page is changing.
        protected override bool OnBackButtonPressed()
        {
            if (!mUserInteraction || mBusy)
            {
                return true;
            }
            if (mOverlays.Count > 0)
            {
                mOverlays[mOverlays.Count - 1].SendBackButtonPressed();
                return true;
            }
            return CurrentPage != null && CurrentPage.Back();
        }
        #endregion
    }
}
