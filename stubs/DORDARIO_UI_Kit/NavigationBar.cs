// Stand-in for the UI kit's navigation bar shown at the top of every content page: back/left button, title, right button, search field.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    public class DordarioNavigationBarButton : Grid, IDordarioTappable
    {
        public static readonly string ThemeKey = "DordarioNavigationBarButton";

        public DordarioImage Image { get; } = new DordarioImage();
        public DordarioLabel Label { get; } = new DordarioLabel { VerticalTextAlignment = TextAlignment.Center };

        public event EventHandler Tapped;

        public DordarioNavigationBarButton()
        {
            Children.Add(Image);
            Children.Add(Label);
        }

        public void SendTap()
        {
            if (IsEnabled)
            {
                Tapped?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class DordarioNavigationBar : ContentView
    {
        public static readonly string ThemeKey = "DordarioNavigationBar";
        public static readonly string ThemeLeftImageKey = "DordarioNavigationBar.LeftImage";
        public static readonly string ThemeRightImageKey = "DordarioNavigationBar.RightImage";
        public static readonly string ThemeCancelTextKey = "DordarioNavigationBar.CancelText";
        public static readonly string ThemeSearchBackgroundColor = "DordarioNavigationBar.SearchBackground";

        readonly DordarioContentPage mPage;
        readonly Grid mLeft = new Grid();
        readonly DordarioLabel mTitle = new DordarioLabel { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        readonly Entry mSearch = new Entry { IsVisible = false };
        readonly ActivityIndicator mWaiting = new ActivityIndicator { IsVisible = false };
        readonly BoxView mSeparator = new BoxView { Color = Color.Transparent };
        readonly Stack<View> mLeftViews = new Stack<View>();
        bool mLeftSet, mIsVisibleSearchBar, mIsVisibleSearchBarCancel = true;

        public event EventHandler LeftButtonTapped;
        public event EventHandler RightButtonTapped;
        public event EventHandler SearchBarTouched;
        public event EventHandler<TextChangedEventArgs> SearchBarTextChanged;

        public DordarioNavigationBar(DordarioContentPage aPage)
        {
            mPage = aPage;
            mTitle.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(nameof(Page.Title), source: aPage));
            LeftButton.Tapped += (s, e) =>
            {
                if (LeftButtonTapped != null)
                {
                    LeftButtonTapped(this, EventArgs.Empty);
                }
                else
                {
                    mPage.Back();
                }
            };
            RightButton.Tapped += (s, e) => RightButtonTapped?.Invoke(this, EventArgs.Empty);
            mSearch.TextChanged += (s, e) => SearchBarTextChanged?.Invoke(this, e);
            mSearch.Focused += (s, e) => SearchBarTouched?.Invoke(this, EventArgs.Empty);
            mLeft.Children.Add(LeftButton);
            mLeft.Children.Add(mWaiting);

            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition(), new ColumnDefinition { Width = GridLength.Auto } },
                RowDefinitions = { new RowDefinition(), new RowDefinition { Height = 1 } },
            };
            grid.Children.Add(mLeft, 0, 0);
            grid.Children.Add(mTitle, 1, 0);
            grid.Children.Add(mSearch, 1, 0);
            grid.Children.Add(RightButton, 2, 0);
            grid.Children.Add(mSeparator, 0, 3, 1, 2);
            Content = grid;
        }

        public DordarioNavigationBarButton LeftButton { get; } = new DordarioNavigationBarButton();
        public DordarioNavigationBarButton RightButton { get; } = new DordarioNavigationBarButton();
        public DordarioImage RightButtonImage { get { return RightButton.Image; } }
        public DordarioLabel RightButtonLabel { get { return RightButton.Label; } }
        public int AnimationPosition { get; set; }

        public string LeftImage
        {
            get { return (LeftButton.Image.Source as FileImageSource)?.File; }
            set { mLeftSet = true; LeftButton.Image.Source = FromFile(value); }
        }

        public string LeftText
        {
            get { return LeftButton.Label.Text; }
            set { mLeftSet = true; LeftButton.Label.Text = value; }
        }

        public string RightImage
        {
            get { return (RightButton.Image.Source as FileImageSource)?.File; }
            set { RightButton.Image.Source = FromFile(value); }
        }

        // Replaces the title text.
        public string LabelText
        {
            get { return mTitle.Text; }
            set { mTitle.RemoveBinding(Xamarin.Forms.Label.TextProperty); mTitle.Text = value; }
        }

        public bool IsWaiting
        {
            get { return mWaiting.IsRunning; }
            set { mWaiting.IsRunning = value; mWaiting.IsVisible = value; }
        }

        public Color SeparatorColor
        {
            get { return mSeparator.Color; }
            set { mSeparator.Color = value; }
        }

        public string Placeholder
        {
            get { return mSearch.Placeholder; }
            set { mSearch.Placeholder = value; }
        }

        public bool EditableSearchBar
        {
            get { return !mSearch.IsReadOnly; }
            set { mSearch.IsReadOnly = !value; }
        }

        public bool IsVisibleSearchBar
        {
            get { return mIsVisibleSearchBar; }
            set { mIsVisibleSearchBar = value; UpdateSearchBar(); }
        }

        // While the search field shows, the right button reads "cancel".
        public bool IsVisibleSearchBarCancel
        {
            get { return mIsVisibleSearchBarCancel; }
            set { mIsVisibleSearchBarCancel = value; UpdateSearchBar(); }
        }

        static ImageSource FromFile(string aFile)
        {
            return aFile == null ? null : ImageSource.FromFile(aFile);
        }

        internal Entry SearchBar { get { return mSearch; } }

        void UpdateSearchBar()
        {
            mSearch.IsVisible = mIsVisibleSearchBar;
            mTitle.IsVisible = !mIsVisibleSearchBar;
            if (mIsVisibleSearchBar)
            {
                RightButtonLabel.Text = mIsVisibleSearchBarCancel ? (Application.Current as IDordarioUIKit)?.GetTheme()?.GetText(ThemeCancelTextKey) : null;
            }
        }

        public void SearchBarFocus()
        {
            mSearch.Focus();
        }

        // Shows aView in the left area, above the left button, until PopLeftView.
        public void PushLeftView(View aView)
        {
            mLeftViews.Push(aView);
            mLeft.Children.Add(aView);
        }

        public void PopLeftView()
        {
            if (mLeftViews.Count > 0)
            {
                mLeft.Children.Remove(mLeftViews.Pop());
            }
        }

        // A page pushed above another gets the theme's back image, and the root page none, unless it chose its own left button.
        internal void SetDefaultBackImage(bool aBack = true)
        {
            if (!mLeftSet)
            {
                LeftButton.Image.Source = aBack ? FromFile((Application.Current as IDordarioUIKit)?.GetTheme()?.GetImageString(ThemeLeftImageKey)) : null;
            }
        }
    }
}
