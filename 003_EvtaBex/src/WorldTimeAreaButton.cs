/*
 * Builds a fixed-height row that shows a city name above a country name, with a favourite star
 * checkbox at the right edge. The constructor creates the two labels and the checkbox and places
 * them in a RelativeLayout whose positions are computed from the row's own width and height. It
 * also applies theme fonts and colours when the application provides them. Clicks on the checkbox
 * are raised again as the Checked event, and IndexForAutomationId gives the row and its three
 * parts matching UI-test identifiers.
 */
using System;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    class WorldTimeAreaButton : DordarioCompoundControl
    {
        /// <summary>
        /// Stays -1 until IndexForAutomationId is assigned; the getter returns whatever value was
        /// last set, without any range check.
        /// </summary>
        int mIndexForAutomationId = -1;
        DordarioLabel mLabelCity;
        DordarioLabel mLabelCountry;
        DordarioCheckboxContainer mCheckFavorite;

        /// <summary>
        /// Raised on every click of the favourite checkbox, not only when it becomes checked;
        /// handlers get this row as sender and the checkbox's EventArgs.
        /// </summary>
        public event EventHandler Checked;

        public DordarioLabel CityCaption { get{ return mLabelCity; } }
        public DordarioLabel CountryCaption { get { return mLabelCountry; } }

        /// <summary>
        /// Passes straight through to the favourite checkbox; the row keeps no copy of the state
        /// itself.
        /// </summary>
        public bool IsChecked
        {
            set { mCheckFavorite.IsChecked = value; }
            get { return mCheckFavorite.IsChecked; }
        }

        /// <summary>
        /// Setting the index gives all four elements ids with the same suffix, e.g. 3 yields
        /// ATButton_History3, ATLabel_City3, ATLabel_Country3 and ATCheckbox_History3; it writes to
        /// the labels and checkbox the constructor creates.
        /// </summary>
        public int IndexForAutomationId
        {
            set
            {
                mIndexForAutomationId = value;
                this.AutomationId = string.Format("ATButton_History{0}", value); ;
                mLabelCity.AutomationId = string.Format("ATLabel_City{0}", value);
                mLabelCountry.AutomationId = string.Format("ATLabel_Country{0}", value);
                mCheckFavorite.AutomationId = string.Format("ATCheckbox_History{0}", value);
            }
            get { return mIndexForAutomationId; }
        }

        public WorldTimeAreaButton()
        {
            // The city label may shrink from 17 down to 12 before it is cut with an ellipsis at
            // the end, and it stays on one line.
            mLabelCity = new DordarioLabel()
            {
                FontSize = 17,
                MinimumFontSize = 12,
                Ellipsize = DordarioLabel.DordarioLabelTruncate.End,
                MaxLines = 1
            };
            mLabelCountry = new DordarioLabel()
            {
                FontSize = 11,
                Ellipsize = DordarioLabel.DordarioLabelTruncate.End,
                MaxLines = 1
            };

            // The 24x24 star image is centred inside the 44x44 checkbox through proportional
            // position 0.5, 0.5, which gives a tap area larger than the icon.
            var image = new DordarioImage
            {
                WidthRequest = 24.0,
                HeightRequest = 24.0
            };
            AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            mCheckFavorite = new DordarioCheckboxContainer()
            {
                WidthRequest = 44,
                HeightRequest = 44,
                StateMode = CheckBoxMode.Selected, 
                CheckedSource = "cmn_icon_cell_favorite_selected",
                UncheckedSource = "cmn_icon_cell_favorite",
                CheckboxImage = image
            };
            mCheckFavorite.Children.Add(image);
            mCheckFavorite.Clicked += CheckFavorite_Clicked;

            var rowContentsView = new RelativeLayout();
            const int layoutPadding = 15;
            // The city label's top centres the 17 and 11 font sizes plus a 10 gap within the row:
            // at height 60 it starts at (60-17-10-11)/2 = 11. Its width leaves 15 of padding on
            // each side plus 24 and 10 for the star, so a 320-wide row gives 256.
            rowContentsView.Children.Add(mLabelCity, 
                                         Constraint.Constant(layoutPadding), 
                                         Constraint.RelativeToParent((parent) => { return (parent.Height - 17 - 10 - 11) / 2; }), 
                                         Constraint.RelativeToParent((parent) => { return (parent.Width - layoutPadding - layoutPadding - 24 - 10); }));
            // The country label sits 6 below the city label's measured bottom, so it moves
            // whenever the city label's height changes.
            rowContentsView.Children.Add(mLabelCountry,
                                        Constraint.Constant(layoutPadding),
                                        Constraint.RelativeToView(mLabelCity, (parent, sibling) => { return sibling.Y + sibling.Height + 6; }), 
                                        Constraint.RelativeToParent((parent) => { return (parent.Width - layoutPadding - layoutPadding - 24 - 10); }));

            // The checkbox touches the right edge and is centred vertically: at row height 50 its
            // top is (50-44)/2 = 3.
            rowContentsView.Children.Add(mCheckFavorite,
                                        Constraint.RelativeToParent((parent) => { return parent.Width - 44; }),
                                        Constraint.RelativeToParent((parent) => { return (parent.Height - 44)/2; }));
            //Yパディング計算のためにAbsoluteLayoutを使っている
            AbsoluteLayout.SetLayoutFlags(rowContentsView, AbsoluteLayoutFlags.SizeProportional);
            // SizeProportional with bounds 0,0,1,1 makes the inner layout fill the whole row.
            AbsoluteLayout.SetLayoutBounds(rowContentsView, new Rectangle(0, 0, 1, 1));

            // The row height depends on the screen aspect: 60 on 16:9 screens and 50 on all
            // others. The constraints above use this height.
            if (App.ScreenType == App.AppScreenType.ScreenType16_9)
                this.HeightRequest = 60;
            else
                this.HeightRequest = 50;
            
            base.Children.Add(rowContentsView);

            IDordarioUIKit theme = Application.Current as IDordarioUIKit;
            // Without an IDordarioUIKit application the labels and background keep their default
            // colours and fonts.
            if(null!=theme)
            {
                mLabelCity.DesignFont = theme.GetTheme().GetDesignFont(AppTheme.FONT_ALPHA_LIGHT);
                mLabelCity.TextColor = theme.GetTheme().GetTextColor(AppTheme.COLOR_WORLD_AREA_TEXT);
                mLabelCountry.DesignFont = theme.GetTheme().GetDesignFont(AppTheme.FONT_ALPHA_LIGHT);
                mLabelCountry.TextColor = theme.GetTheme().GetTextColor(AppTheme.COLOR_WORLD_AREA_SUBTEXT);
                BackgroundColor = theme.GetTheme().GetBackgroundColor(AppTheme.COLOR_WORLD_AREA_BACKGROUND);
            }
        }

        /// <summary>
        /// The finalizer detaches the click handler and drops the references to the child controls.
        /// </summary>
        ~WorldTimeAreaButton()
        {
            mCheckFavorite.Clicked -= CheckFavorite_Clicked;

            mLabelCity = null;
            mLabelCountry = null;
            mCheckFavorite = null;
        }

        /// <summary>
        /// Raises the click again with this row as sender, so listeners can tell which row was
        /// tapped; nothing happens when there are no subscribers.
        /// </summary>
        private void CheckFavorite_Clicked(object aSender, EventArgs aArg)
        {
            if (Checked != null)
                Checked(this, aArg);
        }
    }//class
}//namespace
