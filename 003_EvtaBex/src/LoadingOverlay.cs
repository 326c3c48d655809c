/*
 * Shows a semi-transparent full-screen layer with a waiting message above an animated wave. Show
 * adds the layer to the given parent and turns off user interaction on the navigation page.
 * OnCancel turns interaction back on, stops the wave and drops both references.
 */
using System;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
namespace EvtaBex
{
    public class LoadingOverlay : AbsoluteLayout, IDordarioOverlay
    {
        /// <summary>
        /// 画面を覆うパネル
        /// </summary>
        AbsoluteLayout mParent;

         const int WAVE_HEIGHT = 60;

        public LoadingOverlay()
        {
            // Proportional size with bounds (0, 0, 1, 1) makes the overlay cover its whole parent.
            AbsoluteLayout.SetLayoutFlags(this, Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0, 0, 1, 1));
            // The wave width is read once, at construction, from the navigation contents area.
            mWaveView = new AnimWaveView()
            {
                HeightRequest = WAVE_HEIGHT,
                WidthRequest = App.Model.Navigation.ContentsArea.Width
            };
            mWaveView.Initialize();
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.3);
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = {
                    new DordarioLabel(){AutomationId= "ATLabel_Wait",Text = Resx.AppResources.please_wait,FontSize = 13, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment=TextAlignment.Center},
                    mWaveView
                }
            };
            // Full proportional width, a proportional Y of 0.5 and auto height center the message
            // and wave vertically.
            AbsoluteLayout.SetLayoutFlags(stack, Xamarin.Forms.AbsoluteLayoutFlags.WidthProportional | Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(0, 0.5, 1, AbsoluteLayout.AutoSize));
            Children.Add(stack);
            // The animation starts here, before Show is called.
            mWaveView.StartAnimation();
        } // Ctor

        #region DordarioOverlay
        /// <summary>
        /// Only runs the callback, at once and whatever aAnime is.
        /// </summary>
        public void RequestHide(Action aFinish, bool aAnime = true)
        {
            if (null != aFinish)
            {
                aFinish();
            }
        } // RequestHide


        bool IDordarioOverlay.IsCancelAtPop()
        {
            return true;
        } // IsCancelAtPop

        void IDordarioOverlay.OnCancel()
        {
            if (null != mNavigation)
            {
                mNavigation.IsUserInteractionEnable = true;
            }
            if (null != mWaveView)
            {
                mWaveView.AbortAnimation();
            }
            mParent = null;
            mNavigation = null;
        } // OnCancel

        void IDordarioOverlay.Show(DordarioNavigationPage aNavigation, AbsoluteLayout aParent)
        {
            mNavigation = aNavigation;
            mParent = aParent;
            // Nothing is added and interaction stays on unless both a navigation page and a parent
            // are given.
            if ((null != mNavigation) && (null != mParent))
            {
                mParent.Children.Add(this);
                mNavigation.IsUserInteractionEnable = false;
            }
        } // Show

        bool IDordarioOverlay.SendBackButtonPressed()
        {
            return true;
        } // SendBackButtonPressed

        #endregion

        /// <summary>
        /// 有効になっているナビゲーションページ。
        /// </summary>
        DordarioNavigationPage mNavigation;

        AnimWaveView mWaveView;
    }
}
