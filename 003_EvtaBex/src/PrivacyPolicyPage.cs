/*
 * Shows the terms-of-use HTML for the current UI culture in a web view, above a bottom-strip agree
 * button that is hidden behind a coloured cover and label until the text counts as read. A scroll
 * to Y ≥ 1 removes the cover. On Android, a scroll event that leaves Y at 0 starts a polling
 * timer, which shows an alert and removes the cover once the events stop. Five taps on the cover
 * label offer the same unlock through an alert. Agreeing records the EULA flag, pushes
 * PrivacyNoticeAgreementPage(true) and, when that finishes, enables crash reporting per the Google
 * Analytics option and goes to the first page; Dispose stops the timer and detaches the handlers.
 */
using System;
using System.Globalization;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using EvtaBex.Resx;
using AdobeAnalytics;

namespace EvtaBex
{
    class PrivacyPolicyPage : GarrezoAppPage
    {
        private DordarioWebView mWebView;
        private AgreeButton mButtonOK;
        private DordarioLabel mButtonCoverLabel;
        private BoxView mButtonCover;
        private TapGestureRecognizer mTapRecognizer;
        /// <summary>
        /// Taps on the cover label; reset to 0 after each fifth-tap prompt, whatever the answer.
        /// </summary>
        private int mTapCount;
        /// <summary>
        /// Set in OnAppearingFinished; the Android scroll check ignores events from the first 700
        /// ms after it.
        /// </summary>
        private DateTime mAppearedTime;
        /// <summary>
        /// Refreshed on each Android scroll event that passes the checks; the timer measures quiet
        /// time from it.
        /// </summary>
        private DateTime mLastScrollEventTime;
        /// <summary>
        /// Created at most once per page; it is stopped but never set back to null while in use, so
        /// the Android fallback alert can appear only once.
        /// </summary>
        private Timer mScrollTimer;

        public PrivacyPolicyPage() : base()
        {
            Title = AppResources.terms_of_use;
            StatusBarBackgroundVisible = true;
            Init();
        }

        #region Dispose

        /// <summary>
        /// The timer goes first, then each handler is detached before its field is cleared.
        /// </summary>
        public override void Dispose()
        {
            if (mScrollTimer != null)
            {
                mScrollTimer.Dispose();
                mScrollTimer = null;
            }

            if (mWebView != null)
            {
                mWebView.Scrolled -= WebView_Scrolled;
                mWebView.Navigating -= WebView_Navigating;
                mWebView = null;
            }

            if (mButtonOK != null)
            {
                mButtonOK.Clicked -= ButtonOK_Clicked;
                mButtonOK = null;
            }

            if (mTapRecognizer != null)
            {
                mTapRecognizer.Tapped -= TapRecognizer_Tapped;
                mTapRecognizer = null;
            }

            mButtonCoverLabel = null;
            mButtonCover = null;

            base.Dispose();
        }

        #endregion

        #region Base Method

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            // 利用規約表示画面はバックボタンを表示しない
            NavigationBar.LeftButton.IsVisible = false;

            // Sends the terms-of-use acceptance state each time the page starts appearing.
            var analytics = AdobeMobileAnalytics.Instance;
            analytics.TrackState(AdobeTrackState.TermsOfUseAcceptance);
        }

        protected override void OnAppearingFinished()
        {
            base.OnAppearingFinished();

            mAppearedTime = DateTime.Now;
        }

        /// <summary>
        /// The web view takes everything but the bottom 65 units; button, cover and label share
        /// that strip, and the order they were added keeps the cover and label above the button.
        /// </summary>
        public override void OnSizeChanged()
        {
            base.OnSizeChanged();

            var size = PageContent.Bounds.Size;

            AbsoluteLayout.SetLayoutBounds(
                mWebView,
                new Rectangle(
                    0,
                    0,
                    size.Width,
                    size.Height - 65
                )
            );

            var bottomRect = new Rectangle(0, size.Height - 65, size.Width, 65);

            AbsoluteLayout.SetLayoutBounds(mButtonOK, bottomRect);
            AbsoluteLayout.SetLayoutBounds(mButtonCover, bottomRect);
            AbsoluteLayout.SetLayoutBounds(mButtonCoverLabel, bottomRect);
        }

        #endregion

        #region Init

        void Init()
        {
            Content = PrivacyPolicyView();
        }

        #endregion //Init

        #region Canvas Creator

        AbsoluteLayout PrivacyPolicyView()
        {
            IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();
            IDordarioTheme theme = App.Model.AppTheme();
            // The culture name, such as "en-US", selects the EULA HTML through the dependency
            // service.
            string ci = CultureInfo.CurrentUICulture.Name;
            string eulaHtml = utils.GetEulaHtml(ci);

            mWebView = new DordarioWebView
            {
                AutomationId = "ATWebView_Content",
                BackgroundColor = Color.Transparent,
                Source = new HtmlWebViewSource { Html = eulaHtml }
            };
            mWebView.Scrolled += WebView_Scrolled;
            mWebView.Navigating += WebView_Navigating;

            // The text starts empty and gets the agree wording only in EnableCoverButton, so the
            // button is blank while covered.
            mButtonOK = new AgreeButton(theme)
            {
                AutomationId = "ATButton_Agree",
                Text = ""
            };
            mButtonOK.Clicked += ButtonOK_Clicked;

            mButtonCoverLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_ReadAll",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = AppResources.please_check_the_full_text,
                TextColor = Color.White,
                FontSize = 14
            };

            // InputTransparent false lets the cover take touches over the strip, so the button
            // can't be pressed through it.
            mButtonCover = new BoxView
            {
                AutomationId = "ATView_Cover",
                InputTransparent = false,
                BackgroundColor = Color.FromRgb(87, 108, 139),
            };

            mTapRecognizer = new TapGestureRecognizer
            {
                AutomationId = "ATRecognizer_Tap"
            };
            mTapRecognizer.Tapped += TapRecognizer_Tapped;
            // The recognizer sits on the label, which is the topmost element in the strip.
            mButtonCoverLabel.GestureRecognizers.Add(mTapRecognizer);

            var stack = new AbsoluteLayout();
            stack.Children.Add(mWebView);
            stack.Children.Add(mButtonOK);
            stack.Children.Add(mButtonCover);
            stack.Children.Add(mButtonCoverLabel);
            return stack;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any scroll to Y ≥ 1 counts as reading: a pending timer is stopped and the button is
        /// unlocked; events at Y &lt; 1 are only handled on Android.
        /// </summary>
        void WebView_Scrolled(Point scrollPosition)
        {
            if (scrollPosition.Y >= 1)
            {
                mScrollTimer?.Stop();
                EnableCoverButton();
                return;
            }

            if (Device.RuntimePlatform == "Android")
            {
                if (State == PageState.Appeared)
                {
                    // この画面表示時には意図しないスクロールイベントが発生する
                    // 画面表示から一定時間(0.7s)が経過してから判定する
                    TimeSpan period = DateTime.Now - mAppearedTime;
                    // Events in the 700 ms after appearing are ignored, as the existing note
                    // explains.
                    if (period.TotalMilliseconds > 700)
                    {
                        mLastScrollEventTime = DateTime.Now;
                        if (mScrollTimer == null)
                        {
                            mScrollTimer = new Timer();
                            // Polls every 100 ms; the first tick more than 200 ms after the last
                            // event treats the scroll as finished at the top, e.g. last event at
                            // 1000 ms fires on a tick after 1200 ms.
                            mScrollTimer.Start(new TimeSpan(0, 0, 0, 0, 100), async () =>
                            {
                                var span = DateTime.Now - mLastScrollEventTime;
                                if (span.TotalMilliseconds > 200)
                                {
                                    mScrollTimer.Stop();
                                    // The cancel text is a single space and the result is ignored,
                                    // so the button is unlocked on either answer.
                                    await DisplayAlert(null, AppResources.please_check_the_full_text, AppResources.ok, " ");
                                    EnableCoverButton();
                                }
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Guarded by the cover's visibility, so repeated calls change the text only once.
        /// </summary>
        void EnableCoverButton()
        {
            if (mButtonCover.IsVisible)
            {
                mButtonCover.IsVisible = false;
                mButtonCoverLabel.IsVisible = false;
                mButtonOK.Text = AppResources.agree_to_all_and_continue;
            }
        }

        /// <summary>
        /// URLs that don't start with "http" fall through with e.Cancel left as it was.
        /// </summary>
        void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Source is HtmlWebViewSource)
            {
                // 通常のページのローカルファイル読込
                e.Cancel = false;
            }
            else if (e.Url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                // リンクをクリック
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
            }
        }

        async void TapRecognizer_Tapped(object sender, EventArgs e)
        {
            mTapCount++;
            // Only the fifth tap opens the prompt, and the count restarts afterwards, so another
            // five taps are needed to ask again.
            if (mTapCount >= 5)
            {
                bool answer = await DisplayAlert(null, AppResources.please_check_the_full_text, AppResources.ok, AppResources.cancel);
                if (answer)
                {
                    EnableCoverButton();
                }
                mTapCount = 0;
            }
        }

        void ButtonOK_Clicked(object sender, EventArgs e)
        {
            // The EULA flag is stored before the privacy agreement page is pushed, whether or not
            // that flow finishes.
            AppSettings.Instance.IsEulaAgreed = true;
            var page = new PrivacyNoticeAgreementPage(true);
            // GoToFirstPage is queued on the main thread instead of being called directly inside
            // the event.
            page.AgreementFinished += delegate
            {
                if (SyraZo.Library.Instance.PrivacySetting.OptionGoogleAnalytics)
                {
                    DependencyService.Get<IDependencyUtils>().EnableCrashlytics();
                }

                // 初回設定画面に遷移
                Device.BeginInvokeOnMainThread(App.Model.GoToFirstPage);
            };

            // Adobe Analytics ファーストビュー「アプリへの同意[step4:同意する]」送信
            var analytics = AdobeMobileAnalytics.Instance;
            analytics.ActionTermsOfServiceAgreement();

            Navigation.Push(page, true);
        }

        #endregion

        /// <summary>
        /// Press-style control with one centred label: it dims to 0.7 opacity on press and returns
        /// to 1 on cancel or click.
        /// </summary>
        private class AgreeButton : DordarioCompoundControl
        {
            private IDordarioTheme mTheme;
            private DordarioLabel mLabel;

            public string Text
            {
                get => mLabel.Text;
                set => mLabel.Text = value;
            }

            public AgreeButton(IDordarioTheme theme) : base()
            {
                mTheme = theme;
                BackgroundColor = mTheme.GetBackgroundColor(DordarioButton.ThemeKey);
                // The label may shrink to 8 pt and wrap onto two lines within the 65-high strip.
                mLabel = new DordarioLabel
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = mTheme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                    FontSize = 14,
                    MinimumFontSize = 8,
                    MaxLines = 2,
                    LineSpacingExtra = 3
                };
                Children.Add(mLabel);
            }

            public override void OnDown()
            {
                base.OnDown();
                Opacity = 0.7;
                SetOpacityChildren(this, 0.7f);
            }

            public override void OnCancel()
            {
                base.OnCancel();
                Opacity = 1;
                SetOpacityChildren(this, 1);
            }

            public override void OnClicked()
            {
                base.OnClicked();
                Opacity = 1;
                SetOpacityChildren(this, 1);
            }

            /// <summary>
            /// Each layout pass stretches the label over the whole control, so the text stays
            /// centred at any size.
            /// </summary>
            protected override void LayoutChildren(double x, double y, double width, double height)
            {
                base.LayoutChildren(x, y, width, height);

                AbsoluteLayout.SetLayoutBounds(
                    mLabel,
                    new Rectangle(0, 0, width, height)
                );
            }
        }
    }
}
