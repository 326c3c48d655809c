// Stand-in for the UI kit's overlays: the overlay contract of DordarioNavigationPage and the popup base class.
using System;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    public interface IDordarioOverlay
    {
        // Adds the overlay to aParent, the navigation's overlay layer above the current page.
        void Show(DordarioNavigationPage aNavigation, AbsoluteLayout aParent);
        // The navigation hides the overlay (HideOverlay, or a pop when IsCancelAtPop).
        void OnCancel();
        // The back button reached the overlay; the navigation goes no further, whatever it returns.
        bool SendBackButtonPressed();
        bool IsCancelAtPop();
    }

    public class DordarioPopupBase : AbsoluteLayout, IDordarioOverlay
    {
        // What the popup's "next" choice was; 0 is the support link reached through OK.
        public enum ClickedNextType { SupportSheet, CenterButton, CenterSolarCell, SupportMagneticField = SupportSheet }

        DordarioNavigationPage mNavigation;
        bool mClosing;

        public event EventHandler OnOK;
        public event EventHandler OnCancel;
        public event EventHandler OnErased;

        void IDordarioOverlay.Show(DordarioNavigationPage aNavigation, AbsoluteLayout aParent)
        {
            mNavigation = aNavigation;
            mClosing = false;
            if (AbsoluteLayout.GetLayoutBounds(this) == new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize))
            {
                AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0, 0, 1, 1));
            }
            aParent.Children.Add(this);
            ShowAnimation();
        }

        // The navigation removed the popup: it is told so even when OK or Cancel already closes it.
        void IDordarioOverlay.OnCancel()
        {
            mClosing = true;
            ExecErased();
            HideAnimation();
            mNavigation = null;
        }

        bool IDordarioOverlay.IsCancelAtPop()
        {
            return true;
        }

        public virtual bool SendBackButtonPressed()
        {
            ExecCancel();
            return true;
        }

        protected virtual void ShowAnimation()
        {
            Opacity = 0;
            this.FadeTo(1, 100, Easing.Linear);
        }

        protected virtual void HideAnimation()
        {
        }

        // The user chose OK: report it and close.
        public void ExecOk()
        {
            Close(OnOK);
        }

        // The user cancelled: report it and close.
        public void ExecCancel()
        {
            Close(OnCancel);
        }

        // The popup was removed by the navigation without OK or Cancel.
        protected virtual void ExecErased()
        {
            OnErased?.Invoke(this, EventArgs.Empty);
        }

        void Close(EventHandler aHandler)
        {
            if (mClosing)
            {
                return;
            }
            mClosing = true;
            var navigation = mNavigation;
            aHandler?.Invoke(this, EventArgs.Empty);
            navigation?.HideOverlay(this);
        }
    }
}
