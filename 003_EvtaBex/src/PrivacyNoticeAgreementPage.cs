/*
 * Shows the privacy notice HTML in a web view, with a stack of consent checkboxes and an agree
 * button below it. Everything starts locked: the checkboxes are disabled at half opacity and the
 * button is in the Disabled state under a transparent tap cover. Unlocking goes through
 * EnableCheckbox, which is reached in one of three ways: a scroll that leaves ScrollPosition.Y at
 * 1 or more; on Android, a scroll burst at the top that then stops; or five taps on the cover
 * label followed by OK on an alert. From then on, SetOkButtonEnabled ties the button to the
 * mandatory checkbox. Clicking the button writes the choices into AppModel.PrivacySetting and
 * raises AgreementFinished from the save callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AdobeAnalytics;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
	/// <summary>
	/// プライバシー通知と同意を表示するページ。
	/// </summary>
	internal class PrivacyNoticeAgreementPage : GarrezoAppPage
	{
		/// <summary>
		/// チェックボックスのラベルのマージン。
		/// </summary>
		static readonly Thickness CheckboxLabelMargin = new Thickness(10, 0, 0, 0);

		/// <summary>
		/// Webビューの背景ビュー。
		/// </summary>
		DordarioShapeView mWebViewBase;

		/// <summary>
		/// Webビュー。
		/// </summary>
		DordarioWebView mWebView;

		/// <summary>
		/// Webビューのセパレータ。
		/// </summary>
		BoxView mWebViewSeparator;

		/// <summary>
		/// 「同意する」チェックボックス。
		/// </summary>
		DordarioCheckbox mAgreeAllCheckbox;

		/// <summary>
		/// 「同意する」のセパレータ。
		/// </summary>
		BoxView mAgreeAllSeparator;

		/// <summary>
		/// 必須機能の同意チェックボックス。
		/// </summary>
		DordarioCheckbox mMandatoryCheckbox;

		/// <summary>
		/// 任意機能の同意チェックボックスのリスト。
		/// </summary>
		List<DordarioCheckbox> mOptionalCheckboxes = new List<DordarioCheckbox>();

		/// <summary>
		/// 「同意してプライバシー条項を受け入れた」ボタン。
		/// </summary>
		PrivacyAgreeButton mOkButton;

		/// <summary>
		/// 「同意してプライバシー条項を受け入れた」ボタンの無効時のフォーカスを受けて、
		/// 全域解説の促しへユーザの行動を誘導するためのタップカバー。
		/// </summary>
		View mOkButtonCover;

		/// <summary>
		/// 「同意してプライバシー条項を受け入れた」ボタンの無効時のフォーカスを受けて、
		/// 全域解説の促しへユーザの行動を誘導するためのタップカバーのラベル。
		/// </summary>
		View mOkButtonCoverLabel;

		/// <summary>
		/// タップカバーのタップ回数をカウントするためのレコグナイザ。
		/// </summary>
		TapGestureRecognizer mTapRecognizer;

		/// <summary>
		/// タップカバーのタップ回数。
		/// </summary>
		int mTapCount = 0;

		/// <summary>
		/// アイテム同意ページを開いた時間。ユーザの操作とシステムスクロールを区別するため。
		/// </summary>
		DateTime mAppearedTime;

		/// <summary>
		/// 最後にスクロールしたイベントの時刻。
		/// </summary>
		DateTime mLastScrollEventTime;

		/// <summary>
		/// スクロールイベントのタイマー。
		/// </summary>
		Timer mScrollTimer;

		/// <summary>
		/// 必須機能の同意を変更できるかどうかを取得。
		/// </summary>
		internal bool IsMandatoryEditable { get; private set; }

		/// <summary>
		/// Starting with an empty lambda means AgreementFinished() can be invoked even when nothing
		/// has subscribed.
		/// </summary>
		public event AgreementFinishedHandler AgreementFinished = () => { };
		public delegate void AgreementFinishedHandler();

		/// <summary>
		/// 初期化する。
		/// </summary>
		public PrivacyNoticeAgreementPage(bool isMandatoryEditable)
			: base()
		{
			// EnableCheckbox reads this to decide whether the "agree all" and mandatory checkboxes
			// become tappable; the optional checkboxes are unlocked either way.
			IsMandatoryEditable = isMandatoryEditable;
			Title = AppResources.privacy_notice;
			StatusBarBackgroundVisible = true;

			// The stored setting is read here only to seed the checkbox states; MOkButton_Clicked
			// fetches it again when writing.
			var privacySetting = AppModel.PrivacySetting;
			var theme = App.Model.AppTheme();

			var layout = new AbsoluteLayout();

			// Webビューの背景ビュー
			mWebViewBase = new DordarioShapeView
			{
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
				Shape = DordarioShapeView.ShapeType.Box,
				BorderWidth = 0.0,
				CornerRadius = 0.0f,
				Color = theme.GetBackgroundColor(AppTheme.COLOR_PRIVACY_NOTICE_BASE_BORDER),
			};
			// Children are stacked in the order they are added. The cover and its label come after
			// the button, so they sit above it and receive taps first.
			layout.Children.Add(mWebViewBase);

			// Webビュー
			mWebView = new DordarioWebView
			{
				AutomationId = "ATWebView_Notice",
				BackgroundColor = Color.Transparent,
				Source = new HtmlWebViewSource
				{
					Html = GetHtml()
				}
			};
			// Scrolling drives the unlocking through UpdateViewVisibilities, and Navigating
			// decides which links leave the page.
			mWebView.Scrolled += MWebView_Scrolled;
			mWebView.Navigating += MWebView_Navigating;
			layout.Children.Add(mWebView);

			// Webビューセパレータ
			mWebViewSeparator = new BoxView
			{
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_PRIVACY_NOTICE_BASE_BORDER),
			};
			layout.Children.Add(mWebViewSeparator);

			// 「同意する」チェックボックス
			mAgreeAllCheckbox = new DordarioCheckbox
			{
				CheckedImageSource = "cmn_gdpr_check",
				UncheckedImageSource = "cmn_gdpr_checkbox",
				Opacity = 0.5, //ロック中は無効状態
			};
			mAgreeAllCheckbox.Label.AutomationId = "ATLabel_AgreeAll";
			mAgreeAllCheckbox.Label.Margin = CheckboxLabelMargin;
			mAgreeAllCheckbox.Label.FontSize = 12;
			mAgreeAllCheckbox.Label.LineSpacingExtra = 3;
			mAgreeAllCheckbox.Label.Text = AppResources.agree_to_all;
			// "Agree all" starts checked only when all three stored flags are true.
			var isCompleteAgreed = privacySetting.Mandatory &&
				privacySetting.OptionAdobeAnalytics &&
				privacySetting.OptionGoogleAnalytics;
			mAgreeAllCheckbox.IsChecked = isCompleteAgreed;
			// Every checkbox starts with IsEnabled false; only EnableCheckbox turns them on.
			mAgreeAllCheckbox.IsEnabled = false;
			mAgreeAllCheckbox.Tapped += MAgreeAllCheckbox_Tapped;
			layout.Children.Add(mAgreeAllCheckbox);

			// 「同意する」セパレータ
			mAgreeAllSeparator = new BoxView
			{
				BackgroundColor = theme.GetBackgroundColor(DordarioSeparator.ThemeKey),
			};
			layout.Children.Add(mAgreeAllSeparator);

			// 必須機能の同意チェックボックス
			mMandatoryCheckbox = new DordarioCheckbox
			{
				CheckedImageSource = "cmn_gdpr_check",
				UncheckedImageSource = "cmn_gdpr_checkbox",
				Opacity = 0.5, //ロック中は無効状態
			};
			mMandatoryCheckbox.Label.AutomationId = "ATLabel_Mandatory";
			mMandatoryCheckbox.Label.Margin = CheckboxLabelMargin;
			mMandatoryCheckbox.Label.FontSize = 9;
			mMandatoryCheckbox.Label.LineSpacingExtra = 3;
			mMandatoryCheckbox.Label.Text = AppResources.i_agree_that_dordario_may_provide_functions_for_information_collection;
			mMandatoryCheckbox.IsChecked = privacySetting.Mandatory;
			mMandatoryCheckbox.IsEnabled = false;
			mMandatoryCheckbox.Tapped += MCheckbox_Tapped;
			layout.Children.Add(mMandatoryCheckbox);

			// 任意機能の同意チェックボックス
			string[] optionStrings = {
				AppResources.i_agree_that_dordario_may_analyze_the_operating_status_of_the_app,
				AppResources.i_agree_that_dordario_may_use_location_information_for_marketing_purposes,
			};
			// The order here must match optionStrings and the fixed indexes used in
			// MOkButton_Clicked: index 0 is OptionGoogleAnalytics and index 1 is
			// OptionAdobeAnalytics.
			var optionValues = new bool[]{
				privacySetting.OptionGoogleAnalytics,
				privacySetting.OptionAdobeAnalytics
			};
			// This builds two checkboxes, and MOkButton_Clicked reads [0] and [1] directly, so the
			// arrays must keep at least two entries.
			for (int i = 0; i < optionStrings.Length; i++)
			{
				var checkbox = new DordarioCheckbox
				{
					AutomationId = "ATLabel_Optional" + i,
					CheckedImageSource = "cmn_gdpr_check",
					UncheckedImageSource = "cmn_gdpr_checkbox",
					Opacity = 0.5, //ロック中はグレーアウト
				};
				checkbox.Label.Margin = CheckboxLabelMargin;
				checkbox.Label.FontSize = 9;
				checkbox.Label.LineSpacingExtra = 3;
				checkbox.Label.Text = optionStrings[i];
				checkbox.IsChecked = optionValues[i];
				checkbox.IsEnabled = false;
				checkbox.Tapped += MCheckbox_Tapped;
				mOptionalCheckboxes.Add(checkbox);
				layout.Children.Add(checkbox);
			}

			// 「同意してプライバシー条項を受け入れた」ボタン
			mOkButton = new PrivacyAgreeButton
			{
				AutomationId = "ATButton_Ok",
				Text = AppResources.please_check_the_full_text,
				CurrentState = PrivacyAgreeButton.State.Disabled
			};
			mOkButton.Clicked += MOkButton_Clicked;
			layout.Children.Add(mOkButton);

			// 「同意してプライバシー条項を受け入れた」ボタンタップカバー
			mOkButtonCover = new BoxView
			{
				AutomationId = "ATView_Cover",
				InputTransparent = false,
				BackgroundColor = Color.Transparent
			};
			// This BoxView is transparent but not input-transparent, and it covers the button's
			// exact bounds. While it is visible, taps never reach the button; SetOkButtonEnabled
			// hides it only when the button becomes Enabled.
			layout.Children.Add(mOkButtonCover);

			// 「同意してプライバシー条項を受け入れた」ボタンタップラベル
			mOkButtonCoverLabel = new DordarioLabel();
			// This empty label is the topmost child on the button strip and carries the tap
			// recognizer that counts taps in TapRecognizer_Tapped.
			layout.Children.Add(mOkButtonCoverLabel);

			// 「同意してプライバシー条項を受け入れた」ボタンタップレコグナイザ
			mTapRecognizer = new TapGestureRecognizer
			{
				AutomationId = "ATRecognizer_Tap"
			};
			mTapRecognizer.Tapped += TapRecognizer_Tapped;
			mOkButtonCoverLabel.GestureRecognizers.Add(mTapRecognizer);

			// ページコンテンツ
			Content = layout;
		}

		/// <summary>
		/// ページを破棄する時。
		/// </summary>
		public override void Dispose()
		{
			// The scroll timer is released before the views its callback touches are cleared.
			if (mScrollTimer != null)
			{
				mScrollTimer.Dispose();
				mScrollTimer = null;
			}

			if (mWebView != null)
			{
				// Each handler attached in the constructor is detached here before the reference
				// is dropped.
				mWebView.Scrolled -= MWebView_Scrolled;
				mWebView.Navigating -= MWebView_Navigating;
				mWebView = null;
			}

			if (mAgreeAllCheckbox != null)
			{
				mAgreeAllCheckbox.Tapped -= MAgreeAllCheckbox_Tapped;
				mAgreeAllCheckbox = null;
			}

			if (mMandatoryCheckbox != null)
			{
				mMandatoryCheckbox.Tapped -= MCheckbox_Tapped;
				mMandatoryCheckbox = null;
			}

			if (mOptionalCheckboxes != null)
			{
				foreach (var checkbox in mOptionalCheckboxes)
				{
					checkbox.Tapped -= MCheckbox_Tapped;
				}
				mOptionalCheckboxes = null;
			}

			if (mOkButton != null)
			{
				mOkButton.Clicked -= MOkButton_Clicked;
				mOkButton = null;
			}

			if (mTapRecognizer != null)
			{
				mTapRecognizer.Tapped -= TapRecognizer_Tapped;
				mTapRecognizer = null;
			}

			mWebViewBase = null;
			mWebViewSeparator = null;
			mAgreeAllSeparator = null;
			mOkButtonCover = null;
			mOkButtonCoverLabel = null;

			// The base class is disposed only after this page has released its own views.
			base.Dispose();
		}

		/// <summary>
		/// サイズが変わった時
		/// </summary>
		public override void OnSizeChanged()
		{
			base.OnSizeChanged();

			// Layout works in PageContent coordinates. For a 375×600 content area, the values
			// below are traced through.
			var size = PageContent.Bounds.Size;

			// 「同意してプライバシー条項を受け入れた」ボタン
			var buttonLayoutBounds = new Rectangle(0.0, size.Height - 65, size.Width, 65.0);
			// The button, its cover and the cover label share one full-width strip, 65 high, at
			// the bottom. In the example it is (0, 535, 375, 65).
			AbsoluteLayout.SetLayoutBounds(mOkButton, buttonLayoutBounds);
			AbsoluteLayout.SetLayoutBounds(mOkButtonCover, buttonLayoutBounds);
			AbsoluteLayout.SetLayoutBounds(mOkButtonCoverLabel, buttonLayoutBounds);

			// ラベルの幅を求める
			var labelWidth = size.Width - 30 - 20;
			// This is the left indent of the mandatory and optional rows: 35 + 10 = 45.
			var maxLabelWidthOffsetLeft = 35 + CheckboxLabelMargin.Left;
			var theOtherCheckboxWidth = size.Width - maxLabelWidthOffsetLeft;
			// The label width for the indented rows. For width 375: labelWidth = 375 − 50 = 325,
			// so this is 325 − 10 − 20 = 295, and theOtherCheckboxWidth is 330.
			var labelWidthOffsetLeft = labelWidth - CheckboxLabelMargin.Left - 20;

			// 「同意する」チェックボックス
			var heightAgreeAll = DependencyService.Get<IDependencyUtils>().GetHeight2(mAgreeAllCheckbox.Label, labelWidth);
			heightAgreeAll = Math.Max(heightAgreeAll, 20);

			// 必須機能の同意チェックボックス
			var heightMandatory = DependencyService.Get<IDependencyUtils>().GetHeight2(mMandatoryCheckbox.Label, labelWidthOffsetLeft);
			heightMandatory = Math.Max(heightMandatory, 20);

			// 任意機能の同意チェックボックス
			var heightOptionals = new double[mOptionalCheckboxes.Count];
			for (var i = 0; i < mOptionalCheckboxes.Count; ++i)
			{
				var height = DependencyService.Get<IDependencyUtils>().GetHeight2(mOptionalCheckboxes[i].Label, labelWidthOffsetLeft);
				heightOptionals[i] = Math.Max(height, 20);
			}

			// 下から積んでく
			var y = buttonLayoutBounds.Top - 10;
			// 任意機能の同意チェックボックス
			for (var i = mOptionalCheckboxes.Count - 1; i >= 0; --i)
			{
				var height = heightOptionals[i];
				// Rows are stacked upward from 10 above the button, with a 20 gap above each row.
				// With optional heights of 30, y goes from 525 to 475 and then to 425.
				y -= 20 + height;
				var bounds = new Rectangle(maxLabelWidthOffsetLeft, y, theOtherCheckboxWidth - 15, height);
				AbsoluteLayout.SetLayoutBounds(mOptionalCheckboxes[i], bounds);
			}
			// 必須機能の同意チェックボックス
			y -= 20 + heightMandatory;
			var mandatoryBounds = new Rectangle(maxLabelWidthOffsetLeft, y, theOtherCheckboxWidth - 15, heightMandatory);
			AbsoluteLayout.SetLayoutBounds(mMandatoryCheckbox, mandatoryBounds);
			// 「同意する」のセパレータ
			y -= 20;
			var layoutSepBounds = new Rectangle(maxLabelWidthOffsetLeft, y, size.Width - maxLabelWidthOffsetLeft, 0.5);
			AbsoluteLayout.SetLayoutBounds(mAgreeAllSeparator, layoutSepBounds);
			// 「同意する」チェックボックス
			y -= (layoutSepBounds.Height + 15 + heightAgreeAll);
			var layoutAllBounds = new Rectangle(15, y, size.Width - 30, heightAgreeAll);
			AbsoluteLayout.SetLayoutBounds(mAgreeAllCheckbox, layoutAllBounds);
			// WebViewのセパレータ
			y -= 15;
			var webBottomSepBounds = new Rectangle(0, y, size.Width, 0.5);
			AbsoluteLayout.SetLayoutBounds(mWebViewSeparator, webBottomSepBounds);
			// Webビューの背景ビュー
			var boundsWebBase = new Rectangle(0, 0, size.Width, y);
			AbsoluteLayout.SetLayoutBounds(mWebViewBase, boundsWebBase);
			// Webビュー
			var boundsWeb = new Rectangle(boundsWebBase.Left, boundsWebBase.Top, boundsWebBase.Width, boundsWebBase.Height);
			AbsoluteLayout.SetLayoutBounds(mWebView, boundsWeb);
		}

		protected override void OnAppearingFinished()
		{
			// mAppearedTime is recorded here because the Android branch of UpdateViewVisibilities
			// ignores scroll events in the first 700 ms after this point.
			base.OnAppearingFinished();

			// アイテム同意ページを開いた時間。ユーザの操作とシステムスクロールを区別するため。
			mAppearedTime = DateTime.Now;

			// Webビューがスクロール済みなら表示を切り替える
			if (mWebView.ScrollPosition.Y >= 1)
			{
				// If the web view is already scrolled, the page is unlocked at once. Otherwise
				// SetOkButtonEnabled(false) shows the cover label; a button still in Disabled is
				// left unchanged.
				UpdateViewVisibilities();
			}
			else
			{
				// 同意ボタンを無効にする
				SetOkButtonEnabled(false);
			}

			// アドビ解析：プライバシー条項ページ
			var mobile = AdobeMobileAnalytics.Instance;
			// This records a page view with AdobeMobileAnalytics.
			mobile.TrackState(AdobeTrackState.GlobalIntro, null);
		}

		/// <summary>
		/// 無効状態の任意同意ボタンのタップレコグナイザがクリックされた時
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベントパラメータ</param>
		async void TapRecognizer_Tapped(object sender, EventArgs e)
		{
			// The first optional checkbox's IsEnabled serves as the "already unlocked" flag. With
			// no optional checkboxes, the page counts as locked.
			var checkboxActivated = false;
			if (mOptionalCheckboxes.Count > 0)
			{
				checkboxActivated = mOptionalCheckboxes[0].IsEnabled;
			}

			if (!checkboxActivated)
			{
				// Taps are counted only while the page is locked. Taps 1–4 do nothing; the 5th
				// shows the alert. The count resets to 0 whether OK or Cancel is chosen, so the
				// next alert needs five more taps.
				++mTapCount;
				if (mTapCount >= 5)
				{
					var result = await DisplayAlert(null, AppResources.please_check_the_full_text, AppResources.ok, AppResources.cancel);
					if (result)
					{
						// Ready comes first, and EnableCheckbox then promotes the button to
						// Enabled if the mandatory box is checked.
						mOkButton.CurrentState = PrivacyAgreeButton.State.Ready;
						EnableCheckbox();
					}
					mTapCount = 0;
				}
			}
		}

		/// <summary>
		/// 「同意してプライバシー条項を受け入れた」ボタンがクリックされた時
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベントパラメータ</param>
		void MOkButton_Clicked(object sender, EventArgs e)
		{
			// プライバシー条項の同意問い合わせ終了マークを入力
			var param = AppModel.PrivacySetting;
			// Marks the question as answered, whatever the chosen values.
			param.IsAnswered = true;

			// 必須機能の同意状態
			param.Mandatory = mMandatoryCheckbox.IsChecked;

			// 任意機能の同意状態
			param.OptionGoogleAnalytics = mOptionalCheckboxes[0].IsChecked;
			// Index 1 is written to OptionAdobeAnalytics, which matches the mapping used in the
			// constructor.
			param.OptionAdobeAnalytics = mOptionalCheckboxes[1].IsChecked;

			// 保存後にイベントを出す
			App.Model.WritePrivacySetting(param, success =>
			{
				// AgreementFinished is raised inside the save callback, whatever the value of
				// success is.
				AgreementFinished();
			});

			// アドビ解析：プライバシー条項の確認
			var mobile = AdobeMobileAnalytics.Instance;
			// The analytics fields are filled as follows: Analytics comes from the mandatory box,
			// Marketing from optional [0] and LocationInfo from optional [1].
			var interactionEvent = new PrivactNotice()
			{
				Analytics = mMandatoryCheckbox.IsChecked,
				Marketing = mOptionalCheckboxes[0].IsChecked,
				LocationInfo = mOptionalCheckboxes[1].IsChecked
			};
			// This event is sent right away, without waiting for WritePrivacySetting to finish.
			mobile.ActionConfirmPrivacyNotice(interactionEvent);
		}

		/// <summary>
		/// 「同意する」チェックボックスがクリックされた時
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベントパラメータ</param>
		void MAgreeAllCheckbox_Tapped(object sender, EventArgs e)
		{
			// The value of "agree all" is copied onto the mandatory checkbox and every optional
			// one.
			var isChecked = mAgreeAllCheckbox.IsChecked;

			// すべてのチェックボックスにまとめて適用する
			mMandatoryCheckbox.IsChecked = isChecked;
			foreach (var checkbox in mOptionalCheckboxes)
			{
				checkbox.IsChecked = isChecked;
			}

			// Only the mandatory box decides whether the button is enabled; the optional boxes
			// never affect it.
			SetOkButtonEnabled(mMandatoryCheckbox.IsChecked);
		}

		/// <summary>
		/// いずれかのチェックボックスがクリックされた時
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベントパラメータ</param>
		void MCheckbox_Tapped(object sender, EventArgs e)
		{
			// 「同意する」チェックボックス
			var hasChecked = mMandatoryCheckbox.IsChecked;
			// "Agree all" ends up checked only if the mandatory box and every optional box are
			// checked. The loop stops at the first unchecked box it finds.
			if (hasChecked)
			{
				foreach (var checkbox in mOptionalCheckboxes)
				{
					if (!checkbox.IsChecked)
					{
						hasChecked = false;
						break;
					}
				}
			}

			mAgreeAllCheckbox.IsChecked = hasChecked;

			SetOkButtonEnabled(mMandatoryCheckbox.IsChecked);
		}

		/// <summary>
		/// Webビューがスクロールした時
		/// </summary>
		/// <param name="scrollPosition">スクロール位置</param>
		void MWebView_Scrolled(Point scrollPosition)
		{
			// The position argument is not used; UpdateViewVisibilities reads
			// mWebView.ScrollPosition itself.
			UpdateViewVisibilities();
		}

		/// <summary>
		/// URLが外部に開けるスキームなのかを判定する。
		/// </summary>
		internal static bool IsExternalUrlScheme(string url)
		{
			// URLが外部に開けるスキームなのか
			if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			else if (url.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			// Any other scheme, such as "file:" or "about:", returns false.
			return false;
		}

		/// <summary>
		/// Webビューのナビゲーションがリクエストされた時
		/// </summary>
		/// <param name="sender">イベント送信者</param>
		/// <param name="e">イベントパラメータ</param>
		void MWebView_Navigating(object sender, WebNavigatingEventArgs e)
		{
			// HTML ソースの場合ナビゲーションを許可する
			if (e.Source is HtmlWebViewSource)
			{
				// The page's own HTML source is allowed to load in place.
				e.Cancel = false;
			}
			// URLが外部に開けるスキームなら、システムに開かせる
			else if (IsExternalUrlScheme(e.Url))
			{
				// External links are handed to the system, and the navigation inside the web view
				// is cancelled. Other URLs leave e.Cancel as it is.
				Device.OpenUri(new System.Uri(e.Url));
				e.Cancel = true;
			}
		}

		/// <summary>
		/// 表示の切り替えを行う
		/// </summary>
		void UpdateViewVisibilities()
		{
			// 下部までスクロールしたかを判定
			if (mWebView.ScrollPosition.Y >= 1)
			{
				// Any scroll of at least 1 unit counts as reading. A pending Android timer is
				// stopped so that it does not show its alert as well.
				if (mScrollTimer != null)
				{
					mScrollTimer.Stop();
				}
				// 「プライバシー条項の確認」ボタンを有効にする
				mOkButton.CurrentState = PrivacyAgreeButton.State.Ready;

				// 任意項目の同意チェックボックス
				EnableCheckbox();
			}
			// Android ではシステムによるスクロールを除外する
			else if (Device.RuntimePlatform == Device.Android)
			{
				// This branch runs only while Y is below 1 and the page is Appeared. Events within
				// 700 ms of appearing are treated as system scrolls and ignored.
				if (State == PageState.Appeared)
				{
					var timeSpan = DateTime.Now - mAppearedTime;
					if (timeSpan.TotalMilliseconds > 700)
					{
						// Each event updates this time. A single timer polls every 100 ms and
						// fires once 200 ms pass without a new event. Example: events at 800, 850
						// and 900 ms give a first firing tick after 1100 ms.
						mLastScrollEventTime = DateTime.Now;

						if (mScrollTimer == null)
						{
							// The field is cleared only in Dispose, so at most one timer is
							// created for the page.
							mScrollTimer = new Timer();
							mScrollTimer.Start(new TimeSpan(0, 0, 0, 0, 100), async () =>
							{
								timeSpan = DateTime.Now - mLastScrollEventTime;

								// 最後のスクロールイベントから一定時間経過したら、スクロールが止まったとみなす
								if (timeSpan.TotalMilliseconds > 200)
								{
									// The timer is stopped before the alert is awaited, so later
									// ticks do not show it again.
									mScrollTimer.Stop();

									// 全文確認のアラートを表示
									await DisplayAlert(null, AppResources.please_check_the_full_text, AppResources.ok, " ");

									// 「プライバシー条項の確認」ボタンを有効にする
									mOkButton.CurrentState = PrivacyAgreeButton.State.Ready;

									// 任意項目の同意チェックボックス
									EnableCheckbox();
								}
							});
						}
					}
				}
			}
		}

		/// <summary>
		/// 任意項目の同意チェックボックスを有効にする
		/// </summary>
		void EnableCheckbox()
		{
			// The same first-optional check as in TapRecognizer_Tapped, so the unlock block runs
			// only once.
			bool checkboxActivated = false;
			if (mOptionalCheckboxes.Count > 0)
			{
				checkboxActivated = mOptionalCheckboxes[0].IsEnabled;
			}

			// チェックボックスを未有効化の場合、有効状態にする
			if (!checkboxActivated)
			{
				// 修正時、対応できるチェックボックスのみ有効にする
				mAgreeAllCheckbox.Opacity = IsMandatoryEditable ? 1.0 : 0.5;
				// When editing is not allowed, "agree all" and the mandatory box stay disabled at
				// 0.5 opacity but keep the checked state they were given in the constructor.
				mAgreeAllCheckbox.IsEnabled = IsMandatoryEditable;
				mMandatoryCheckbox.Opacity = IsMandatoryEditable ? 1.0 : 0.5;
				mMandatoryCheckbox.IsEnabled = IsMandatoryEditable;
				foreach (var checkbox in mOptionalCheckboxes)
				{
					checkbox.Opacity = 1.0;
					checkbox.IsEnabled = true;
				}
			}

			// 同意ボタンのラベルを切り替え
			mOkButton.Text = AppResources.ok;
			// The button's text changes on every call. Example: a page that is not editable and
			// has Mandatory stored as true goes straight to Enabled.
			SetOkButtonEnabled(mMandatoryCheckbox.IsChecked);
		}

		/// <summary>
		/// 同意ボタンの有効状態と、全文を読む促しへ誘導するためのタップカバーの制御をする。
		/// </summary>
		/// <param name="enabled">同意ボタンを有効にするかどうか。</param>
		void SetOkButtonEnabled(bool enabled)
		{
			// Enabling hides both the cover and the cover label and sets Enabled. Disabling always
			// shows the cover label but brings back the cover only when demoting from Enabled.
			if (enabled)
			{
				if (mOkButton.CurrentState != PrivacyAgreeButton.State.Enabled)
				{
					mOkButtonCover.IsVisible = false;
					mOkButton.CurrentState = PrivacyAgreeButton.State.Enabled;
				}

				if (mOkButtonCoverLabel.IsVisible)
				{
					mOkButtonCoverLabel.IsVisible = false;
				}
			}
			else
			{
				if (mOkButton.CurrentState == PrivacyAgreeButton.State.Enabled)
				{
					// Only an Enabled button is demoted, and it goes to Ready; a Disabled button
					// stays Disabled.
					mOkButtonCover.IsVisible = true;
					mOkButton.CurrentState = PrivacyAgreeButton.State.Ready;
				}

				if (!mOkButtonCoverLabel.IsVisible)
				{
					mOkButtonCoverLabel.IsVisible = true;
				}
			}
		}

		/// <summary>
		/// HTML ソースを取得する
		/// </summary>
		/// <returns>HTML ソース</returns>
		static string GetHtml()
		{
			// 端末環境に応じた言語 ID を取得する
			var cultureName = System.Globalization.CultureInfo.CurrentUICulture.Name;

			// HTML ソース取得
			return DependencyService.Get<IDependencyUtils>().GetPrivacyNoticeHtml(cultureName);
		}
	}
}
