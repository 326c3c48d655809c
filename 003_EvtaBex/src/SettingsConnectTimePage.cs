/*
 * Lets the user pick one of three connect-time values (3, 5 or 10) for the connected watch and
 * writes the choice back over BLE. OnAppearingStarted builds a description, a three-option radio
 * group and a send button. OnAppearingFinished then reads the BLESetting characteristic, and
 * Watch_OnUpdatedResponse keeps the decoded data and preselects the current value. The send button
 * appears only while the selection differs from the stored value; clicking it writes the data, and
 * Watch_OnWriteResponse hides the button, records the value on success and shows the result alert.
 * The disappearing overrides detach both watch handlers, remove any overlay and clear Content, so
 * the next appearance rebuilds the page.
 */
using System;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using SyraZo;
using static SyraZo.WatchConstants;
using AdobeAnalytics;

namespace EvtaBex
{
    internal class SettingsConnectTimePage : GarrezoAppPage
    {
        /// <summary>
        /// Both response handlers return early when an event's Target differs from this, so
        /// responses for other characteristics leave the page untouched.
        /// </summary>
        private const GattTarget SETTING_TYPE = GattTarget.BLESetting;

        /// <summary>
        /// Parallel to CONNECT_TIME_CAPTIONS and RADIOGROUP_INDEXES: entry i of each array
        /// describes the same option, so all three must keep the same length and order.
        /// </summary>
        private readonly uint[] CONNECT_TIME_VALUES = new uint[] { 3, 5, 10 };
        private readonly string[] CONNECT_TIME_CAPTIONS = new string[]
        {
            Resx.AppResources.three_min, Resx.AppResources.five_min, Resx.AppResources.ten_min
        };
        /// <summary>
        /// Positions of the three checkbox containers inside mRadioGroup.Children, where separators
        /// fill positions 0, 2, 4 and 6. For example, SelectRadioIndex 3 is at position 1 here,
        /// which gives 5 from CONNECT_TIME_VALUES. Adding or removing a child of the group shifts
        /// these positions.
        /// </summary>
        private readonly int[] RADIOGROUP_INDEXES = new int[] { 1, 3, 5 };

        /// <summary>
        /// Value last read from, or successfully written to, the watch; the send button is shown
        /// only while mChangeConnTime differs from it.
        /// </summary>
        private uint mSelectConnTime;
        /// <summary>
        /// Value of the option currently selected, copied into mBLEData.ConnectingPeriod when the
        /// send button is clicked.
        /// </summary>
        private uint mChangeConnTime;

        private SyraZo.ConnectingWatch mWatch;
        /// <summary>
        /// Decoded settings from the last successful read; a write sends this whole object back
        /// with only ConnectingPeriod assigned here.
        /// </summary>
        private WatchSettingForBLEData mBLEData;
        private DordarioRadioGroupContainer mRadioGroup;
        private DordarioButton mSendWatchButton;
        private LoadingOverlay mLoadingOverlay;
        /// <summary>
        /// Stays false until a read succeeds, so selections made before then are ignored and the
        /// send button cannot appear while mBLEData is unset. Any selection raised by
        /// InitRadioButton is ignored too, because the flag is set after that call.
        /// </summary>
        private bool mAnimFlag = false;
        /// <summary>
        /// Tracks whether the send button is shown, so the show and hide animations run only when
        /// that state really changes.
        /// </summary>
        private bool mSettingButtonVisible = false;

        protected override string ScreenNameForAnalytics => Resx.ScreenNameResources.set_the_time_for_connecting;

        public SettingsConnectTimePage()
        {
            Title = Resx.AppResources.set_the_time_for_connecting;
            StatusBarBackgroundVisible = true;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            var theme = App.Model.AppTheme();

            // Without a connection the method returns before building any content, and mWatch
            // keeps whatever value it had; OnAppearingFinished then goes home only if mWatch is
            // null.
            if (App.Model.IsConnected)
            {
                mWatch = BLEManager.Instance.ConnectingWatch;
            }
            else
            {
                return;
            }

            // Description
            var descriptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Description",
                LineSpacingExtra = 3,
                Style = SettingsStyle.DescriptionTextStyle(),
                Text = Resx.AppResources.automatically_disconnects_if,
                Margin = new Thickness(15, 45, 15, 30),
                TextColor = theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT)
            };
            AbsoluteLayout.SetLayoutFlags(descriptionLabel, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(descriptionLabel, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Radio group
            var image1 = new DordarioImage
            {
                Style = SettingsStyle.SettingRadioImageStyle()
            };
            // Proportional position (1, 0.5) puts each check image against the right edge, centred
            // vertically; the captions use (0, 0.5) for the left edge.
            AbsoluteLayout.SetLayoutBounds(image1, new Rectangle(1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(image1, AbsoluteLayoutFlags.PositionProportional);

            var typeCaption1 = new DordarioLabel
            {
                AutomationId = "ATLabel_Radio1",
                Style = SettingsStyle.SettingRadioLabelStyle(),
                Text = CONNECT_TIME_CAPTIONS[0]
            };
            AbsoluteLayout.SetLayoutBounds(typeCaption1, new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(typeCaption1, AbsoluteLayoutFlags.PositionProportional);

            var image2 = new DordarioImage
            {
                Style = SettingsStyle.SettingRadioImageStyle()
            };
            AbsoluteLayout.SetLayoutBounds(image2, new Rectangle(1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(image2, AbsoluteLayoutFlags.PositionProportional);

            var typeCaption2 = new DordarioLabel
            {
                AutomationId = "ATLabel_Radio2",
                Style = SettingsStyle.SettingRadioLabelStyle(),
                Text = CONNECT_TIME_CAPTIONS[1]
            };
            AbsoluteLayout.SetLayoutBounds(typeCaption2, new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(typeCaption2, AbsoluteLayoutFlags.PositionProportional);

            var image3 = new DordarioImage
            {
                Style = SettingsStyle.SettingRadioImageStyle()
            };
            AbsoluteLayout.SetLayoutBounds(image3, new Rectangle(1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(image3, AbsoluteLayoutFlags.PositionProportional);

            var typeCaption3 = new DordarioLabel
            {
                AutomationId = "ATLabel_Radio3",
                Style = SettingsStyle.SettingRadioLabelStyle(),
                Text = CONNECT_TIME_CAPTIONS[2]
            };
            AbsoluteLayout.SetLayoutBounds(typeCaption3, new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(typeCaption3, AbsoluteLayoutFlags.PositionProportional);

            mRadioGroup = new DordarioRadioGroupContainer
            {
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 0, 0, 0),
                Spacing = 0
            };
            // Separators alternate with the checkbox containers, and this order fixes the child
            // positions listed in RADIOGROUP_INDEXES.
            mRadioGroup.Children.Add(new DordarioSeparator());
            mRadioGroup.Children.Add(new DordarioCheckboxContainer()
            {
                AutomationId = "ATCheckbox_Radio1",
                Style = SettingsStyle.SettingRadioContainerStyle(theme),
                CheckedSource = "cmn_cell_check",
                UncheckedSource = "sheen_radiobutton_sh1",
                CheckboxImage = image1,
                Children =
                {
                    image1,
                    typeCaption1
                }
            });
            mRadioGroup.Children.Add(new DordarioSeparator
            {
                Style = SettingsStyle.SettingLineSeparatorStyle()
            });
            mRadioGroup.Children.Add(new DordarioCheckboxContainer()
            {
                AutomationId = "ATCheckbox_Radio2",
                Style = SettingsStyle.SettingRadioContainerStyle(theme),
                CheckedSource = "cmn_cell_check",
                UncheckedSource = "sheen_radiobutton_sh1",
                CheckboxImage = image2,
                Children =
                {
                    image2,
                    typeCaption2
                }
            });
            mRadioGroup.Children.Add(new DordarioSeparator
            {
                Style = SettingsStyle.SettingLineSeparatorStyle()
            });
            mRadioGroup.Children.Add(new DordarioCheckboxContainer()
            {
                AutomationId = "ATCheckbox_Radio3",
                Style = SettingsStyle.SettingRadioContainerStyle(theme),
                CheckedSource = "cmn_cell_check",
                UncheckedSource = "sheen_radiobutton_sh1",
                CheckboxImage = image3,
                Children =
                {
                    image3,
                    typeCaption3
                }
            });
            mRadioGroup.Children.Add(new DordarioSeparator());

            // Width proportion 1 stretches the group across the full layout width, and its height
            // follows its content.
            AbsoluteLayout.SetLayoutFlags(mRadioGroup, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mRadioGroup, new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize));

            // ラジオボタン選択時
            mRadioGroup.OnSelected += (s, e) =>
                {
                    // The handler uses mSendWatchButton, which is assigned further down. That
                    // works because the flag stays false until a read succeeds, and by then the
                    // button exists.
                    if (!mAnimFlag)
                    {
                        return;
                    }

                    var selectRadioIndex = mRadioGroup.SelectRadioIndex;
                    // Example: choosing the third option gives index 5, IndexOf returns 2, and
                    // mChangeConnTime becomes 10. If that equals mSelectConnTime, the button is
                    // hidden again.
                    mChangeConnTime = CONNECT_TIME_VALUES[Array.IndexOf(RADIOGROUP_INDEXES, selectRadioIndex)];

                    if (mSelectConnTime != mChangeConnTime)
                    {
                        // 変更したら決定ボタン表示
                        if (!mSettingButtonVisible)
                        {
                            ShowSettingButtonAnimation(mSendWatchButton);
                            mSettingButtonVisible = true;
                        }
                    }
                    else
                    {
                        // 同一のラジオボタンを選択したら決定ボタンを非表示
                        if (mSettingButtonVisible)
                        {
                            HideSettingButtonAnimation(mSendWatchButton);
                            mSettingButtonVisible = false;
                        }
                    }
                };

            // 決定ボタン
            mSendWatchButton = new DordarioButton
            {
                AutomationId = "ATButton_Send",
                Style = SettingsStyle.SettingButtonStyle(),
                Text = Resx.AppResources.send_setting_to_watch,
                FontSize = 14,
                Source = theme.GetImageString(AppTheme.IMAGE_SEND_WATCH),
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH),
            };
            AbsoluteLayout.SetLayoutFlags(mSendWatchButton, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            // Bounds (0, 1, 1, auto) anchor the button to the bottom edge at full width, above the
            // stacked content.
            AbsoluteLayout.SetLayoutBounds(mSendWatchButton, new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize));
            mSendWatchButton.Clicked += (s, e) =>
            {
                // Kept in the field so Watch_OnWriteResponse can hide this overlay once the write
                // completes.
                mLoadingOverlay = new LoadingOverlay();
                Navigation.ShowOverlay(mLoadingOverlay);

                mBLEData.ConnectingPeriod = mChangeConnTime;

                // Attached on every click. It is detached only inside the overlay hide callback in
                // Watch_OnWriteResponse, or in OnDisappearingStarted.
                mWatch.OnWriteResponse += Watch_OnWriteResponse;
                mWatch.WriteCharacteristic(mBLEData);

                var analytics = AdobeMobileAnalytics.Instance;
                // Marks the start of the BLE exchange; Watch_OnWriteResponse records its success
                // or failure.
                analytics.ActionStartBLECommunication(mWatch.ModelName, ReasonOfConnection.RequestSomething);
            };

            Content = new AbsoluteLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        // No layout bounds are set on this stack, so its width comes from this
                        // request, taken from the navigation content area.
                        WidthRequest = App.Model.Navigation.ContentsArea.Width,
                        Spacing = 0,
                        Children =
                        {
                            descriptionLabel,
                            mRadioGroup
                        }
                    },
                    mSendWatchButton
                }
            };
        }

        protected override void OnAppearingFinished()
        {
            base.OnAppearingFinished();

            if (!App.Model.IsConnected)
            {
                if (mWatch == null)
                {
                    App.Model.BackToHomePage();
                }
                return;
            }

            // 遷移時間調整のためにローディング表示
            mLoadingOverlay = new LoadingOverlay();
            Navigation.ShowOverlay(mLoadingOverlay);

            // Attached before the read so the response is not missed. It stays attached after the
            // first response and is removed in OnDisappearingStarted.
            mWatch.OnUpdatedResponse += Watch_OnUpdatedResponse;
            mWatch.ReadCharacteristic(SETTING_TYPE);
        }

        private async void Watch_OnUpdatedResponse(object sender, UpdatedResponseEventArgs e)
        {
            if (e.Target != SETTING_TYPE)
            {
                return;
            }

            if (e.Result == GattResult.Success)
            {
                mBLEData = new WatchSettingForBLEData(e.Value);
                mSelectConnTime = mBLEData.ConnectingPeriod;
                // A period outside the list, e.g. 7, falls back to 3 so that one option is always
                // preselected. mSelectConnTime then holds 3 while the watch holds 7, so picking
                // the first option shows no send button.
                if (Array.IndexOf(CONNECT_TIME_VALUES, mSelectConnTime) == -1)
                {
                    mSelectConnTime = CONNECT_TIME_VALUES[0];
                }
                mRadioGroup.InitRadioButton(RADIOGROUP_INDEXES[Array.IndexOf(CONNECT_TIME_VALUES, mSelectConnTime)]);
                // Set after InitRadioButton so the initial selection does not count as a user
                // change; the button starts hidden.
                mAnimFlag = true;
                mSettingButtonVisible = false;
            }

            // The overlay is removed whether or not the read succeeded; the alert then reports the
            // result.
            if (mLoadingOverlay != null)
            {
                Navigation.HideOverlay(mLoadingOverlay);
                mLoadingOverlay = null;
            }

            // The alert's returned value decides whether the page stays; false sends the user back
            // to the home page.
            var foundWatch = await DisplayReadResponseAlert(e.Result);
            if (!foundWatch)
            {
                App.Model.BackToHomePage();
            }
        }

        private void Watch_OnWriteResponse(object sender, WriteResponseEventArgs e)
        {
            if (e.Target != SETTING_TYPE)
            {
                return;
            }

            // 送信で必ず非表示
            if (mSettingButtonVisible)
            {
                HideSettingButtonAnimation(mSendWatchButton);
                mSettingButtonVisible = false;
            }

            var isSuccess = false;
            if (e.Result == GattResult.Success)
            {
                // Storing the sent value means that selecting the same option again later keeps
                // the button hidden. On failure the old value stays, so the next differing
                // selection shows the button again.
                mSelectConnTime = mBLEData.ConnectingPeriod;
                isSuccess = true;
            }

            var analytics = AdobeMobileAnalytics.Instance;
            if (e.Result == GattResult.Success)
            {
                analytics.ActionSuccessBLECommunication();
                analytics.TrackState(AdobeTrackState.Configuration);
            }
            else
            {
                analytics.ActionFailedBLECommunication();
            }

            if (mLoadingOverlay != null)
            {
                // Detaching the handler and showing the result alert wait until the overlay has
                // finished hiding; isSuccess is passed along to RequestHide.
                mLoadingOverlay.RequestHide(async () =>
                {
                    if (mWatch != null)
                    {
                        mWatch.OnWriteResponse -= Watch_OnWriteResponse;
                    }
                    Navigation.HideOverlay(mLoadingOverlay);
                    mLoadingOverlay = null;

                    await DisplayWriteResponseAlert(e.Result);
                }, isSuccess);
            }
        }

        protected override void OnDisappearingStarted()
        {
            // Detaches both handlers before the base call, so watch responses arriving after this
            // point no longer reach the page.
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

            base.OnDisappearingStarted();
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            // Clearing the flag and Content means the next OnAppearingStarted builds fresh
            // controls, and no selection counts until a new read succeeds.
            mAnimFlag = false;
            Content = null;
        }
    }
}
