// Stand-in for the UI kit's buttons: composite image/text buttons and the compound-control base of the app's own buttons.
using System;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    // A view the host can press like a finger: down, up, click. A disabled view ignores it.
    public interface IDordarioTappable
    {
        void SendTap();
    }

    // After a click, further clicks are ignored for Period milliseconds (main-loop timer).
    class ClickGate
    {
        public int Period = 500;
        bool mClosed;

        public bool TryPass()
        {
            if (mClosed)
            {
                return false;
            }
            if (Period > 0)
            {
                mClosed = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(Period), () => { mClosed = false; return false; });
            }
            return true;
        }
    }

    public class DordarioButton : StackLayout, IDordarioTappable
    {
        public static readonly string ThemeKey = "DordarioButton";
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(DordarioButton), 0f);

        readonly ClickGate mGate = new ClickGate();
        readonly DordarioImage mImage = new DordarioImage { IsVisible = false };
        readonly DordarioLabel mLabel = new DordarioLabel { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

        public event EventHandler Clicked;

        public DordarioButton()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(mImage);
            Children.Add(mLabel);
        }

        public string Text { get { return mLabel.Text; } set { mLabel.Text = value; } }
        public Color TextColor { get { return mLabel.TextColor; } set { mLabel.TextColor = value; } }
        public double FontSize { get { return mLabel.FontSize; } set { mLabel.FontSize = value; } }
        public TextAlignment HorizontalTextAlignment { get { return mLabel.HorizontalTextAlignment; } set { mLabel.HorizontalTextAlignment = value; } }
        public TextAlignment VerticalTextAlignment { get { return mLabel.VerticalTextAlignment; } set { mLabel.VerticalTextAlignment = value; } }
        public float CornerRadius { get { return (float)GetValue(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }
        public int ButtonClickDisablePeriod { get { return mGate.Period; } set { mGate.Period = value; } }

        public ImageSource Source
        {
            get { return mImage.Source; }
            set { mImage.Source = value; mImage.IsVisible = value != null; }
        }

        public void SendTap()
        {
            if (IsEnabled && mGate.TryPass())
            {
                Clicked?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class DordarioImageButton : Grid, IDordarioTappable
    {
        public static readonly string ThemeKey = "DordarioImageButton";

        readonly ClickGate mGate = new ClickGate();
        readonly DordarioImage mImage = new DordarioImage();

        public event EventHandler Down;
        public event EventHandler Clicked;

        public DordarioImageButton()
        {
            Children.Add(mImage);
        }

        public ImageSource Source { get { return mImage.Source; } set { mImage.Source = value; } }
        public int ButtonClickDisablePeriod { get { return mGate.Period; } set { mGate.Period = value; } }

        public void SendTap()
        {
            if (IsEnabled && mGate.TryPass())
            {
                // A finger's tap: pressed now, released 100 ms later.
                Down?.Invoke(this, EventArgs.Empty);
                Device.StartTimer(TimeSpan.FromMilliseconds(100), () => { Clicked?.Invoke(this, EventArgs.Empty); return false; });
            }
        }
    }

    public class DordarioSettingLineButton : StackLayout, IDordarioTappable
    {
        public static readonly string ThemeKey = "DordarioSettingLineButton";

        readonly ClickGate mGate = new ClickGate();

        public event EventHandler Clicked;

        public int ButtonClickDisablePeriod { get { return mGate.Period; } set { mGate.Period = value; } }

        public void SendTap()
        {
            if (IsEnabled && mGate.TryPass())
            {
                Clicked?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class DordarioCompoundControl : AbsoluteLayout, IDordarioTappable
    {
        readonly ClickGate mGate = new ClickGate();

        public event EventHandler Clicked;

        public int ButtonClickDisablePeriod { get { return mGate.Period; } set { mGate.Period = value; } }

        public static void SetOpacityChildren(Layout<View> aLayout, double aOpacity)
        {
            foreach (var child in aLayout.Children)
            {
                child.Opacity = aOpacity;
            }
        }

        // The finger went down on the control.
        public virtual void OnDown()
        {
        }

        // The touch was cancelled (moved out) after OnDown.
        public virtual void OnCancel()
        {
        }

        // The finger was released on the control.
        public virtual void OnClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        public void SendTap()
        {
            if (IsEnabled && mGate.TryPass())
            {
                OnDown();
                OnClicked();
            }
        }
    }
}
