/*
 * Draws an animated check mark as two blue bars inside a 20.5 by 38 container, which is rotated 45
 * degrees and shifted into the 42 by 30 view. Both bars start with zero length. StartAnimation
 * only adds child animations that grow them to the caller's Animation, so nothing moves until the
 * caller commits it.
 */
using System;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// アニメーション用のチェックマークの View
    /// </summary>
    public class AnimCheckView : AbsoluteLayout
    {
        // ------------------------------------------------------------
        // メンバー変数•定数•プロパティ•デリゲート

        private const double SCALE = 0.5;
        // 線の太さ
        private const double LINE_WIDTH = 2.5;
        // 左側の線の長さ
        private const double LINE_HEIGHT_LEFT = 20.5;
        // 右側の線の長さ
        private const double LINE_HEIGHT_RIGHT = 38;

        private View mViewCheck1;
        private View mViewCheck2;
        private readonly Color LINE_COLOR = Color.FromRgb(0, 138, 215);

        private AbsoluteLayout mRoot;

        // ------------------------------------------------------------
        // コンストラクタ / デストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AnimCheckView()
        {
            WidthRequest = 42;
            HeightRequest = 30;

            Initialize();
        }

        // ------------------------------------------------------------
        // メンバー変数の初期化

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // チェックマークの左側
            mViewCheck1 = new BoxView()
            {
                BackgroundColor = LINE_COLOR,
            };
            AbsoluteLayout.SetLayoutFlags(mViewCheck1, AbsoluteLayoutFlags.PositionProportional);
            // Anchored at the bottom-left with width 0, this bar grows rightward along the
            // container's bottom edge to LINE_HEIGHT_LEFT, forming the short arm.
            AbsoluteLayout.SetLayoutBounds(mViewCheck1, new Rectangle(0, 1, 0, LINE_WIDTH));

            // チェックマークの右側
            mViewCheck2 = new BoxView()
            {
                BackgroundColor = LINE_COLOR,
            };
            AbsoluteLayout.SetLayoutFlags(mViewCheck2, AbsoluteLayoutFlags.PositionProportional);
            // Anchored at the bottom-right with height 0, this bar grows upward along the right
            // edge to LINE_HEIGHT_RIGHT. After the 45-degree rotation the two bars meet as a
            // check.
            AbsoluteLayout.SetLayoutBounds(mViewCheck2, new Rectangle(1, 1, LINE_WIDTH, 0));

            mRoot = new AbsoluteLayout()
            {
                TranslationX = 10.5,
                TranslationY = -10.5,
                Rotation = 45,

                WidthRequest = LINE_HEIGHT_LEFT,
                HeightRequest = LINE_HEIGHT_RIGHT,
            };
            mRoot.Children.Add(mViewCheck1);
            mRoot.Children.Add(mViewCheck2);

            AbsoluteLayout.SetLayoutFlags(mRoot, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mRoot, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            Children.Add(mRoot);
        }

        // ------------------------------------------------------------
        // イベント処理

        /// <summary>
        /// アニメーションの起動し、開始
        /// </summary>
        public void StartAnimation(Animation aAnimation, uint aTimeOffset, uint aAnimMaxTime)
        {
            Action<double> lAnimCheckLeft = (v) =>
            {
                AbsoluteLayout.SetLayoutBounds(mViewCheck1, new Rectangle(0, 1, v, LINE_WIDTH));
                Rectangle lBounds = Bounds;
                // Re-runs layout with the view's current bounds, so the changed child bounds take
                // effect on each animation step.
                Layout(Bounds);
            };
            // Both arms use aAnimMaxTime + aTimeOffset as the total. Example: with offset 0 and
            // max 1000, the short arm grows over 0.0 to 0.2 of the animation and the long arm over
            // 0.3 to 0.7, starting after the short arm has finished.
            AnimUtils.AddAnimation(aAnimation, lAnimCheckLeft, aAnimMaxTime + aTimeOffset, aTimeOffset, 200.0, 0.0, LINE_HEIGHT_LEFT, Easing.CubicOut);

            Action<double> lAnimCheckRight = (v) =>
            {
                AbsoluteLayout.SetLayoutBounds(mViewCheck2, new Rectangle(1, 1, LINE_WIDTH, v));
                Rectangle lBounds = Bounds;
                Layout(Bounds);
            };
            AnimUtils.AddAnimation(aAnimation, lAnimCheckRight, aAnimMaxTime + aTimeOffset, aTimeOffset + 300, 400.0, 0.0, LINE_HEIGHT_RIGHT, Easing.CubicOut);
        }
    }
}
