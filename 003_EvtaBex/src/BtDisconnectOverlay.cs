/*
 * Shows a dimmed full-screen popup with a centered message that communication with the watch has
 * ended. The popup closes on a tap, on the back button, or automatically after two seconds. All
 * three paths call BackButtonPressed, which uses mHideOverlay as a one-shot flag so ExecCancel
 * runs at most once. The tap path and the back-button path share mTapCount, so only the first of
 * those two events reaches BackButtonPressed.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using DORDARIO_UI_Kit;

using EvtaBex.Resx;

namespace EvtaBex
{
    public class BtDisconnectOverlay : DordarioPopupBase
    {
        /// <summary>
        /// Delay in milliseconds before the automatic close.
        /// </summary>
        private const int HIDE_TIMER = 2000;

        private int mTapCount = 0;

        /// <summary>
        /// BackButtonPressed acts only while this is false; the constructor sets it false at its
        /// end to arm the close.
        /// </summary>
        private bool mHideOverlay = true;


        public BtDisconnectOverlay()
        {
            var theme = App.Model.AppTheme();


            BackgroundColor = Color.FromRgba(0, 0, 0, 0.7);

            var content_border = new BoxView
            {
                AutomationId = "ATView_Close"
            };
            AbsoluteLayout.SetLayoutFlags(content_border, AbsoluteLayoutFlags.SizeProportional);
            // This transparent box covers the whole popup, so a tap anywhere reaches the close
            // recognizer.
            AbsoluteLayout.SetLayoutBounds(content_border, new Rectangle(0, 0, 1, 1));
            Children.Add(content_border);

            var connect_label = new DordarioLabel
            {
                AutomationId = "ATLabel_Terminated",
                Text = AppResources.communications_with_the_watch_terminated,
                FontSize = 12,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_TEXT)
            };
            AbsoluteLayout.SetLayoutFlags(connect_label, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(connect_label, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            Children.Add(connect_label);

            //--------------------------------------------------------------------------
            // 接続ダイアログを閉じる
            //--------------------------------------------------------------------------
            var RecognizerClose = new TapGestureRecognizer
            {
                AutomationId = "ATRecognizer_Close"
            };
            RecognizerClose.Tapped += (sender, e) =>
            {
                mTapCount++;
                // Only the first tap counts; later taps, or a back press after a tap, just
                // increment the shared counter.
                if (mTapCount == 1)
                {
                    BackButtonPressed(this, new EventArgs());
                }
            };
            content_border.GestureRecognizers.Add(RecognizerClose);

            //--------------------------------------------------------------------------
            // 時間後にダイアログを閉じる
            //--------------------------------------------------------------------------
            Task.Delay(HIDE_TIMER).ContinueWith((t1) =>
            {
                // The delay continuation may run off the UI thread, so the close is posted to the
                // main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BackButtonPressed(this, new EventArgs());
                });
            });

            mHideOverlay = false;
        }



        /// <summary>
        /// Returns true in every case, including repeated presses that do nothing.
        /// </summary>
        public override bool SendBackButtonPressed()
        {
            mTapCount++;
            if (mTapCount == 1)
            {
                BackButtonPressed(this, new EventArgs());
            }
            return true;
        }

        private event EventHandler OnBackButtonPressed;

        private void BackButtonPressed(object sender, EventArgs e)
        {
            if (mHideOverlay == false)
            {
                // The flag is set before ExecCancel, so any later call from the timer, a tap or
                // the back button becomes a no-op.
                mHideOverlay = true;
                OnBackButtonPressed -= BackButtonPressed;
                this.ExecCancel();
            }
        }

        /// <summary>
        /// Both overrides are empty, so these hooks add no animation when the popup shows or hides.
        /// </summary>
        protected override void ShowAnimation() { }
        protected override void HideAnimation() { }
    }
}
