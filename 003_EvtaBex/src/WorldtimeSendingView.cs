/*
 * Plays a two-stage overlay animation over a world-time map, moving from a source city's time to a
 * destination city's time. The constructor builds the overlay with every animated element hidden.
 * StartView runs the sending stage: the cover image fades into the live map, and the date, clock,
 * wave and "please wait" text fade in. The end of that stage and a call to FinishView meet through
 * a shared flag, so whichever happens second starts FinishAnimation. That completion stage pans
 * the map to the destination, moves the pointer, rolls the clock forward, shows the "was set"
 * message and check mark, then calls the caller's finish action.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
    internal class WorldtimeSendingView : ContentView, IDisposable
    {
        /// <summary>
        /// Full length in milliseconds of the sending stage before StartView shortens it by the
        /// start offset.
        /// </summary>
        private const UInt32 ANIM_SENDING_MAX_TIME = 4300;
        /// <summary>
        /// Full length in milliseconds of the completion stage; the fixed start times in
        /// FinishAnimation are measured against it.
        /// </summary>
        private const UInt32 ANIM_COMPLETE_MAX_TIME = 6400;
        /// <summary>
        /// Pixel size of the map pointer image; LayoutMapPoint subtracts half of it to centre the
        /// image on a coordinate.
        /// </summary>
        private const Int32 MAP_SELECT_WIDTH = 72;
        private const Int32 MAP_SELECT_HEIGHT = 72;

        private readonly DordarioContentPage mOwner;
        private readonly City mFromCity;
        private readonly bool mIsFromPointerVisible;
        private readonly City mToCity;
        private readonly IDependencyUtils mUtil = DependencyService.Get<IDependencyUtils>();
        private readonly LocationManager mLocationManager = LocationManager.Instance;
        /// <summary>
        /// Supplied by FinishView and invoked once the completion stage ends.
        /// </summary>
        private Action mFinishAction;
        /// <summary>
        /// Handshake flag between the end of the sending stage and FinishView: the first of the two
        /// sets it, and the second sees it set and starts FinishAnimation.
        /// </summary>
        private Boolean mWaitFinishAnimation;

        private View mMapImage;

        private DordarioDateView mDateView;
        private DordarioDigitalClockView mClockView;
        private DordarioLabel mSendingMessageLabel;
        private DordarioLabel mSentMessageLabel;
        private AnimWaveView mWaveView;
        private AnimCheckView mCheckView;
        private Layout mDateTimeLayout;
        private DordarioImage mMapPoint;
        private DordarioLabel mMapPointLabel;
        private BoxView mBlackView;

        /// <summary>
        /// Point.Zero marks "not yet computed"; the first tick of the map fade fills it in, because
        /// the map view's width and last moved coordinate are only available once StartView has
        /// run.
        /// </summary>
        private Point mFromCityCoord = Point.Zero;
        private Point mToCityCoord;
        public Boolean IsSendingAnimationFinished { get; private set; }
        private IWorldtimeMapView mMapView;
        private float mVerticalOffset;
        private bool mIsChina;

        /// <summary>
        /// Only stores its arguments and builds the views; nothing animates until StartView is
        /// called.
        /// </summary>
        public WorldtimeSendingView(DordarioContentPage owner, View mapCoverView, City fromCity, Boolean isFromPointerVisible, City toCity, bool isChina)
        {
            mOwner = owner;
            mFromCity = fromCity;
            mIsFromPointerVisible = isFromPointerVisible;
            mToCity = toCity;

            this.mMapImage = mapCoverView;
            this.mIsChina = isChina;

            Content = MakeSendView();

            // Shows the source city's current date and time before any animation runs; the
            // completion stage later rolls these views forward to the destination time.
            var cityTime = mFromCity.CityTimeInfo.DateTime;
            mDateView.Update(cityTime);
            mClockView.Update(cityTime);

            // Every element that later fades in starts fully transparent, and the sending label
            // starts 10 units higher so it can slide down into place.
            mWaveView.Opacity = 0;
            mSendingMessageLabel.Opacity = 0;
            mSendingMessageLabel.TranslationY = -10;
            mSentMessageLabel.Opacity = 0;
            mDateTimeLayout.Opacity = 0;
            mMapPoint.Opacity = 0;
            mMapPointLabel.Opacity = 0;
            mBlackView.Opacity = 0;
        }

        /// <summary>
        /// Stops the wave animation if it is still running and drops the view references. After the
        /// completion stage mWaveView is already null, so the check skips it.
        /// </summary>
        public void Dispose()
        {
            if (mWaveView != null)
            {
                mWaveView.AbortAnimation();
            }
            mMapImage = null;
            mMapView = null;
        }

        /// <summary>
        /// posToCityCoord is where the pointer goes in the completion stage; mapView and
        /// verticalOffset are kept for the pan in FinishAnimation.
        /// </summary>
        public void StartView(Int64 startOffset, IWorldtimeMapView mapView, Point posToCityCoord, float verticalOffset)
        {
            mToCityCoord = posToCityCoord;
            IsSendingAnimationFinished = false;
            mMapView = mapView;
            mVerticalOffset = verticalOffset;

            // The offset is capped at 1000 and shortens both the total length and each start time.
            // For example, startOffset 400 gives a total of 3900, the map fade starting at 600 and
            // the info fade at 1400. A cap of 1000 keeps the map fade's start at zero or later.
            var offset = Math.Min(startOffset, 1000);
            var time = (UInt32)(ANIM_SENDING_MAX_TIME - offset);

            mWaveView.StartAnimation();
            var anim = new Animation();

            var mapViewView = mMapView as View;

            // Each tick cross-fades from the cover image to the live map and darkens the black
            // overlay to at most 30% opacity.
            Action<double> animStateMap = (double v) =>
            {
                if (mFromCityCoord == Point.Zero)
                {
                    // With no visible source pointer, or a source city numbered 0, the pointer
                    // sits at the horizontal centre of the map, 120 units from the top. Otherwise
                    // it follows the coordinate the map last moved to.
                    if (!mIsFromPointerVisible || mFromCity.CityNo == 0)
                    {
                        mFromCityCoord = new Point(mapViewView.Width / 2, 120);
                        LayoutMapPoint(mFromCityCoord);
                    }
                    else
                    {
                        mFromCityCoord = mMapView.LastMovedCoord;
                        LayoutMapPoint(mFromCityCoord);
                    }
                }

                mBlackView.Opacity = v * 0.3;
                mMapImage.Opacity = 1 - v;
                mapViewView.Opacity = v;
            };
            AnimUtils.AddAnimation(anim, (v) => animStateMap(v), time, 1000 - offset, 600, 0, 1, Easing.Linear);

            // Fades in the date and clock, the wave and the waiting text together; the pointer and
            // its label join only when the source pointer is visible.
            Action<double> animStateSendingInfo = (double v) =>
            {
                mDateTimeLayout.Opacity = v;
                if (mIsFromPointerVisible)
                {
                    mMapPoint.Opacity = v;
                    mMapPointLabel.Opacity = v;
                }
                mWaveView.Opacity = v;
                mSendingMessageLabel.Opacity = v;
            };
            AnimUtils.AddAnimation(anim, (v) => animStateSendingInfo(v), time, 1800 - offset, 300, 0, 1, Easing.Linear);

            Action<double> animMove = (double v) =>
            {
                mSendingMessageLabel.TranslationY = v;
            };
            // Slides the waiting text from -10 to 0 during the same window as its fade, with
            // ease-out.
            AnimUtils.AddAnimation(anim, (v) => animMove(v), time, 1800 - offset, 300, -10, 0, Easing.CubicOut);


            // Runs when the sending stage ends. If FinishView was already called, the completion
            // stage starts at once; otherwise the flag is set so FinishView will start it.
            Action complete = () =>
            {
                IsSendingAnimationFinished = true;
                if (mWaitFinishAnimation)
                {
                    FinishAnimation();   //　遅延中だったらすぐ開始。
                }
                else
                {
                    mWaitFinishAnimation = true;    //　終わるまで待つ
                }
            };

            mOwner.StartAnimation(anim, time, null, complete, 20);

        }
        /// <summary>
        /// Can be called before or after the sending stage ends; either way the completion stage
        /// runs exactly once both have happened.
        /// </summary>
        public void FinishView(Action finish)
        {
            mFinishAction = finish;

            if (mWaitFinishAnimation)
            {
                FinishAnimation();   //　遅延中だったらすぐ開始。
            }
            else
            {
                mWaitFinishAnimation = true;    //　終わるまで待つ
            }
        }

        private void FinishAnimation()
        {
            // If the owning page is no longer running, nothing animates and mFinishAction is never
            // called.
            if (mOwner.State != DordarioContentPage.PageState.RUNNING)
            {
                return;
            }
            var anim = new Animation();

            var mapAnimStarted = false;

            // Fades the wave and waiting text out over the first 1000 ms. The first tick also
            // starts a 1300 ms map pan to the destination on a clone of the city with DST set to
            // Auto. City number 0 pans to latitude 50, longitude -11 with no vertical offset.
            Action<double> animStateWaveView = (double v) =>
            {
                if (!mapAnimStarted)
                {
                    mapAnimStarted = true;

                    var city = mToCity.Clone;
                    city.DstSetting = CityConstants.DstSetting.Auto;

                    double latitude;
                    double longitude;
                    float verticalOffset;

                    if (city.CityNo == 0)
                    {
                        latitude = 50;
                        longitude = -11;
                        verticalOffset = 0;
                    }
                    else
                    {
                        latitude = city.Latitude;
                        longitude = city.Longitude;
                        verticalOffset = mVerticalOffset;
                    }
                    mMapView.MoveTo(latitude, longitude, verticalOffset, true, 1300, city.CityTimeInfo.TimeZone);
                }

                mWaveView.Opacity = v;
                mSendingMessageLabel.Opacity = v;
            };
            AnimUtils.AddAnimation(anim, (v) => animStateWaveView(v), ANIM_COMPLETE_MAX_TIME, 0, 1000, 1, 0, Easing.Linear);

            // anim.Add takes fractions of the total, so 0.1578125 × 6400 = 1010 ms. The highlight
            // window runs from 1010 to 1650 ms, and the guard turns the highlight on only once
            // within it.
            const float markDisplayStart = 0.1578125f;
            var isHighlightEnabled = false;

            anim.Add(markDisplayStart, markDisplayStart + 0.1, new Animation((v) =>
            {
                if (!isHighlightEnabled)
                {
                    isHighlightEnabled = true;
                    mMapView.IsTimezoneHighlight = true;
                    mMapView.SetTimezoneHighlight(true);
                }
            }));

            Action<double> animMove = (double v) =>
            {
                mSendingMessageLabel.TranslationY = v;
            };
            // Slides the waiting text 10 units down while it fades out.
            AnimUtils.AddAnimation(anim, (v) => animMove(v), ANIM_COMPLETE_MAX_TIME, 0, 1000, 0, 10, Easing.CubicOut);


            if (mIsFromPointerVisible)
            {
                Action<double> animStateMapPoint = (double v) =>
                {
                    mMapPoint.Opacity = v;
                    mMapPointLabel.Opacity = v;
                };
                // Fades the source pointer and label out over the first 300 ms, but only if the
                // sending stage faded them in.
                AnimUtils.AddAnimation(anim, (v) => animStateMapPoint(v), ANIM_COMPLETE_MAX_TIME, 0, 300, 1, 0, Easing.Linear);
            }

            // City number 0 gets no destination pointer, so after the fade-out the pointer stays
            // hidden.
            if (mToCity.CityNo != 0)
            {
                var moveNextCityCoord = false;
                Action<double> animStateMoveMapPoint = (double v) =>
                {
                    if (!moveNextCityCoord)
                    {
                        moveNextCityCoord = true;

                        // The label text must change before LayoutMapPoint runs, because that
                        // method measures the label's text width to centre it. Content.Layout then
                        // applies the new bounds at once instead of waiting for the next layout
                        // pass.
                        mMapPointLabel.Text = mToCity.CityName;
                        LayoutMapPoint(mToCityCoord);
                        Content.Layout(Content.Bounds);
                    }

                    mMapPoint.Opacity = v;
                    mMapPointLabel.Opacity = v;
                };
                AnimUtils.AddAnimation(anim, (v) => animStateMoveMapPoint(v), ANIM_COMPLETE_MAX_TIME, 1400, 300, 0, 1, Easing.Linear);
            }

            DateTime fromDateTime = mFromCity.CityTimeInfo.DateTime;
            DateTime toDateTime = mToCity.CityTimeInfo.DateTime;
            // The offset between the two cities is taken once, when the stage starts; only the
            // source time is read again on each tick.
            TimeSpan javaSpan = toDateTime - fromDateTime;

            // From 2000 to 2500 ms the clock rolls from the source time to the destination time.
            // For example, source 09:00 and destination 17:00 give a span of 8 h, so v = 0.5 shows
            // 13:00. Re-reading the source time keeps real seconds passing during the roll.
            Action<double> animStateCityTime = (double v) =>
            {
                DateTime newFromDateTime = mFromCity.CityTimeInfo.DateTime;

                Double span = javaSpan.TotalHours * v;
                DateTime newTime = newFromDateTime.AddHours(span);

                mDateView.Update(newTime);
                mClockView.Update(newTime);

            };
            AnimUtils.AddAnimation(anim, (v) => animStateCityTime(v), ANIM_COMPLETE_MAX_TIME, 2000, 500, 0, 1, Easing.Linear);

            Action<double> animStateCompleteMessage = (double v) =>
            {
                mSentMessageLabel.Opacity = v;
            };
            AnimUtils.AddAnimation(anim, (v) => animStateCompleteMessage(v), ANIM_COMPLETE_MAX_TIME, 3000, 300, 0, 1, Easing.Linear);

            Action<double> animStateMessage = (double v) =>
            {
                // Maps v from 0 to 1 onto a slide from -10 to 0, so the "was set" text drops into
                // place while it fades in from 3000 ms.
                mSentMessageLabel.TranslationY = -10 * (1 - v);
            };
            AnimUtils.AddAnimation(anim, (v) => animStateMessage(v), ANIM_COMPLETE_MAX_TIME, 3000, 300, 0, 1, Easing.CubicOut);


            // The check mark gets the last 3400 ms (6400 − 3000), matching the start of the "was
            // set" message.
            mCheckView.StartAnimation(anim, ANIM_COMPLETE_MAX_TIME - 3000, ANIM_COMPLETE_MAX_TIME);

            // Runs after the last frame. It stops the wave and clears mWaveView, so a later
            // Dispose skips it, before handing control back through the finish action.
            Action endAnimComplete = () =>
            {
                var layout = (AbsoluteLayout)Content;
                mWaveView.AbortAnimation();
                layout.Children.Remove(mWaveView);
                mWaveView = null;

                mFinishAction?.Invoke();

                mMapImage = null;
            };

            mOwner.StartAnimation(anim, ANIM_COMPLETE_MAX_TIME, null, endAnimComplete, 20);
        }

        /// <summary>
        /// Builds the overlay tree. Children listed later are drawn above earlier ones, so the
        /// black dimming layer sits under the pointer, the date and time, and the message strip.
        /// </summary>
        private Layout<View> MakeSendView()
        {
            var theme = App.Model.AppTheme();
            //　最終レイアウト
            mBlackView = new BoxView { BackgroundColor = Color.Black };
            AbsoluteLayout.SetLayoutFlags(mBlackView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mBlackView, new Rectangle(0, 0, 1, 1));

            // Gets no bounds here; LayoutMapPoint positions it once a coordinate is known.
            mMapPoint = new DordarioImage
            {
                Source = "cmn_figure_map_select",
            };

            mMapPointLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_MapPoint",
                Text = mFromCity.CityName,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                TextColor = Color.White,
            };

            mDateView = new DordarioDateView
            {
                AutomationId = "ATLabel_Date",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 18,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
            };

            mClockView = new DordarioDigitalClockView
            {
                AutomationId = "ATLabel_Clock",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 40,
                IsSecondTimeVisible = false,
                TextColor = Color.White,
            };

            mDateTimeLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children =
                {
                    mDateView, mClockView,
                }
            };
            AbsoluteLayout.SetLayoutFlags(mDateTimeLayout, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mDateTimeLayout, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            mSendingMessageLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Wait",
                FontSize = 13,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                Text = AppResources.please_wait,
            };
            AbsoluteLayout.SetLayoutFlags(mSendingMessageLabel, AbsoluteLayoutFlags.PositionProportional);
            // Both message labels share the same top-centre spot in the strip; opacity decides
            // which one is seen.
            AbsoluteLayout.SetLayoutBounds(mSendingMessageLabel, new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            mSentMessageLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Set",
                FontSize = 13,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                Text = AppResources.world_time_was_set,
            };
            AbsoluteLayout.SetLayoutFlags(mSentMessageLabel, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mSentMessageLabel, new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            mWaveView = new AnimWaveView();
            AbsoluteLayout.SetLayoutFlags(mWaveView, AbsoluteLayoutFlags.XProportional);
            // X is proportional and centred, while Y is a fixed 16 units from the strip's top.
            AbsoluteLayout.SetLayoutBounds(mWaveView, new Rectangle(0.5, 16, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            mWaveView.WidthRequest = 480;
            mWaveView.HeightRequest = 60;
            mWaveView.Initialize();

            mCheckView = new AnimCheckView();
            AbsoluteLayout.SetLayoutFlags(mCheckView, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(mCheckView, new Rectangle(0.5, 34, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // This variant swaps in a different pointer image; LayoutMapPoint also sizes it as 50
            // by 50 instead of 72 by 72.
            if (mIsChina)
            {
                mMapPoint.Source = "alb_map_select";
            }


            var sendMessageLayout = new AbsoluteLayout
            {
                Children =
                {
                    mSendingMessageLabel,
                    mSentMessageLabel,
                    mWaveView,
                    mCheckView,
                }
            };
            // Full width, fixed 160 height, and a proportional Y of 1, which pins the strip to the
            // bottom. On an 800-high parent it starts at 800 − 160 = 640.
            AbsoluteLayout.SetLayoutFlags(sendMessageLayout, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(sendMessageLayout, new Rectangle(0, 1, 1, 160));



            var effectLayout = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
                Children =
                {
                    mBlackView,
                    
                    mMapPoint,
                    mMapPointLabel,
                    mDateTimeLayout,
                    sendMessageLayout,
                },
            };
            AbsoluteLayout.SetLayoutFlags(effectLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(effectLayout, new Rectangle(0, 0, 1, 1));


            return effectLayout;

        }

        /// <summary>
        /// Centres the pointer image on the coordinate and the label horizontally on it, above the
        /// image. For (200, 300) the image gets (164, 264, 72, 72) and the label's top is 300 − 33
        /// = 267. Flags are cleared so these are absolute pixels.
        /// </summary>
        private void LayoutMapPoint(Point aPosCityCoord)
        {
            AbsoluteLayout.SetLayoutFlags(mMapPoint, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mMapPoint,
                new Rectangle(aPosCityCoord.X - MAP_SELECT_WIDTH / 2f, aPosCityCoord.Y - MAP_SELECT_HEIGHT / 2f,
                    MAP_SELECT_WIDTH, MAP_SELECT_HEIGHT));

            // Width of the label's current text, used to centre the label on the pointer; the
            // label's Text must already be final.
            var measureTextOnlyFirstLine = mUtil.GetMeasureText(mMapPointLabel);

            AbsoluteLayout.SetLayoutFlags(mMapPointLabel, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mMapPointLabel,
                new Rectangle(aPosCityCoord.X - measureTextOnlyFirstLine / 2f,
                    aPosCityCoord.Y - 18 - 15,
                    AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // This variant overwrites both bounds: a 50 by 50 image centred on the point, and the
            // label 43 units above it.
            if (mIsChina)
            {
                AbsoluteLayout.SetLayoutBounds(mMapPoint,
                    new Rectangle(aPosCityCoord.X - 25f, aPosCityCoord.Y - 25f,
                        50f, 50f));

                AbsoluteLayout.SetLayoutBounds(mMapPointLabel,
                    new Rectangle(aPosCityCoord.X - measureTextOnlyFirstLine / 2f,
                        aPosCityCoord.Y - 43,
                        AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }
        }

        /// <summary>
        /// Positions only the label, using its measured width to centre it and its measured height
        /// to place its bottom 20 units above the coordinate; the pointer image is left where it
        /// was.
        /// </summary>
        private void LayoutMapPointAlternative(Point aPosCityCoord)
        {
            var measureTextOnlyFirstLine = mUtil.GetMeasureText(mMapPointLabel);
            var height = mUtil.GetHeight2(mMapPointLabel, -1);

            AbsoluteLayout.SetLayoutFlags(mMapPointLabel, AbsoluteLayoutFlags.None);
            var newBounds = new Rectangle(aPosCityCoord.X - measureTextOnlyFirstLine / 2f,
                aPosCityCoord.Y - height - 20,
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutBounds(mMapPointLabel, newBounds);
        }
    }
}
