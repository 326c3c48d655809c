/*
 * A test page that shows its level and a button pushing another such page one level deeper, so
 * repeated taps build an ever-longer navigation stack.
 */
using System;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    class DummyTopPage : DordarioContentPage
    {
        StackLayout mLayout;
        int mLevel;

        public DummyTopPage(int level) 
        {
            mLevel = level;
            // The level is concatenated directly, so level 1 gives the title "1 th page", and the
            // label below repeats it in a sentence.
            Title = mLevel + " th page";

            mLayout = new StackLayout();
            mLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
            Content = mLayout;
            Content.BackgroundColor = Color.Transparent;

            DordarioLabel mLabel = new DordarioLabel {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "This is " + Title + ".",
            };
            mLayout.Children.Add(mLabel);

            DordarioButton mButton = new DordarioButton
            {
                Text = "Next page",
            };
            mButton.Clicked += Buttton_Clicked;
            mLayout.Children.Add(mButton);

        }

        /// <summary>
        /// Each tap creates a new page with level + 1 and pushes it with the second argument set to
        /// true.
        /// </summary>
        void Buttton_Clicked (object sender, EventArgs e)
        {
            DummyTopPage mNewTopPage = new DummyTopPage(mLevel + 1);
            Navigation.Push(mNewTopPage, true);
        }
    }
}
