/*
 * Builds a full-screen overlay with a title bar, a description, a link row that opens a repair
 * page in the browser, and an OK button. The constructor builds nothing: Update builds the view
 * tree only once both ShowEvent and HideEvent hold handlers, then slides the layout in and raises
 * OnShowOverlay. The close area, the OK button and SendBackButtonPressed share tapCount, so only
 * the first of them starts the hide animation. When that animation finishes, ExecCancel runs and
 * OnHideOverlay is raised; ExecErased raises OnHideOverlay too.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    internal class DAContactSupportOverlay : DordarioPopupBase
    {
        #region インターフェース

        public interface IDAContactSupport
        {
            /**
             *  表示アニメーション開始(ペアリングとBTオフが終了したら始める)
             */
            void ShowOverlay();

            /**
             *  非表示アニメーション開始
             */
            void HideOverlay();
        }

        #endregion

        #region メンバ変数定義

        /// <summary>
        /// Length in milliseconds of both the show and the hide animation, and the total passed to
        /// every AnimUtils.AddAnimation call.
        /// </summary>
        private const uint ANIM_MAX_TIME = 500;

        /// <summary>
        /// Both animations are committed on this overlay under this one handle name.
        /// </summary>
        private static string ANIMATION_HANDLE = "ANIMATION_DACS";

        //関連先URI
        private readonly string MADOGUCHI_JA_URI = "https://members.example/jp/support/repair/g001.php?ct=20";

        /// <summary>
        /// Used when GarrezoAppPage.IsJapanese() is false; the other URI is used when it is true.
        /// </summary>
        private readonly string MADOGUCHI_EN_URI = "http://world.example/support/changecountry/";

        //部品名称フォントサイズ
        private readonly int FONTSIZE = 16;

        //部品名称最小フォントサイズ
        private readonly int MINIMUM_FONTSIZE = 12;

        //タップされた回数
        private int tapCount;

        //リスト用
        private ScrollView mScrollView;

        /// <summary>
        /// Root of the built view tree; it is what the show and hide animations move and fade.
        /// </summary>
        private AbsoluteLayout mLayout;
        /// <summary>
        /// Assigned inside CreateScrollLayoutForBattery; its Y constraint also toggles mSeparator.
        /// </summary>
        private DordarioButton mBtnOK;
        /// <summary>
        /// Created lazily by either the BackgroundSource setter or Update, whichever runs first, so
        /// a source set before the build is kept.
        /// </summary>
        private DordarioImage bgImage;

        /// <summary>
        /// Thin line under the title bar, made visible only when the scroll content is taller than
        /// the area below the bar.
        /// </summary>
        private DordarioSeparator mSeparator;

        //変数: 表示フラグ
        private Boolean mFlag;

        /// <summary>
        /// Read again by Update, so a value set before the build is still applied.
        /// </summary>
        private string mBackgroundSource;

        /// <summary>
        /// Update subscribes BackButtonPressed here and BackButtonPressed unsubscribes itself;
        /// nothing in this class raises the event.
        /// </summary>
        public event EventHandler OnBackButtonPressed;

        /// <summary>
        /// Write-only; it stores the source and pushes it onto the existing image, or creates the
        /// image if there is none yet.
        /// </summary>
        public string BackgroundSource
        {
            set
            {
                mBackgroundSource = value;
                if (bgImage == null)
                {
                    bgImage = new DordarioImage
                    {
                        Aspect = Aspect.Fill,
                        Source = mBackgroundSource
                    };
                }
                else
                {
                    bgImage.Source = mBackgroundSource;
                }
            }
        }

        /// <summary>
        /// Raised by ExecShowOverlay at the end of Update.
        /// </summary>
        public event EventHandler OnShowOverlay;

        /// <summary>
        /// Write-only: null clears every handler, any other value is added to the existing ones.
        /// </summary>
        public EventHandler ShowEvent
        {
            set
            {
                if (value == null)
                    OnShowOverlay = null;
                else
                    OnShowOverlay += value;
                // The view tree is built on whichever of ShowEvent or HideEvent is set second. Any
                // later set while both hold handlers runs Update again.
                if (OnShowOverlay != null && OnHideOverlay != null)
                    Update();
            }
        }

        /// <summary>
        /// Raised after the hide animation ends and again from ExecErased.
        /// </summary>
        public event EventHandler OnHideOverlay;

        /// <summary>
        /// Same rules as ShowEvent: null clears, non-null adds, and the build starts once both
        /// events hold handlers.
        /// </summary>
        public EventHandler HideEvent
        {
            set
            {
                if (value == null)
                    OnHideOverlay = null;
                else
                    OnHideOverlay += value;
                if (OnShowOverlay != null && OnHideOverlay != null)
                    Update();
            }
        }

        #endregion

        #region メンバ関数定義

        /// <summary>
        /// aFlag picks the title text: true gives the battery text, false the solar cell text. Only
        /// BackgroundColor and mFlag are set here.
        /// </summary>
        public DAContactSupportOverlay(IDAContactSupport aDAContactSupportInterface = null, Boolean aFlag = true)
        {
            //背景用に半透明のビューにしておく
            BackgroundColor = Color.Transparent;

            //表示フラグ設定
            mFlag = aFlag;
        }

        /// <summary>
        /// Stacks, from back to front, the background image, a dark cover, the title bar, the
        /// scroll content and the separator. All of them are placed at TopMarginForPlatform2(),
        /// which is 0.
        /// </summary>
        private void Update()
        {
            if (bgImage == null)
            {
                bgImage = new DordarioImage
                {
                    Aspect = Aspect.Fill,
                    Source = mBackgroundSource
                };
            }
            else
            {
                bgImage.Source = mBackgroundSource;
            }
            // Black at 30 percent alpha, drawn over the background image to darken it.
            var tCover = new BoxView
            {
                BackgroundColor = Color.FromRgba(0.0, 0.0, 0.0, 0.3)
            };

            var tNavigationBar = CreateNavigationBar();

            mSeparator = new DordarioSeparator
            {
                IsVisible = false
            };

            //リスト
            var tLayout = this.CreateScrollLayoutForBattery();
            // Holds the description, link row and OK button, so they scroll when they are taller
            // than the screen.
            mScrollView = new ScrollView();
            mScrollView.Content = tLayout;

            mLayout = new AbsoluteLayout();
            // Background and cover use the overlay's requested width and height, so those must be
            // set before Update runs.
            AbsoluteLayout.SetLayoutBounds(bgImage, new Rectangle(0, TopMarginForPlatform2(), WidthRequest, HeightRequest));
            mLayout.Children.Add(bgImage);

            AbsoluteLayout.SetLayoutBounds(tCover, new Rectangle(0, TopMarginForPlatform2(), this.WidthRequest, this.HeightRequest));
            mLayout.Children.Add(tCover);

            AbsoluteLayout.SetLayoutBounds(tNavigationBar, new Rectangle(0, TopMarginForPlatform2(), WidthRequest, 44));
            mLayout.Children.Add(tNavigationBar);
            // Starts 44 below the top, right under the title bar, and takes the rest of the
            // height. For example, with HeightRequest 600 the scroll view is 556 high.
            AbsoluteLayout.SetLayoutBounds(mScrollView, new Rectangle(0, TopMarginForPlatform2() + 44, WidthRequest, HeightRequest - TopMarginForPlatform2() - 44));
            mLayout.Children.Add(mScrollView);

            // Only 0.5 high, on the border between the title bar and the scroll view.
            AbsoluteLayout.SetLayoutBounds(mSeparator, new Rectangle(0, TopMarginForPlatform2() + 44, WidthRequest, 0.5));
            mLayout.Children.Add(mSeparator);

            // Puts the root at the top-left corner and sizes it to its children.
            AbsoluteLayout.SetLayoutFlags(mLayout, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mLayout, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            Children.Add(mLayout);

            //レイアウトのアニメーション開始
            ShowLayoutAnimation(mLayout);

            //Backイベント設定
            OnBackButtonPressed += BackButtonPressed;

            // Raised after the slide-in has been committed, not after it ends.
            ExecShowOverlay();
        }

        #region コンポーネント作成メソッドの定義

        /// <summary>
        /// Builds a 44-high bar: a centred title across the full width, a 20 by 20 close icon, and
        /// a larger invisible tap area on top of it.
        /// </summary>
        private RelativeLayout CreateNavigationBar()
        {
            // Transparent box that receives the tap; it is 40 by 40, bigger than the icon.
            var tBackButtonView = new BoxView
            {
                AutomationId = "ATView_Close"
            };
            var tapRecognizer = new TapGestureRecognizer
            {
                AutomationId = "ATRecognizer_Close"
            };
            // First tap starts the close. Later taps only raise the count, because tapCount is
            // shared with the OK button and the back key and is not reset here.
            tapRecognizer.Tapped += (sender, e) =>
            {
                tapCount++;
                if (tapCount == 1)
                    BackButtonPressed(this, new EventArgs());
            };
            tBackButtonView.GestureRecognizers.Add(tapRecognizer);

            var tImage = new DordarioImage
            {
                Source = "cmn_btn_close_wh"
            };

            var tLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Title",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                DesignFont = DordarioLabel.HIRA_KAKU_PRO_N_W6,
                FontSize = FONTSIZE,
                Margin = new Thickness(42, 0, 42, 0),
                MinimumFontSize = MINIMUM_FONTSIZE
            };
            if (mFlag)
            {
                tLabel.Text = Resx.AppResources.possibility_of_battery_deterioration;
            }
            else
            {
                tLabel.Text = Resx.AppResources.possibility_of_solar_cell_deterioration;
            }
            //タイトルとナビゲーションバーの配置		
            var tRelativeLayout = new RelativeLayout();
            tRelativeLayout.Children.Add(tLabel,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(p => p.Width),
                Constraint.Constant(44));

            // Icon at (15, 12), which centres a 20-high image in the 44-high bar.
            tRelativeLayout.Children.Add(tImage,
                Constraint.Constant(15),
                Constraint.Constant(12),
                Constraint.Constant(20),
                Constraint.Constant(20));

            // Added after the icon so it lies above the icon and takes its taps.
            tRelativeLayout.Children.Add(tBackButtonView,
                Constraint.Constant(0),
                Constraint.Constant(2),
                Constraint.Constant(40),
                Constraint.Constant(40));


            return tRelativeLayout;
        }

        /// <summary>
        /// Lays out, top to bottom: description, separator, link row, separator, OK button and a
        /// 15-high bottom spacer. Each child is placed relative to the one above it.
        /// </summary>
        private RelativeLayout CreateScrollLayoutForBattery()
        {
            IDordarioTheme tTheme = App.Model.AppTheme();

            // Width handed to the link-row button style: 65 less than the overlay's requested
            // width.
            double tWidth = WidthRequest - 65;

            /*
             *  文言 "定型文が来てそれに合わせる..."
             *  
             *  現在：部品位置もラベルの件数もすべて自動的に決められている。
             *  
             *  ==> 部品種類(部品位置)、ラベル件数が決められているので、
             *  "StackLayout + GestureRecognizer"でいい。
             *  
             *  "RelativeLayout + GestureRecognizer"でもできるが、
             *  子部品の高さが違うときの自動計算・ずれている問題が起きる。
             *  
             */
            var tLabelWithHeadingDescription = new DordarioLabel
            {
                AutomationId = "ATView_Description",
                Text = Resx.AppResources.we_would_like_to_confirm_the_state,
                Style = SettingsStyle.DescriptionTextStyle(),
                Margin = new Thickness(15, 0, 15, 0),
                LineSpacingExtra = 3
            };

            var tSeparatorAboveRecommend = new DordarioSeparator();

            var tLabelHorizontal1 = new DordarioLabel()
            {
                AutomationId = "ATLabel_Recommended",
                Text = Resx.AppResources.postal_bringin_repair,
                Style = SettingsStyle.SettingCellNameStyle(),
            };
            var tRecommendStackLayoutHorizontal1 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = {
					tLabelHorizontal1,
                    new DordarioImage
                    {
						Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            // Proportional bounds (0, 0, 1, 1) stretch the label-and-arrow row over the whole
            // button.
            AbsoluteLayout.SetLayoutFlags(tRecommendStackLayoutHorizontal1, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(tRecommendStackLayoutHorizontal1, new Rectangle(0, 0, 1, 1));

            var tSettingLineButton = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_Recommended",
                Style = SettingsStyle.SettingHelpButton(tLabelHorizontal1, tWidth),
                Children =
                    {
                        tRecommendStackLayoutHorizontal1,
                    }
            };
            tSettingLineButton.Clicked += (s, a) =>
            {
                // Opens the Japanese repair page when GarrezoAppPage.IsJapanese() is true, and the
                // international page otherwise.
                var tOpenURL = GarrezoAppPage.IsJapanese() ? MADOGUCHI_JA_URI : MADOGUCHI_EN_URI;
                // Opens the chosen page outside the app through Device.OpenUri.
                Device.OpenUri(new Uri(tOpenURL));
            };

            var tSeparatorBetweenSettings = new DordarioSeparator();

            mBtnOK = new DordarioButton
            {
                AutomationId = "ATButton_OK",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = tTheme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                Text = Resx.AppResources.ok,
                FontSize = 14,
                Spacing = 0
            };
            // Goes through the same single-use tapCount guard as the close area and the back key.
            mBtnOK.Clicked += (sender, e) =>
            {
                tapCount++;
                if (tapCount == 1)
                    BackButtonPressed(this, new EventArgs());
            };

            // Left without a colour. It only sets the 15-high gap under the OK button.
            BoxView tBlackLine = new BoxView();


            RelativeLayout tRelativeLayout = new RelativeLayout();

            // Height is left unset, so the description takes the height its text needs. It starts
            // 45 below the top of the scroll content.
            tRelativeLayout.Children.Add(tLabelWithHeadingDescription,
                Constraint.Constant(0),
                Constraint.Constant(45),
                Constraint.RelativeToParent(p => p.Width),
                null);

            // Placed 30 below the bottom of the description.
            tRelativeLayout.Children.Add(tSeparatorAboveRecommend,
                Constraint.Constant(0),
                Constraint.RelativeToView(tLabelWithHeadingDescription,
                    (relativeLayout, view) => view.Y + view.Height + 30),
                Constraint.Constant(WidthRequest),
                null);

            tRelativeLayout.Children.Add(tSettingLineButton,
                Constraint.Constant(0),
                Constraint.RelativeToView(tSeparatorAboveRecommend,
                    (relativeLayout, view) => view.Y + view.Height),
                Constraint.RelativeToParent(p => p.Width),
                null);

            tRelativeLayout.Children.Add(tSeparatorBetweenSettings,
                Constraint.Constant(0),
                Constraint.RelativeToView(tSettingLineButton,
                    (relativeLayout, view) => view.Y + view.Height),
                Constraint.Constant(WidthRequest),
                null);

            // Pins the button 15 above the bottom of the visible area when the content fits, and
            // otherwise places it 30 below the last separator.
            tRelativeLayout.Children.Add(mBtnOK,
                Constraint.Constant(15),
                Constraint.RelativeToView(tSeparatorBetweenSettings,
                    (relativeLayout, view) => {
                        // Bottom of the button if placed normally: 30 gap, 50 height, 15 bottom
                        // spacing. For example, with the separator ending at 300, that is 395.
                        double tOkButtonPosition = view.Y + view.Height + 30 + 50 + 15;
                        // Visible height under the title bar. For example, with HeightRequest 600
                        // on iOS this is 600 - 0 - 44 = 556; on other platforms it is 553.
                        double tContentHeightRequest = HeightRequest - TopMarginForPlatform1() - 44;
                        // If 395 is not above 556, the button is pinned at 600 - 0 - 44 - 50 - 15
                        // = 491. If the separator ends at 480 instead, 575 is above 556, so the
                        // button goes to 510 and the title separator is shown.
                        if (tOkButtonPosition > tContentHeightRequest)
                        {
                            // Changed inside the layout pass, so the title separator follows each
                            // re-layout of the content.
                            mSeparator.IsVisible = true;
                            return (view.Y + view.Height)
                                                + 30;
                        }
                        else
                        {
                            mSeparator.IsVisible = false;
                            return HeightRequest - TopMarginForPlatform1() - 44 - 50 - 15;
                        }
                    }),
                Constraint.RelativeToParent(p => p.Width - 30),
                Constraint.Constant(50));

            // Gives the scroll content 15 of space under the button when the button is pushed down
            // by long content.
            tRelativeLayout.Children.Add(tBlackLine,
                Constraint.Constant(0),
                Constraint.RelativeToView(mBtnOK,
                    (relativeLayout, view) => view.Y + view.Height),
                Constraint.RelativeToParent(p => p.Width - 30),
                Constraint.Constant(15));
            return tRelativeLayout;
        }

        /// <summary>
        /// Returns true every time, also after the close has already started.
        /// </summary>
        public override Boolean SendBackButtonPressed()
        {
            tapCount++;
            if (tapCount == 1)
                BackButtonPressed(this, new EventArgs());
            return true;
        }

        /// <summary>
        /// Unsubscribes itself first, then starts the hide with state 1, which makes the animation
        /// signal the parent when it ends.
        /// </summary>
        private void BackButtonPressed(Object sender, EventArgs e)
        {
            OnBackButtonPressed -= BackButtonPressed;
            //アニメーション開始
            HideLayoutAnimation(mLayout, 1);
        }

        /// <summary>
        /// Fades the layout from 0 to 1 and slides it up from HeightRequest to 0, both within
        /// ANIM_MAX_TIME.
        /// </summary>
        private void ShowLayoutAnimation(View aLayout)
        {
            if (aLayout != null)
            {
                var anim = new Animation();

                // Set before the animation is committed, so the layout is not drawn fully opaque
                // before the first frame.
                aLayout.Opacity = 0;
                Action<double> opacityCallback = (v) =>
                {
                    aLayout.Opacity = v;
                };
                AnimUtils.AddAnimation(anim, opacityCallback, ANIM_MAX_TIME, 50, 200, 0.0, 1.0);

                Action<double> tTranslateYCallback = (v) =>
                {
                    aLayout.TranslationY = v;
                };
                AnimUtils.AddAnimation(anim, tTranslateYCallback, ANIM_MAX_TIME, 50, 200, HeightRequest, 0.0);

                anim.Commit(this, ANIMATION_HANDLE, length: ANIM_MAX_TIME);
            }
        }

        /// <summary>
        /// Reverse of the show: fades 1 to 0 and slides down by HeightRequest. Only aCloseState 1
        /// notifies the parent, and with the default of 9 nothing is raised.
        /// </summary>
        private void HideLayoutAnimation(View aLayout, int aCloseState = 9)
        {
            if (aLayout != null)
            {
                var anim = new Animation();
                Action<double> opacityCallback = (v) =>
                {
                    aLayout.Opacity = v;
                };
                AnimUtils.AddAnimation(anim, opacityCallback, ANIM_MAX_TIME, 50, 200, 1.0, 0.0);

                Action<double> tTranslateYCallback = (v) =>
                {
                    aLayout.TranslationY = v;
                };
                AnimUtils.AddAnimation(anim, tTranslateYCallback, ANIM_MAX_TIME, 50, 200, 0.0, HeightRequest);

                anim.Commit(this, ANIMATION_HANDLE,
                    length: ANIM_MAX_TIME,
                    finished: (p1, p2) =>
                    {
                        // ExecCancel runs before OnHideOverlay, so base-class cancel handling
                        // comes first.
                        if (aCloseState == 1)
                        {
                            //親レイヤーにシグナルを送る
                            ExecCancel();
                            ExecHideOverlay();
                        }
                    });
            }
        }
        #endregion

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void ExecShowOverlay()
        {
            if (OnShowOverlay != null)
                OnShowOverlay(this, new EventArgs());
        }

        public void ExecHideOverlay()
        {
            if (OnHideOverlay != null)
                OnHideOverlay(this, new EventArgs());
        }

        /// <summary>
        /// The base handling runs first, then OnHideOverlay is raised.
        /// </summary>
        protected override void ExecErased()
        {
            base.ExecErased();
            ExecHideOverlay();
        }

        #endregion

        #region プラットフォームによって調整する必要なところ

        /**
         *  プラットフォーム <===> ブランチ
         * 
         *  プラットフォーム相違の場所は調整必要です
         * 
         */
        private double TopMarginForPlatform1()
        {
            // Used only by the OK button position: 0 on iOS and 3 on every other platform, so the
            // pinned button sits 3 higher off iOS.
            if (Device.RuntimePlatform == Device.iOS)
            {
                return 0;
            }
            else
            {
                return 3;
            }
        }

        /// <summary>
        /// Returns 0 on every platform. Every view in Update and the scroll view height use this
        /// offset.
        /// </summary>
        private double TopMarginForPlatform2()
        {
            return 0;
        }

        #endregion
    }
}
