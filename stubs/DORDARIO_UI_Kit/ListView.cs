// Stand-in for the UI kit's list view and cells: Xamarin.Forms ListView/ViewCell with the kit's extra properties.
using System;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    public interface IDordarioListViewSection
    {
        string Title { get; }
    }

    public class DordarioListView : ListView
    {
        public static readonly string ThemeKey = "DordarioListView";

        public Color IndexColor { get; set; }

        public event EventHandler Scrolling;

        public DordarioListView()
        {
            Scrolled += (s, e) => Scrolling?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DordarioViewCell : ViewCell
    {
        public bool IsHighLight { get; set; }
    }

    // A row of a title and a detail text over a separator line.
    public class DordarioCell : ViewCell
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(DordarioCell));
        public static readonly BindableProperty DetailProperty = BindableProperty.Create("Detail", typeof(string), typeof(DordarioCell));
        public static readonly BindableProperty TitleColorProperty = BindableProperty.Create("TitleColor", typeof(Color), typeof(DordarioCell), Color.Default);
        public static readonly BindableProperty DetailColorProperty = BindableProperty.Create("DetailColor", typeof(Color), typeof(DordarioCell), Color.Default);
        public static readonly BindableProperty TitleFontSizeProperty = BindableProperty.Create("TitleFontSize", typeof(int), typeof(DordarioCell), 14);
        public static readonly BindableProperty DetailFontSizeProperty = BindableProperty.Create("DetailFontSize", typeof(int), typeof(DordarioCell), 12);
        public static readonly BindableProperty CellHeightProperty = BindableProperty.Create("CellHeight", typeof(int), typeof(DordarioCell), 44);
        public static readonly BindableProperty CellBackgroundColorProperty = BindableProperty.Create("CellBackgroundColor", typeof(Color), typeof(DordarioCell), Color.Default);
        public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create("SeparatorColor", typeof(Color), typeof(DordarioCell), Color.Default);

        readonly Label mTitle = new Label { VerticalOptions = LayoutOptions.CenterAndExpand };
        readonly Label mDetail = new Label { VerticalOptions = LayoutOptions.CenterAndExpand };
        readonly BoxView mLine = new BoxView { HeightRequest = 0.5 };
        readonly StackLayout mLayout = new StackLayout { Spacing = 0, Padding = new Thickness(15, 0, 0, 0) };

        public DordarioCell()
        {
            mLayout.Children.Add(mTitle);
            mLayout.Children.Add(mDetail);
            mLayout.Children.Add(mLine);
            View = mLayout;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            mTitle.Text = (string)GetValue(TitleProperty);
            mTitle.TextColor = (Color)GetValue(TitleColorProperty);
            mTitle.FontSize = (int)GetValue(TitleFontSizeProperty);
            mDetail.Text = (string)GetValue(DetailProperty);
            mDetail.TextColor = (Color)GetValue(DetailColorProperty);
            mDetail.FontSize = (int)GetValue(DetailFontSizeProperty);
            mLine.Color = (Color)GetValue(SeparatorColorProperty);
            mLayout.BackgroundColor = (Color)GetValue(CellBackgroundColorProperty);
            mLayout.HeightRequest = (int)GetValue(CellHeightProperty);
        }
    }

    public class DordarioTextCell : DordarioCell
    {
    }

    public class DordarioSectionCell : DordarioCell
    {
    }

    // A heading of the status list: an icon and a title.
    public class DordarioStatusListSectionView : StackLayout
    {
        readonly DordarioImage mIcon = new DordarioImage();
        readonly DordarioLabel mTitle = new DordarioLabel();

        public DordarioStatusListSectionView()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(mIcon);
            Children.Add(mTitle);
        }

        string mIconSource;

        public string IconSource { get => mIconSource; set { mIconSource = value; mIcon.Source = value; mIcon.IsVisible = value != null; } }
        public string Title { get => mTitle.Text; set => mTitle.Text = value; }

        public void SetTheme(IDordarioTheme aTheme)
        {
            mTitle.TextColor = aTheme.GetTextColor(DordarioLabel.ThemeKey);
        }
    }

    // A row of the status list: the place, its time zone before and after, its summer time, over a separator line.
    public class DordarioStatusListItemView : StackLayout
    {
        readonly DordarioLabel mTarget = new DordarioLabel();
        readonly DordarioLabel mBefore = new DordarioLabel();
        readonly DordarioLabel mAfter = new DordarioLabel();
        readonly DordarioLabel mSummerTime = new DordarioLabel();
        readonly BoxView mSeparator = new BoxView { HeightRequest = 0.5 };

        public DordarioStatusListItemView()
        {
            Children.Add(mTarget);
            Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { mBefore, new DordarioLabel { Text = "→" }, mAfter } });
            Children.Add(mSummerTime);
            Children.Add(mSeparator);
        }

        public string TargetText { get => mTarget.Text; set => mTarget.Text = value; }
        public string TimeZoneBefor { get => mBefore.Text; set => mBefore.Text = value; }
        public string TimeZoneAfter { get => mAfter.Text; set => mAfter.Text = value; }
        public string SummerTime { get => mSummerTime.Text; set => mSummerTime.Text = value; }
        public Color SeparatorColor { get => mSeparator.Color; set => mSeparator.Color = value; }
    }
}
