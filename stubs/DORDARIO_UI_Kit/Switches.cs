// Stand-in for the UI kit's switch, checkboxes and radio group, on Xamarin.Forms; a tap changes the state and raises the event.
using System;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    // Radio: selects the item in its group. DUAL_STATE_MODE: selects or clears it. Selected: toggles it.
    // Switch: selects it and leaves the rest to the observer.
    public enum CheckBoxMode { Radio, DUAL_STATE_MODE, Selected, Switch }

    public interface IRadioGroupProperty
    {
        bool IsChecked { get; set; }
    }

    public interface IRadioGroupObserver
    {
        void OnChangeButtonState(IRadioGroupProperty aCheckBox);
    }

    public class DordarioSwitch : Switch, IDordarioTappable
    {
        public static readonly string ThemeKeyTrackOnKey = "DordarioSwitch.TrackOn";
        public static readonly string ThemeKeyTrackOffKey = "DordarioSwitch.TrackOff";

        public Color TrackOnColor { get => OnColor; set => OnColor = value; }
        public Color TrackOffColor { get; set; }

        public void SendTap()
        {
            if (IsEnabled)
                IsToggled = !IsToggled;
        }
    }

    // A check image followed by a label; a tap toggles it, then raises Tapped.
    public class DordarioCheckbox : StackLayout, IDordarioTappable
    {
        readonly DordarioImage mImage = new DordarioImage();
        string mCheckedSource, mUncheckedSource;
        bool mIsChecked;

        public event EventHandler Tapped;

        public DordarioCheckbox()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(mImage);
            Children.Add(Label);
            ShowState();
        }

        public DordarioLabel Label { get; } = new DordarioLabel { HorizontalOptions = LayoutOptions.FillAndExpand };
        public string CheckedImageSource { get => mCheckedSource; set { mCheckedSource = value; ShowState(); } }
        public string UncheckedImageSource { get => mUncheckedSource; set { mUncheckedSource = value; ShowState(); } }
        public bool IsChecked { get => mIsChecked; set { mIsChecked = value; ShowState(); } }

        void ShowState()
        {
            mImage.Source = mIsChecked ? mCheckedSource : mUncheckedSource;
        }

        public void SendTap()
        {
            if (!IsEnabled)
                return;
            IsChecked = !IsChecked;
            Tapped?.Invoke(this, EventArgs.Empty);
        }
    }

    // A tappable container whose CheckboxImage shows CheckedSource or UncheckedSource; a tap changes the state
    // as StateMode says and tells RadioGroup.
    public class DordarioCheckboxContainer : DordarioCompoundControl, IRadioGroupProperty
    {
        DordarioImage mCheckboxImage;
        string mCheckedSource, mUncheckedSource;
        bool mIsChecked;

        public CheckBoxMode StateMode { get; set; }
        public IRadioGroupObserver RadioGroup { get; set; }
        public DordarioImage CheckboxImage { get => mCheckboxImage; set { mCheckboxImage = value; ShowState(); } }
        public string CheckedSource { get => mCheckedSource; set { mCheckedSource = value; ShowState(); } }
        public string UncheckedSource { get => mUncheckedSource; set { mUncheckedSource = value; ShowState(); } }
        public bool IsChecked { get => mIsChecked; set { mIsChecked = value; ShowState(); } }

        void ShowState()
        {
            if (mCheckboxImage != null)
                mCheckboxImage.Source = mIsChecked ? mCheckedSource : mUncheckedSource;
        }

        public void OnChangeButtonState()
        {
            IsChecked = StateMode == CheckBoxMode.Radio || StateMode == CheckBoxMode.Switch || !IsChecked;
            RadioGroup?.OnChangeButtonState(this);
        }

        public override void OnClicked()
        {
            OnChangeButtonState();
            base.OnClicked();
        }
    }

    // A stack of items of which at most one is checked; SelectRadioIndex is the checked child's index among all children.
    public class DordarioRadioGroupContainer : StackLayout, IRadioGroupObserver
    {
        public event EventHandler OnSelected;

        public int SelectRadioIndex
        {
            get
            {
                for (int i = 0; i < Children.Count; i++)
                    if (Children[i] is IRadioGroupProperty item && item.IsChecked)
                        return i;
                return -1;
            }
        }

        // Checks the child at aIndex (none for -1) without raising OnSelected.
        public void InitRadioButton(int aIndex)
        {
            for (int i = 0; i < Children.Count; i++)
                if (Children[i] is IRadioGroupProperty item)
                    item.IsChecked = i == aIndex;
        }

        public void OnChangeButtonState(IRadioGroupProperty aCheckBox)
        {
            if (aCheckBox.IsChecked)
                foreach (var child in Children)
                    if (child is IRadioGroupProperty item && item != aCheckBox)
                        item.IsChecked = false;
            OnSelected?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is DordarioCheckboxContainer item)
                item.RadioGroup = this;
        }
    }
}
