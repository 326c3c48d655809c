/*
 * Shows a guide page for switching the QXMJ8 watch's main mode. It has a tab each for world time
 * and stopwatch, which draw a watch view, a line image and positioned labels, plus a detail tab
 * with a radio group and a send button that is built only while connected. The base page drives
 * setup through InitializeView, SetLabels and LayoutLabels, and tab changes go through
 * SetCategoryGroup or the radio group into SwitchCategory, which fades the matching detail layout
 * in. While connected, OnAppearingFinished reads the BasicSetting characteristic; the reply sets
 * the radio selection and the watch's current mode, and the send button writes the picked mode
 * back. mSelectWatchMode holds what the watch reports and mChangeWatchMode what the user picked,
 * and the send button is animated in only while they differ.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;
using static EvtaBex.GuideCategoryPage;

namespace EvtaBex
{
    class GuideSettingModeSwitchingPageQXMJ8 : GuideSubPage
    {
        //----------------------------------------------------------
        // Constants
        //----------------------------------------------------------
        private const double LINE_IMAGE_WIDTH = 290.0;
        /// <summary>
        /// Size of the line image on the world time and stopwatch tabs; the height is also what
        /// CalcWatchTopYpos centers on the watch center.
        /// </summary>
        private const double LINE_IMAGE_HEIGHT = 205.0;
        /// <summary>
        /// Label offsets from the watch center, passed to the base ToScreenPositon helpers by both
        /// label layout methods; both tabs share them, so changing one moves the matching label on
        /// both tabs.
        /// </summary>
        private const double LABEL_OFFSET_LEFT = 98.0;
        private const double LABEL_OFFSET_TOP_CENTER = 116.0;
        private const double LABEL_OFFSET_TOP_LEFT = 82.0;
        private const double LABEL_OFFSET_TOP_RIGHT = 71.0;
        private const double LABEL_OFFSET_RIGHT = 88.0;
        private const double LABEL_OFFSET_BOTTOM = 107.0;
        /// <summary>
        /// Name under which the tab fade is committed, so SwitchCategoryDetail can abort a fade
        /// that is still running before it starts the next one.
        /// </summary>
        private const string ANIMATION_HANDLE = "ANIMATION_GUIDE_CATEGORY";

        /// <summary>
        /// Tab order. Index 0 and 1 line up with WATCH_MODE_VALUES and RADIOGROUP_INDEXES, so one
        /// index picks the tab, the watch mode and the radio row. Detail at index 2 has no watch
        /// mode.
        /// </summary>
        private static readonly List<GuideCategoryPage.CateId> mCategories = new List<GuideCategoryPage.CateId> {
            GuideCategoryPage.CateId.WorldTime,
            GuideCategoryPage.CateId.StopWatch,
            GuideCategoryPage.CateId.Detail
        };

        //----------------------------------------------------------
        // class
        //----------------------------------------------------------

        class SwitchingButton : DordarioCheckboxContainer
        {
            private DordarioLabel mLabel;
            /// <summary>
            /// Text and its automation id pass straight through to the inner label, so they can be
            /// set in an object initializer after the constructor has built the label.
            /// </summary>
            internal string Text { get { return mLabel.Text; } set { mLabel.Text = value; } }
            internal string TextAutomationId { get { return mLabel.AutomationId; } set { mLabel.AutomationId = value; } }

            private DordarioImage mImage;

            /// <summary>
            /// Builds one radio row. The label sits at proportional position (0,0), the top left,
            /// and the check image at (1.0, 0.5), the right edge and vertically centered.
            /// CheckboxImage tells the container which image shows CheckedSource when the row is
            /// checked.
            /// </summary>
            public SwitchingButton()
            {
                mLabel = new DordarioLabel
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(15),
                    FontSize = 14,
                    TextColor = Color.White,
                    Text = " ",
                };
                AbsoluteLayout.SetLayoutFlags(mLabel, AbsoluteLayoutFlags.PositionProportional);
                AbsoluteLayout.SetLayoutBounds(mLabel, new Rectangle(0.0, 0.0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                mImage = new DordarioImage
                {
                    WidthRequest = 15,
                    HeightRequest = 12,
                    Margin = new Thickness(15),
                };
                AbsoluteLayout.SetLayoutFlags(mImage, AbsoluteLayoutFlags.PositionProportional);
                AbsoluteLayout.SetLayoutBounds(mImage, new Rectangle(1.0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

                // Radio mode makes the row act as a member of the radio group that SetGuide_Detail
                // assigns through RadioGroup.
                StateMode = CheckBoxMode.Radio;
                CheckboxImage = mImage;
                CheckedSource = "cmn_cell_check";
                Children.Add(mLabel);
                Children.Add(mImage);
            }
        }


        //----------------------------------------------------------
        // Contents
        //----------------------------------------------------------

        protected override List<GuideCategoryPage.CateId> Categories()
        {
            // Returns the same static list that SwitchCategoryDetail indexes with
            // mCateSelectIndex.
            return mCategories;
        }

        // 選択されているタブのＩＮＤＥＸ
        private int mCateSelectIndex = -1;

        /// <summary>
        /// Absolute y of the watch center on screen: status bar height plus 62% of the content area
        /// when connected, or 54% when not. For example, with a content area of 600 the center is
        /// at status bar + 372 when connected and status bar + 324 when not.
        /// </summary>
        private static double WATCH_CENTER_ABSOLUTE_Y
        {
            get
            {
                // 現在のコンテンツ領域の中央
                if (App.Model.IsConnected)
                    return DordarioViewConstants.STATUS_BAR_HEIGHT + CONTENTS_AREA_HEIGHT * 0.62;
                else
                    return DordarioViewConstants.STATUS_BAR_HEIGHT + CONTENTS_AREA_HEIGHT * 0.54;
            }
        }

        /// <summary>
        /// Height of the content area below the status bar. It is read on each access, so it
        /// follows the navigation's current contents area.
        /// </summary>
        private static double CONTENTS_AREA_HEIGHT
        {
            get
            {
                return App.Model.Navigation.ContentsArea.Height - DordarioViewConstants.STATUS_BAR_HEIGHT;
            }
        }

        /// <summary>
        /// Converts an absolute center y into the top y of an item of height aHeight, measured from
        /// below the status and navigation bars. For example, center 400, height 205 and bars of 20
        /// + 44 give 400 - 102.5 - 64 = 233.5. With aHeight 0 it returns the center itself in that
        /// space, which the label layout uses.
        /// </summary>
        private static double CalcWatchTopYpos(double aCenterY, double aHeight)
        {
            return (aCenterY - aHeight / 2) - (DordarioViewConstants.STATUS_BAR_HEIGHT + DordarioViewConstants.NAVIGATION_BAR_HEIGHT);
        }

        /// <summary>
        /// The detail view fills the content area minus both the status and navigation bars, the
        /// same space CalcWatchTopYpos measures from.
        /// </summary>
        protected override double DetailViewHeight()
        {
            double height = App.Model.Navigation.ContentsArea.Height - (DordarioViewConstants.STATUS_BAR_HEIGHT + DordarioViewConstants.NAVIGATION_BAR_HEIGHT);
            return height;
        }

        /// <summary>
        /// Platform helper used to measure a label's height for a given width.
        /// </summary>
        private readonly IDependencyUtils mUtil = DependencyService.Get<IDependencyUtils>();
        /// <summary>
        /// The only GATT target this page reads and writes; both response handlers drop events for
        /// any other target.
        /// </summary>
        private const WatchConstants.GattTarget WATCH_MODE = WatchConstants.GattTarget.BasicSetting;
        /// <summary>
        /// Modes in tab order; SetCategoryGroup falls back to index 0 for a mode not in this array.
        /// </summary>
        private readonly MainMode[] WATCH_MODE_VALUES = { MainMode.DualDialWorldTime, MainMode.Chronograph };
        /// <summary>
        /// Child positions of the two SwitchingButtons in mCategoryGroup: dummy view 0, separator
        /// 1, world time 2, separator 3, stopwatch 4, separator 5. Changing the child order in
        /// SetGuide_Detail means changing these too.
        /// </summary>
        private readonly int[] RADIOGROUP_INDEXES = { 2, 4 };

        /// <summary>
        /// Mode the watch last reported in a read or accepted in a write.
        /// </summary>
        private MainMode mSelectWatchMode;
        /// <summary>
        /// Mode picked in the radio group, which the send button writes.
        /// </summary>
        private MainMode mChangeWatchMode;

        /// <summary>
        /// Set in OnAppearingStarted only while connected; a non-null value later shows the page
        /// was opened while connected.
        /// </summary>
        private ConnectingWatch mWatch = null;
        /// <summary>
        /// Parsed from the last successful read. The send button changes only MainMode and writes
        /// the whole object back, so every other field goes back as it was read.
        /// </summary>
        private WatchSettingForBasicData mBasicData = null;
        private DordarioButton mSendWatchButton = null;
        /// <summary>
        /// Overlay shown during a read or write. It is reset to null when hidden, so Dispose and
        /// the handlers don't hide it twice.
        /// </summary>
        private LoadingOverlay mLoadingOverlay;

        //-------------------------------------------------------------
        // create
        //-------------------------------------------------------------

        public GuideSettingModeSwitchingPageQXMJ8()
        {
            Title = AppResources.guide_mode_switch_2;
            StatusBarBackgroundVisible = true;
        }

        /// <summary>
        /// Used when opening the page on a given category. While disconnected it selects that tab
        /// without animation, or the first tab when the category isn't in mCategories. While
        /// connected the tab is chosen later from the watch's reply instead.
        /// </summary>
        public GuideSettingModeSwitchingPageQXMJ8(GuideCategoryPage.CateId aCateID)
        {
            Title = AppResources.guide_mode_switch_2;
            StatusBarBackgroundVisible = true;
            if (!App.Model.IsConnected)
            {
                int vIndex = mCategories.FindIndex(value => value == aCateID);
                if (vIndex < 0) vIndex = 0;
                SetCategoryGroup(WATCH_MODE_VALUES[vIndex], false);
            }
        }

        /// <summary>
        /// Keys into mDetailLabels that tie each view made in SetLabels to its layout step in
        /// LayoutLabels.
        /// </summary>
        enum LabelId
        {
            WorldTime_LblWatchBodyModeSwitching,
            WorldTime_LblWorldTime,
            WorldTime_ModeSwitching,
            WorldTime_LblWeek,
            StopWatch_LblWatchBodyModeSwitching,
            StopWatch_LblHandHourMin,
            StopWatch_ModeSwitching,
            StopWatch_LblMode,
            Detail_RadioGroup,
            Detail_SendButton,
        }

        /// <summary>
        /// Radio rows by category, filled only in SetGuide_Detail; the fade loops in
        /// SwitchCategoryDetail walk its keys.
        /// </summary>
        private Dictionary<CateId, DordarioCheckboxContainer> mCategoryItems;
        private DordarioRadioGroupContainer mCategoryGroup;
        /// <summary>
        /// Lives only from InitializeView until the end of LayoutLabels, which sets it to null.
        /// </summary>
        private Dictionary<LabelId, View> mDetailLabels;

        protected override void InitializeView()
        {
            // Guide content per tab. Both mode tabs use a line image centered horizontally
            // (XProportional, x 0.5) with its top placed by CalcWatchTopYpos; the Detail tab gets
            // empty content.
            mGuideContent = new Dictionary<CateId, GuideCategoryPage.GuideContent>()
            {
                {
                    CateId.WorldTime,
                    new GuideCategoryPage.GuideContent{
                        CategoryName = AppResources.guide_world_time,
                        ImageSourceName = "qx_mj8_guide_line_detai_mode_wt",
                        ImagePosX = 0.5, ImagePosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT),
                        ImageWidth = LINE_IMAGE_WIDTH, ImageHeight = LINE_IMAGE_HEIGHT,
                        LayoutFlags = AbsoluteLayoutFlags.XProportional,
                    }
                },
                {
                    CateId.StopWatch,
                    new GuideCategoryPage.GuideContent{
                        CategoryName = AppResources.guide_stopwatch,
                        ImageSourceName = "qx_mj8_guide_line_detai_mode_sw",
                        ImagePosX = 0.5, ImagePosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT),
                        ImageWidth = LINE_IMAGE_WIDTH, ImageHeight = LINE_IMAGE_HEIGHT,
                        LayoutFlags = AbsoluteLayoutFlags.XProportional,
                    }
                },
                {
                    CateId.Detail,
                    new GuideCategoryPage.GuideContent {}
                },
            };

            // One watch view is shared by all tabs. It stays hidden until the first tab switch,
            // and its top follows the same centering as the line images.
            mWatchView = WatchView.Create(WatchConstants.WatchModel.QXMJ8, WatchView.WatchMode.GuideDetail_ModeChange);

            double vWatchWidth = mWatchView.BODY_WIDTH;
            double vWatchHeight = mWatchView.BODY_HEIGHT;
            mWatchView.IsVisible = false;
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, vWatchHeight), vWatchWidth, vWatchHeight));
            mCategoryItems = new Dictionary<CateId, DordarioCheckboxContainer>();
            mDetailLabels = new Dictionary<LabelId, View>();
        }

        /// <summary>
        /// Both mode tabs always get labels. The detail tab's radio group and send button exist
        /// only while connected, so SetCategoryGroup and LayoutLabels check IsConnected before
        /// touching them.
        /// </summary>
        protected override void SetLabels()
        {
            SetGuideLabels_WorldTime();
            SetGuideLabels_StopWatch();

            if (App.Model.IsConnected)
            {
                SetGuide_Detail();
            }
        }

        /// <summary>
        /// Detaches both watch handlers so the watch no longer calls into this page, and hides any
        /// overlay still showing before the base dispose.
        /// </summary>
        public override void Dispose()
        {
            if (mWatch != null)
            {
                mWatch.OnUpdatedResponse -= Watch_OnUpdatedResponse;
                mWatch.OnWriteResponse -= Watch_OnWriteResponse;
            }

            if (mLoadingOverlay != null)
            {
                Navigation.HideOverlay(mLoadingOverlay);
                mLoadingOverlay = null;
            }
            Content = null;

            base.Dispose();
        }

        /// <summary>
        /// Must run after SetLabels, since it reads the views through mDetailLabels and then drops
        /// the dictionary.
        /// </summary>
        protected override void LayoutLabels()
        {
            LayoutGuideLabels_WorldTime();
            LayoutGuideLabels_StopWatch();

            if (App.Model.IsConnected)
            {
                LayoutGuide_Detail();
            }
            // After this point mDetailLabels is null, so neither SetLabels nor LayoutLabels can
            // run again on this page.
            mDetailLabels = null;
        }

        /// <summary>
        /// Adds four labels to the world time layout and records them under their LabelId. The
        /// layout starts hidden and is shown by SwitchCategoryDetail.
        /// </summary>
        private void SetGuideLabels_WorldTime()
        {
            var lblWatchBodyModeSwitching = new DordarioLabel()
            {
                Text = AppResources.guide_to_change_settings_on_the_body_of_the_watch,
                AutomationId = "ATLabel_DetailViewWTWatchBodyModeSwitching",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(lblWatchBodyModeSwitching);
            var lblWorldTime = new DordarioLabel()
            {
                Text = AppResources.guide_world_time,
                AutomationId = "ATLabel_DetailViewWTWorldTime",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(lblWorldTime);
            var lblModeSwitching = new DordarioLabel()
            {
                Text = AppResources.guide_mode_switch_2,//モード切り替え
                AutomationId = "ATLabel_DetailViewWTModeSwitching",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(lblModeSwitching);
            var lblWeek = new DordarioLabel()
            {
                Text = AppResources.guide_day,
                AutomationId = "ATLabel_DetailViewWTWeek",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(lblWeek);
            mDetailLabels.Add(LabelId.WorldTime_LblWatchBodyModeSwitching, lblWatchBodyModeSwitching);
            mDetailLabels.Add(LabelId.WorldTime_LblWorldTime, lblWorldTime);
            mDetailLabels.Add(LabelId.WorldTime_ModeSwitching, lblModeSwitching);
            mDetailLabels.Add(LabelId.WorldTime_LblWeek, lblWeek);

            mDetailLayouts[CateId.WorldTime].IsVisible = false;
        }

        /// <summary>
        /// Same four-label scheme for the stopwatch layout, with its own automation ids.
        /// </summary>
        private void SetGuideLabels_StopWatch()
        {
            var lblWatchBodyModeSwitching = new DordarioLabel()
            {
                Text = AppResources.guide_to_change_settings_on_the_body_of_the_watch,
                AutomationId = "ATLabel_DetailViewSTWatchBodyModeSwitching",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblWatchBodyModeSwitching);
            var lblHandHourMin = new DordarioLabel()
            {
                Text = AppResources.guide_stopwatch_hours_minutes,
                AutomationId = "ATLabel_DetailViewSTHandHourMin",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblHandHourMin);
            var lblModeSwitching = new DordarioLabel()
            {
                Text = AppResources.guide_mode_switch_2,//モード切り替え
                AutomationId = "ATLabel_DetailViewSTModeSwitching",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblModeSwitching);
            var lblMode = new DordarioLabel()
            {
                Text = AppResources.guide_stopwatch_mode,
                AutomationId = "ATLabel_DetailViewSTStopWatch",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblMode);
            mDetailLabels.Add(LabelId.StopWatch_LblWatchBodyModeSwitching, lblWatchBodyModeSwitching);
            mDetailLabels.Add(LabelId.StopWatch_LblHandHourMin, lblHandHourMin);
            mDetailLabels.Add(LabelId.StopWatch_ModeSwitching, lblModeSwitching);
            mDetailLabels.Add(LabelId.StopWatch_LblMode, lblMode);

            mDetailLayouts[CateId.StopWatch].IsVisible = false;
        }

        /// <summary>
        /// Builds the detail tab: a radio group with the two mode rows between separators, and a
        /// send button anchored to the bottom. The order of children added here fixes the indexes
        /// in RADIOGROUP_INDEXES.
        /// </summary>
        private void SetGuide_Detail()
        {
            IDordarioTheme vTheme = App.Model.AppTheme();
            // 子階層メッセージ
            mCategoryGroup = new DordarioRadioGroupContainer()
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0,
            };
            // Every radio selection goes through CategoryGroup_OnSelected.
            mCategoryGroup.OnSelected += CategoryGroup_OnSelected;


            // Placeholder at child index 0, styled as a group header with no title.
            var vDummyView = new BoxView() { Style = SettingsStyle.SettingGroupNoTitleStyle() };
            AbsoluteLayout.SetLayoutFlags(vDummyView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(vDummyView, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // 世界時計モード
            var vCongitive1 = new SwitchingButton
            {
                Text = AppResources.guide_world_time,//world time
                AutomationId = "ATRadio_DetailViewRadio1",
                TextAutomationId = "ATLabel_DetailViewRadio1",
                RadioGroup = mCategoryGroup,
                Opacity = App.Model.IsConnected ? 1 : 0.5,
            };
            mCategoryItems.Add(CateId.WorldTime, vCongitive1);

            // ストップウォッチモード
            var vCongitive2 = new SwitchingButton
            {
                Text = AppResources.guide_stopwatch,//ストップウォッチ
                AutomationId = "ATRadio_DetailViewRadio2",
                TextAutomationId = "ATLabel_DetailViewRadio2",
                RadioGroup = mCategoryGroup,
                Opacity = App.Model.IsConnected ? 1 : 0.5,
            };
            mCategoryItems.Add(CateId.StopWatch, vCongitive2);

            mCategoryGroup.Children.Add(vDummyView);
            mCategoryGroup.Children.Add(new DordarioSeparator());
            mCategoryGroup.Children.Add(vCongitive1);
            mCategoryGroup.Children.Add(new DordarioSeparator() { Style = SettingsStyle.SettingLineSeparatorStyle() });
            mCategoryGroup.Children.Add(vCongitive2);
            mCategoryGroup.Children.Add(new DordarioSeparator());

            mDetailLayouts[CateId.Detail].Children.Add(mCategoryGroup);

            // 送信ボタン
            mSendWatchButton = new DordarioButton
            {
                AutomationId = "ATButton_Send",
                Style = SettingsStyle.SettingButtonStyle(),
                Spacing = 15.0,
                BackgroundColor = vTheme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH),
                FontSize = 14,
                TextColor = vTheme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                Source = vTheme.GetImageString(AppTheme.IMAGE_SEND_WATCH),
                Text = AppResources.send_setting_to_watch,
                IsVisible = true,
            };
            // Full width at the bottom edge: proportional x 0, y 1 and width 1, with auto height.
            AbsoluteLayout.SetLayoutFlags(mSendWatchButton, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mSendWatchButton, new Rectangle(0.0, 1.0, 1.0, AbsoluteLayout.AutoSize));  // x*W, y*H, auto
            // Sends the picked mode. The overlay is shown first and is hidden by
            // Watch_OnWriteResponse; MainMode takes mChangeWatchMode, and the write handler is
            // attached just before the write so the reply is caught. This relies on mBasicData
            // from a completed read.
            mSendWatchButton.Clicked += (s, e) =>
            {
                mLoadingOverlay = new LoadingOverlay();
                Navigation.ShowOverlay(mLoadingOverlay);

                mBasicData.MainMode = mChangeWatchMode;
                mWatch.OnWriteResponse += Watch_OnWriteResponse;
                mWatch.WriteCharacteristic(mBasicData);
                var vAnalytics = AdobeAnalytics.AdobeMobileAnalytics.Instance;
                vAnalytics.ActionStartBLECommunication(mWatch.ModelName, AdobeAnalytics.ReasonOfConnection.ModeSwitch_SettingButtonClicked);
            };
            mDetailLayouts[CateId.Detail].Children.Add(mSendWatchButton);
            mDetailLabels.Add(LabelId.Detail_RadioGroup, mCategoryGroup);
            mDetailLabels.Add(LabelId.Detail_SendButton, mSendWatchButton);
        }

        //-------------------------------------------------------------
        // operation on marin thread
        //-------------------------------------------------------------
        protected override void OnAppearingStarted()
        {
            // The connected watch is captured at start; OnAppearingFinished uses mWatch to tell
            // whether the connection dropped in between.
            base.OnAppearingStarted();
            if (App.Model.IsConnected)
            {
                mWatch = BLEManager.Instance.ConnectingWatch;
            }
        }

        protected override void OnAppearingFinished()
        {
            base.OnAppearingFinished();
            // Not connected: if a watch was captured at start, the connection was lost while
            // appearing and the page returns home; otherwise the page stays as an offline guide.
            if (!App.Model.IsConnected)
            {
                if (mWatch != null)
                {
                    App.Model.BackToHomePage();
                }
                return;
            }

            // The overlay stays up until Watch_OnUpdatedResponse hides it.
            mLoadingOverlay = new LoadingOverlay();
            Navigation.ShowOverlay(mLoadingOverlay);

            // The handler stays attached until Dispose, so any later update response for this
            // target runs it again.
            mWatch.OnUpdatedResponse += Watch_OnUpdatedResponse;
            mWatch.ReadCharacteristic(WATCH_MODE);
        }

        // 値の取得
        private async void Watch_OnUpdatedResponse(object sender, UpdatedResponseEventArgs e)
        {
            if (e.Target != WATCH_MODE)
            {
                // 無視する
                return;
            }

            if (e.Result == WatchConstants.GattResult.Success)
            {
                // Each successful read rebuilds mBasicData from e.Value, so the page shows and
                // sends back what the watch holds now.
                mBasicData = new WatchSettingForBasicData(e.Value);
                // Both modes start equal, so the send button stays hidden until the user picks a
                // different mode.
                mSelectWatchMode = mBasicData.MainMode;
                mChangeWatchMode = mSelectWatchMode;
                SetCategoryGroup(mChangeWatchMode, true);

                // Set only after SetCategoryGroup, so the selection made there doesn't count as a
                // user change. From now on, radio selections update mChangeWatchMode.
                mAnimFlag = true;

                if (mSettingButtonVisible)
                {
                    HideSettingButtonAnimation(mSendWatchButton);
                    mSettingButtonVisible = false;
                }
            }

            // The overlay is hidden whatever the result. A false result from
            // DisplayReadResponseAlert then sends the app back home.
            if (mLoadingOverlay != null)
            {
                Navigation.HideOverlay(mLoadingOverlay);
                mLoadingOverlay = null;
            }
            var vSuccess = await DisplayReadResponseAlert(e.Result);
            if (!vSuccess)
            {
                App.Model.BackToHomePage();
            }
        }

        private bool mAnimFlag = false;
        /// <summary>
        /// Maps a mode to its tab index, with 0 for an unknown mode. While connected it also checks
        /// the matching radio row, for example Chronograph → index 1 → radio child 4. It then
        /// switches the tab.
        /// </summary>
        private void SetCategoryGroup(MainMode selectWatchMode, bool aAnimate)
        {
            int index = Array.IndexOf(WATCH_MODE_VALUES, selectWatchMode);
            if (index < 0) index = 0;
            if (App.Model.IsConnected)
            {
                mCategoryGroup.InitRadioButton(RADIOGROUP_INDEXES[index]);
            }

            // タブ表示切替
            SwitchCategory(index, aAnimate);
        }

        private bool mSettingButtonVisible = false;

        // 設定群は、UIボタンを押すと時計に送信される
        private void Watch_OnWriteResponse(object sender, WriteResponseEventArgs e)
        {
            if (e.Target != WATCH_MODE)
            {
                // 無視する
                return;
            }
            // The send button hides on any response for this target, success or not.
            if (mSettingButtonVisible)
            {
                HideSettingButtonAnimation(mSendWatchButton);
                mSettingButtonVisible = false;
            }

            bool success = false;
            // On success the sent mode becomes the watch's mode, so ShowSendButtonIfNeed keeps the
            // button hidden for that mode from now on.
            if (e.Result == WatchConstants.GattResult.Success)
            {
                mSelectWatchMode = mBasicData.MainMode;
                mChangeWatchMode = mSelectWatchMode;
                success = true;
            }

            // Analytics records the outcome of the BLE write started in the send button handler.
            AdobeAnalytics.AdobeMobileAnalytics vAnalytics = AdobeAnalytics.AdobeMobileAnalytics.Instance;
            if (e.Result == WatchConstants.GattResult.Success)
            {
                vAnalytics.ActionSuccessBLECommunication(null);
                vAnalytics.TrackState(AdobeAnalytics.AdobeTrackState.SettingSussess, null);

            }
            else
            {
                vAnalytics.ActionFailedBLECommunication();
            }

            if (mLoadingOverlay != null)
            {
                // The overlay hides through RequestHide, which gets the success flag. Inside its
                // callback the write handler is detached, the overlay is cleared and the result
                // alert is shown.
                mLoadingOverlay.RequestHide(async () =>
                {
                    mWatch.OnWriteResponse -= Watch_OnWriteResponse;
                    Navigation.HideOverlay(mLoadingOverlay);
                    mLoadingOverlay = null;
                    await DisplayWriteResponseAlert(e.Result);
                }, success);
            }
        }

        /// <summary>
        /// Maps the checked radio child back to a tab index, for example child 4 → index 1 →
        /// StopWatch, and switches the tab with a fade. Until a successful read sets mAnimFlag it
        /// stops there, so no mode change is recorded and the send button stays as it is.
        /// </summary>
        private void CategoryGroup_OnSelected(object aSource, EventArgs aArg)
        {
            // チェック状態で切り替え
            var vRadioButtonIndex = mCategoryGroup.SelectRadioIndex;
            var vSelectIndex = Array.IndexOf(RADIOGROUP_INDEXES, vRadioButtonIndex);
            SwitchCategory(vSelectIndex, true);
            if (!mAnimFlag) return;
            mChangeWatchMode = WATCH_MODE_VALUES[vSelectIndex];
            ShowSendButtonIfNeed();
        }

        // カテゴリ切り替え機能
        private void SwitchCategory(int aSelectIndex, bool aAnimate)
        {
            // A repeat of the current index does nothing, so reselecting the same tab neither
            // restarts the fade nor calls KeepConnection.
            if (aSelectIndex != mCateSelectIndex)
            {
                mCateSelectIndex = aSelectIndex;
                SwitchCategoryDetail(aAnimate);
                KeepConnection();
            }
        }

        // cate_idで切り替え用
        private void SwitchCategoryDetail(bool aFadeAnimation)
        {
            // Stops any fade still running so two animations don't write opacities at once.
            AbortAnimation(ANIMATION_HANDLE);
            if (!mWatchView.IsVisible)
            {
                mWatchView.IsVisible = true;
            }
            // The fade touches only the layouts keyed in mCategoryItems, which are the two mode
            // tabs added in SetGuide_Detail.
            if (aFadeAnimation)
            {
                uint aMilliSeconds = 100;
                var aAnimation = new Animation();

                CateId vShowCateId = mCategories[mCateSelectIndex];

                foreach (var item in mCategoryItems.Keys)
                {
                    if (item == vShowCateId)
                    {
                        var layout = mDetailLayouts[item];
                        layout.IsVisible = true;
                        layout.Opacity = 0;
                    }
                }

                // v runs from 0 to 1: the new tab fades in with v while the others fade out with 1
                // - v.
                Action<double> vCallback = (double v) =>
                {
                    foreach (var item in mCategoryItems.Keys)
                    {
                        var layout = mDetailLayouts[item];
                        layout.Opacity = item == vShowCateId ? v : (1.0 - v);
                    }
                };

                AnimUtils.AddAnimation(aAnimation, vCallback, aMilliSeconds, 0, 1000, 0.0, 1.0, Easing.Linear);

                // Committed at a 20 ms rate for 100 ms; when it finishes, only the shown tab stays
                // visible.
                aAnimation.Commit(this, ANIMATION_HANDLE, 20, aMilliSeconds, finished: (arg1, arg2) =>
                {
                    foreach (var item in mCategoryItems.Keys)
                    {
                        var layout = mDetailLayouts[item];
                        layout.IsVisible = item == vShowCateId;
                    }
                });
            }
            else
            {
                // Without a fade the chosen layout is shown at full opacity, and the other layouts
                // keep their visibility.
                CateId vShowCateId = mCategories[mCateSelectIndex];
                var layout = mDetailLayouts[vShowCateId];
                layout.IsVisible = true;
                layout.Opacity = 1;
            }
        }

        private void LayoutGuideLabels_WorldTime()
        {
            // With height 0, CalcWatchTopYpos gives the watch center in the detail layout's
            // coordinates, the reference point for every label offset.
            double vCenterY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0);
            Point vCenter;
            {
                // 画面上部
                {
                    var v = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblWatchBodyModeSwitching);
                    // The width plus one is passed to GetHeight2 to get the height the label needs
                    // at that width, and both sizes go to the positioning helper.
                    double vWidth = GetWidth(v) + 1;
                    double vHeight = mUtil.GetHeight2(v, vWidth);
                    vCenter = ToScreenPositonTopCenter(vCenterY, LABEL_OFFSET_TOP_CENTER, vWidth, vHeight);
                    // With no layout flags the bounds are absolute coordinates, and the size is
                    // automatic.
                    AbsoluteLayout.SetLayoutFlags(v, AbsoluteLayoutFlags.None);
                    AbsoluteLayout.SetLayoutBounds(v, new Rectangle(vCenter.X, vCenter.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                }
                // 画面左上
                {
                    var v = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblWorldTime);
                    double vWidth = GetWidth(v) + 1;
                    double vHeight = mUtil.GetHeight2(v, vWidth);
                    vCenter = ToScreenPositonTopLeft(vCenterY, LABEL_OFFSET_LEFT, LABEL_OFFSET_TOP_LEFT, vWidth, vHeight);
                    AbsoluteLayout.SetLayoutFlags(v, AbsoluteLayoutFlags.None);
                    AbsoluteLayout.SetLayoutBounds(v, new Rectangle(vCenter.X, vCenter.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                }
                // 画面右上
                {
                    var v = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_ModeSwitching);
                    double vWidth = GetWidth(v) + 1;
                    double vHeight = mUtil.GetHeight2(v, vWidth);
                    vCenter = ToScreenPositonTopRight(vCenterY, LABEL_OFFSET_RIGHT, LABEL_OFFSET_TOP_RIGHT, vWidth, vHeight);
                    AbsoluteLayout.SetLayoutFlags(v, AbsoluteLayoutFlags.None);
                    AbsoluteLayout.SetLayoutBounds(v, new Rectangle(vCenter.X, vCenter.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                }
                // 時計の下部
                {
                    var v = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblWeek);
                    double vWidth = GetWidth(v) + 1;
                    double vHeight = mUtil.GetHeight2(v, vWidth);
                    vCenter = ToScreenPositonBottomCenter(vCenterY, LABEL_OFFSET_BOTTOM, vWidth, vHeight);
                    AbsoluteLayout.SetLayoutFlags(v, AbsoluteLayoutFlags.None);
                    AbsoluteLayout.SetLayoutBounds(v, new Rectangle(vCenter.X, vCenter.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                }
            }
        }

        /// <summary>
        /// Same placement as the world time tab, with the same offsets.
        /// </summary>
        private void LayoutGuideLabels_StopWatch()
        {
            double vCenterY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0);
            Point vCenter;
            {
                // 画面上部
                {
                    var v = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblWatchBodyModeSwitching);
                    double vWidth = GetWidth(v) + 1;
                    double vHeight = mUtil.GetHeight2(v, vWidth);
                    vCenter = ToScreenPositonTopCenter(vCenterY, LABEL_OFFSET_TOP_CENTER, vWidth, vHeight);
                    AbsoluteLayout.SetLayoutFlags(v, AbsoluteLayoutFlags.None);
                    AbsoluteLayout.SetLayoutBounds(v, new Rectangle(vCenter.X, vCenter.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                }
                // 画面左上
                {
                    var v = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblHandHourMin);
                    double vWidth = GetWidth(v) + 1;
                    double vHeight = mUtil.GetHeight2(v, vWidth);
                    vCenter = ToScreenPositonTopLeft(vCenterY, LABEL_OFFSET_LEFT, LABEL_OFFSET_TOP_LEFT, vWidth, vHeight);
                    AbsoluteLayout.SetLayoutFlags(v, AbsoluteLayoutFlags.None);
                    AbsoluteLayout.SetLayoutBounds(v, new Rectangle(vCenter.X, vCenter.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                }
                // 画面右上
                {
                    var v = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_ModeSwitching);
                    double vWidth = GetWidth(v) + 1;
                    double vHeight = mUtil.GetHeight2(v, vWidth);
                    vCenter = ToScreenPositonTopRight(vCenterY, LABEL_OFFSET_RIGHT, LABEL_OFFSET_TOP_RIGHT, vWidth, vHeight);
                    AbsoluteLayout.SetLayoutFlags(v, AbsoluteLayoutFlags.None);
                    AbsoluteLayout.SetLayoutBounds(v, new Rectangle(vCenter.X, vCenter.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                }
                // 時計の下部
                {
                    var v = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblMode);
                    double vWidth = GetWidth(v) + 1;
                    double vHeight = mUtil.GetHeight2(v, vWidth);
                    vCenter = ToScreenPositonBottomCenter(vCenterY, LABEL_OFFSET_BOTTOM, vWidth, vHeight);
                    AbsoluteLayout.SetLayoutFlags(v, AbsoluteLayoutFlags.None);
                    // The bottom label here is shifted 10 to the right of the computed position;
                    // the world time tab's bottom label is not.
                    AbsoluteLayout.SetLayoutBounds(v, new Rectangle(vCenter.X + 10, vCenter.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                }
            }
        }

        /// <summary>
        /// Replaces the flags set in SetGuide_Detail: the radio group goes at the top and the send
        /// button at the bottom, both full width.
        /// </summary>
        private void LayoutGuide_Detail()
        {
            // 子階層メッセージ
            var vRadioGroup = (DordarioRadioGroupContainer)mDetailLabels.GetValueOrDefault(LabelId.Detail_RadioGroup);
            AbsoluteLayout.SetLayoutFlags(vRadioGroup, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(vRadioGroup, new Rectangle(0.0, 0.0, 1.0, AbsoluteLayout.AutoSize));  // x*W, y*H, auto

            // 送信ボタン
            var mSendWatchButton = (DordarioButton)mDetailLabels.GetValueOrDefault(LabelId.Detail_SendButton);
            AbsoluteLayout.SetLayoutFlags(mSendWatchButton, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(mSendWatchButton, new Rectangle(0.0, 1.0, 1.0, AbsoluteLayout.AutoSize));  // x*W, y*H, auto
        }

        /// <summary>
        /// Shows the send button only while the picked mode differs from the watch's.
        /// mSettingButtonVisible keeps each animation from running twice in a row.
        /// </summary>
        private void ShowSendButtonIfNeed()
        {
            bool vIsWatchValue = mSelectWatchMode == mChangeWatchMode;
            if (vIsWatchValue)
            {
                if (mSettingButtonVisible)
                {
                    HideSettingButtonAnimation(mSendWatchButton);
                    mSettingButtonVisible = false;
                }
            }
            else
            {
                if (!mSettingButtonVisible)
                {
                    ShowSettingButtonAnimation(mSendWatchButton);
                    mSettingButtonVisible = true;
                }
            }
        }

        /// <summary>
        /// Screen name reported to analytics for this page.
        /// </summary>
        protected override string ScreenNameForAnalytics
        {
            get
            {
                return ScreenNameResources.guide_mode_switch_2;
            }
        }
    }
}
