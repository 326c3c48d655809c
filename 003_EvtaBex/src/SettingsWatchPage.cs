/*
 * Builds a watch-settings menu page whose content is created each time the page starts appearing
 * and dropped when it finishes disappearing. OnAppearingStarted makes six tappable rows, each a
 * label with an indicator image inside a setting-line button, and stacks them between separators
 * in a scroll view that becomes the page content. Tapping the connection-time row or the time-sync
 * row pushes a new settings page through Navigation. OnDisappearingFinished sets Content to null,
 * so the two overrides run as a pair and every appearance works on a freshly built view tree.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using SyraZo;

namespace EvtaBex
{
    public class SettingsWatchPage : GarrezoAppPage
    {
        /// <summary>
        /// Only the title and status-bar flag are set here. The page has no content until
        /// OnAppearingStarted runs, so code that reads Content before the page appears gets
        /// whatever the base class left there.
        /// </summary>
        public SettingsWatchPage()
        {
            Title = "腕時計の設定";
            StatusBarBackgroundVisible = true;
        }

        protected override void OnAppearingStarted()
        {
            // The base step runs before any view is built, so the base class's appearing work
            // comes first and the new content is only assigned at the end of this method.
            base.OnAppearingStarted();

            var theme = App.Model.AppTheme();

            // Every row repeats this shape: a horizontal stack holding the name label and then the
            // indicator image, centred vertically, placed inside a DordarioSettingLineButton. A
            // new row should copy all of it, including the two layout calls that follow, so that
            // it matches the others.
            var TimeConnectLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "アプリとの接続時間を設定する",
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    },
                }
            };
            // These attached properties are read only by an AbsoluteLayout parent. With
            // AbsoluteLayoutFlags.All, every value in the rectangle is proportional: x 0, y 0,
            // width 1 and height 1 mean the stack starts at the parent's top-left corner and
            // covers 100% of its width and height.
            AbsoluteLayout.SetLayoutFlags(TimeConnectLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(TimeConnectLayout, new Rectangle(0, 0, 1, 1));
            // The button is the part that takes taps. The stack inside it only shows the label and
            // image, so the Clicked handler has to be attached to this object.
            var TimeConnectouchableView = new DordarioSettingLineButton()
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    TimeConnectLayout,
                },
            };
            // Each tap creates a new SettingsConnectTimePage. Two taps before navigation finishes
            // would push two separate instances.
            TimeConnectouchableView.Clicked += (object s, EventArgs a) =>
            {
                var page = new SettingsConnectTimePage();
                // The same Push call with the same arguments is used for the time-sync row. If the
                // navigation behaviour changes, both rows should change together.
                Navigation.Push(page, true, null, null, false);
            };


            var TimeSyncLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "時刻をスマートフォンと同期する",
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    },
                }
            };
            AbsoluteLayout.SetLayoutFlags(TimeSyncLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(TimeSyncLayout, new Rectangle(0, 0, 1, 1));
            var TimeSynctouchableView = new DordarioSettingLineButton()
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    TimeSyncLayout,
                },
            };
            TimeSynctouchableView.Clicked += (object s, EventArgs a) =>
            {
                // This follows the same pattern as the connection-time row, but the target is
                // SettingsSynchroTimePage. A new instance is created on every tap.
                var page = new SettingsSynchroTimePage();
                Navigation.Push(page, true, null, null, false);
            };


            var PointerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "針のずれを補正する",
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    },
                }
            };
            AbsoluteLayout.SetLayoutFlags(PointerLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(PointerLayout, new Rectangle(0, 0, 1, 1));
            var PointertouchableView = new DordarioSettingLineButton()
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    PointerLayout,
                },
            };
            PointertouchableView.Clicked += (object s, EventArgs a) =>
            {

            };


            var LightLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "ライトの点灯時間を設定する",
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    },
                }
            };
            AbsoluteLayout.SetLayoutFlags(LightLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(LightLayout, new Rectangle(0, 0, 1, 1));
            var LighttouchableView = new DordarioSettingLineButton()
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    LightLayout,
                },
            };
            LighttouchableView.Clicked += (object s, EventArgs a) =>
            {

            };


            var SummerTimeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "ホームタイムのサマータイム設定",
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    },
                }
            };
            AbsoluteLayout.SetLayoutFlags(SummerTimeLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(SummerTimeLayout, new Rectangle(0, 0, 1, 1));
            var SummerTimetouchableView = new DordarioSettingLineButton()
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    SummerTimeLayout,
                },
            };
            SummerTimetouchableView.Clicked += (object s, EventArgs a) =>
            {

            };


            var ChangeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "時計内のデータを書き換え",
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    },
                }
            };
            AbsoluteLayout.SetLayoutFlags(ChangeLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ChangeLayout, new Rectangle(0, 0, 1, 1));
            var ChangetouchableView = new DordarioSettingLineButton()
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    ChangeLayout,
                },
            };
            ChangetouchableView.Clicked += (object s, EventArgs a) =>
            {

            };


            // The reference is kept in a field as well as being assigned to Content. Spacing 0
            // places the rows and separators directly against each other. The order is: a spacer
            // box with the no-title group style, a plain separator, then the six rows with five
            // line-style separators between them, and a final plain separator. That makes 14
            // children in all.
            mMenuScrollView = new ScrollView()
            {
                Content = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        new BoxView
                        {
                            // This box comes first and has no label. It is the only view above the
                            // first separator, so it sets the gap between the page top and the
                            // first row.
                            Style = SettingsStyle.SettingGroupNoTitleStyle(),
                        },
                        new DordarioSeparator(),
                        TimeConnectouchableView,
                        new DordarioSeparator
                        {
                            Style = SettingsStyle.SettingLineSeparatorStyle(),
                        },
                        TimeSynctouchableView,
                        new DordarioSeparator
                        {
                            Style = SettingsStyle.SettingLineSeparatorStyle(),
                        },
                        PointertouchableView,
                        new DordarioSeparator
                        {
                            Style = SettingsStyle.SettingLineSeparatorStyle(),
                        },
                        LighttouchableView,
                        new DordarioSeparator
                        {
                            Style = SettingsStyle.SettingLineSeparatorStyle(),
                        },
                        SummerTimetouchableView,
                        new DordarioSeparator
                        {
                            Style = SettingsStyle.SettingLineSeparatorStyle(),
                        },
                        ChangetouchableView,
                        new DordarioSeparator(),
                    }
                }
            };
            // Assigning Content replaces the whole page body. Because OnDisappearingFinished
            // clears Content, this assignment always installs a tree built during this call and
            // never merges with an earlier one.
            Content = mMenuScrollView;
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            // Clearing Content detaches the rows and their Clicked handlers. The next
            // OnAppearingStarted then builds new buttons with new subscriptions instead of adding
            // more handlers to views that are still attached.
            Content = null;
        }

        /// <summary>
        /// Only OnAppearingStarted writes this field, and OnDisappearingFinished does not reset it.
        /// After the page disappears, it still points to the scroll view from the previous
        /// appearance until the next rebuild overwrites it.
        /// </summary>
        private ScrollView mMenuScrollView;
    }
}
