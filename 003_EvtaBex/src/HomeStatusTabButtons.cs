/*
 * Builds a 30-unit-high strip of three side-by-side themed tab buttons with two thin separators
 * between them. Tapping a button that is not already selected sets ActiveButton and then raises
 * that button's event. The ActiveButton setter finds the button highlighted last time
 * (mLastActive) and the newly chosen one. It then fades the old one from ACTIVE to INACTIVE and
 * the new one the other way, both inside one committed animation. Both colors are read from the
 * app theme in the constructor, and only when the current Application implements IDordarioUIKit.
 */
using System;
using DORDARIO_UI_Kit;
using SyraZo;
using Xamarin.Forms;
using EvtaBex.Resx;

namespace EvtaBex
{
    class HomeStatusTabButtons : AbsoluteLayout
    {
        /// <summary>
        /// Assigned only in the constructor's theme branch; without a themed application both keep
        /// the default Color value.
        /// </summary>
        private readonly Xamarin.Forms.Color ACTIVE;
        private readonly Xamarin.Forms.Color INACTIVE;
        /// <summary>
        /// mActive is the selection most recently requested through the setter; mLastActive is the
        /// selection whose highlight was last applied, so it names the button to fade out. Both
        /// start as Initial.
        /// </summary>
        private Active mActive;
        private Active mLastActive;
        private DordarioButton mAdjust;
        private DordarioButton mCharge;
        private DordarioButton mUpdate;

        internal event EventHandler AdjustClicked;
        internal event EventHandler ChargeClicked;
        internal event EventHandler UpdateClicked;

        internal enum Active
        {
            /// <summary>
            /// Initial is the enum's zero value, so it is the default for both fields, and it maps
            /// to no button: the switches below leave the button variable null for it.
            /// </summary>
            Initial,

            Adjust,
            Charge,
            Update
        }

        internal Active ActiveButton
        {
            get
            {
                return mActive;
            }
            set
            {
                DordarioButton
                    inactive = null, active = null;

                // mActive is overwritten here, before the equality check below, so that check
                // compares the new value with the previously applied one.
                Active
                    actOld = mLastActive,
                    actNew = mActive = value;

                switch (actOld)
                {
                    case Active.Adjust:
                        inactive = mAdjust;
                        break;
                    case Active.Charge:
                        inactive = mCharge;
                        break;
                    case Active.Update:
                        inactive = mUpdate;
                        break;
                }
                switch (actNew)
                {
                    case Active.Adjust:
                        active = mAdjust;
                        break;
                    case Active.Charge:
                        active = mCharge;
                        break;
                    case Active.Update:
                        active = mUpdate;
                        break;
                }


                // Re-setting the current value skips the animation and just forces the two other
                // buttons to INACTIVE. For Initial no case matches and nothing is recolored.
                if (mActive == mLastActive)
                {
                    switch (mActive)
                    {
                        case Active.Adjust:
                            mCharge.BackgroundColor = INACTIVE;
                            mUpdate.BackgroundColor = INACTIVE;
                            break;
                        case Active.Charge:
                            mAdjust.BackgroundColor = INACTIVE;
                            mUpdate.BackgroundColor = INACTIVE;
                            break;
                        case Active.Update:
                            mAdjust.BackgroundColor = INACTIVE;
                            mCharge.BackgroundColor = INACTIVE;
                            break;
                    }

                    Log.Debug(nameof(HomeStatusTabButtons), $"{nameof(HomeStatusTabButtons)}.{nameof(ActiveButton)}.set : {nameof(Active)}={{0}}, LastActive={{1}}", mActive, mLastActive);

                    return;
                }
                
                // Both fades are children of one parent animation so the outgoing and incoming
                // buttons change together.
                var a = new Animation();
                if (inactive != null)
                {
                    AnimUtils.AddAnimation(a, (v) =>
                    {
                        // Per-channel linear blend: v = 0 gives ACTIVE and v = 1 gives INACTIVE.
                        // For example, with ACTIVE.R = 0.2, INACTIVE.R = 0.6 and v = 0.5, r = (0.4
                        // * 0.5) + 0.2 = 0.4.
                        var r = ((INACTIVE.R - ACTIVE.R) * v) + ACTIVE.R;
                        var g = ((INACTIVE.G - ACTIVE.G) * v) + ACTIVE.G;
                        var b = ((INACTIVE.B - ACTIVE.B) * v) + ACTIVE.B;

                        inactive.BackgroundColor = Xamarin.Forms.Color.FromRgb(r, g, b);
                    }, 100, 0, 100, 0, 1, Easing.Linear);

                    Log.Debug(nameof(HomeStatusTabButtons), $"{nameof(HomeStatusTabButtons)}.{nameof(ActiveButton)}.set : LastActive={{0}}", inactive.Text);
                }
                if (active != null)
                {
                    AnimUtils.AddAnimation(a, (v) =>
                    {
                        // Mirror of the blend above, running from INACTIVE at v = 0 to ACTIVE at v
                        // = 1.
                        var r = ((ACTIVE.R - INACTIVE.R) * v) + INACTIVE.R;
                        var g = ((ACTIVE.G - INACTIVE.G) * v) + INACTIVE.G;
                        var b = ((ACTIVE.B - INACTIVE.B) * v) + INACTIVE.B;

                        active.BackgroundColor = Xamarin.Forms.Color.FromRgb(r, g, b);
                    }, 100, 0, 100, 0, 1, Easing.Linear);

                    Log.Debug(nameof(HomeStatusTabButtons), $"{nameof(HomeStatusTabButtons)}.{nameof(ActiveButton)}.set : {nameof(Active)}={{0}}", active.Text);
                }

                // Runs with a 20 ms frame rate over 100 ms. If the animation is cancelled, the
                // outgoing button is snapped to INACTIVE, but the incoming button is left at
                // whatever partial color it had reached.
                a.Commit(this, $"{nameof(ActiveButton)}", 20, 100, Easing.Linear, (aVal, aCanceled) =>
                {
                    if (aCanceled && inactive != null) inactive.BackgroundColor = INACTIVE;
                });

                // Recorded after the commit so the next change fades out the button just
                // activated.
                mLastActive = mActive;
            }
        }

        public HomeStatusTabButtons()
        {
            mAdjust = new DordarioButton() { AutomationId = "ATButton_TabAdjust", Spacing = 0, CornerRadius = 0, FontSize = 11, TextColor = Color.White, Text = AppResources.self_adjust };
            mAdjust.Clicked += Adjust_Clicked;
            // With a proportional X and one-third width, X values of 0, 0.5 and 1 place the
            // buttons at the left edge, centre and right edge, so the three tiles fill the row;
            // the height stays an absolute 30.
            AbsoluteLayout.SetLayoutFlags(mAdjust, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mAdjust, new Rectangle(0, 0, 1 / 3.0, 30));

            mCharge = new DordarioButton() { AutomationId = "ATButton_TabCharge", Spacing = 0, CornerRadius = 0, FontSize = 11, TextColor = Color.White, Text = AppResources.self_charge };
            mCharge.Clicked += Charge_Clicked;
            AbsoluteLayout.SetLayoutFlags(mCharge, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mCharge, new Rectangle(0.5, 0, 1 / 3.0, 30));

            mUpdate = new DordarioButton() { AutomationId = "ATButton_TabUpdate", Spacing = 0, CornerRadius = 0, FontSize = 11, TextColor = Color.White, Text = AppResources.self_update };
            mUpdate.Clicked += Update_Clicked;
            AbsoluteLayout.SetLayoutFlags(mUpdate, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mUpdate, new Rectangle(1, 0, 1 / 3.0, 30));

            // Separators use a proportional X only, so their 0.5 width and 30 height are absolute
            // units, placed at the one-third and two-thirds positions.
            var s1 = new DordarioSeparator();
            AbsoluteLayout.SetLayoutFlags(s1, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(s1, new Rectangle(1.0 / 3.0, 0, 0.5, 30));
            var s2 = new DordarioSeparator();
            AbsoluteLayout.SetLayoutFlags(s2, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(s2, new Rectangle(2.0 / 3.0, 0, 0.5, 30));

            HeightRequest = 30;

            Children.Add(mAdjust);
            Children.Add(mCharge);
            Children.Add(mUpdate);

            // Added after the buttons so the separators are drawn on top of the button edges.
            Children.Add(s1);
            Children.Add(s2);


            if (Xamarin.Forms.Application.Current is IDordarioUIKit xamarinApp)
            {
                var theme = xamarinApp.GetTheme();
                ACTIVE = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_PAGE_TAB_ACTIVE);
                INACTIVE = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_PAGE_TAB_INACTIVE);

                mAdjust.BackgroundColor = INACTIVE;
                mCharge.BackgroundColor = INACTIVE;
                mUpdate.BackgroundColor = INACTIVE;

                // The separator color comes from the same theme, under the separator's own key.
                var sepColor = theme.GetBackgroundColor(DordarioSeparator.ThemeKey);

                s1.BackgroundColor = sepColor;
                s2.BackgroundColor = sepColor;
            }
        }

        /// <summary>
        /// Detaches the three click handlers and drops the button references when the object is
        /// finalized.
        /// </summary>
        ~HomeStatusTabButtons()
        {
            mAdjust.Clicked -= Adjust_Clicked;
            mCharge.Clicked -= Charge_Clicked;
            mUpdate.Clicked -= Update_Clicked;
            mAdjust = null;
            mCharge = null;
            mUpdate = null;
        }

        private void Adjust_Clicked(object aSender, EventArgs aArg)
        {
            // Tapping the already selected tab does nothing and raises no event. The setter runs
            // first, so subscribers already see the new ActiveButton value.
            if (mActive != Active.Adjust)
            {
                ActiveButton = Active.Adjust;
                AdjustClicked?.Invoke(this, aArg);
            }
        }

        private void Charge_Clicked(object aSender, EventArgs aArg)
        {
            if (mActive != Active.Charge)
            {
                ActiveButton = Active.Charge;
                ChargeClicked?.Invoke(this, aArg);
            }
        }

        private void Update_Clicked(object aSender, EventArgs aArg)
        {
            if (mActive != Active.Update)
            {
                ActiveButton = Active.Update;
                UpdateClicked?.Invoke(this, aArg);
            }
        }
    }
}
