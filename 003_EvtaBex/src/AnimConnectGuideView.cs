/*
 * Plays a connection guide animation in which two translucent blue ovals filling the 150 by 150
 * view repeatedly grow from a small dot to full size and fade out, the second 1200 after the
 * first. An optional balloon view fades in and slides into place at the same time. Every effect is
 * a child of one Animation committed under a fixed handle for ANIM_MAX_TIME, and each child is
 * timed against the same 600000 total so their fractions line up. AbortAnimation cancels that
 * handle. The finished callback then hides the ovals, shows the balloon fully, clears IsAnimating
 * and, on cancellation, runs the handler given to AbortAnimation.
 */
using System;
using Xamarin.Forms;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    // 接続画面用のアニメーション

    /// <summary>
    /// 接続ガイドのアニメーション
    /// 広がる円と吹き出しをアニメーションさせる
    /// 円の繰り返しアニメーションは自作のループで行う
    /// </summary>
    public class AnimConnectGuideView : AbsoluteLayout
    {
        // ------------------------------------------------------------
        // メンバー変数•定数•プロパティ•デリゲート
        internal bool IsAnimating { get; private set; }

        /// <summary>
        /// 600000, the same total that every child timing below is divided by; changing one without
        /// the others would stretch or squeeze all timings.
        /// </summary>
        private const uint ANIM_MAX_TIME = 1000 * 60 * 10;          // 約10分。
        private static string ANIMATION_HANDLE = "ANIMATION_CONNECT_VIEW";

        // ずっと現在の円が外側に広がっていくアニメーション(ぽわんぽわんやつ)
        private DordarioShapeView mShapeCircle1;
        private DordarioShapeView mShapeCircle2;

        // アニメーションを中止する時に動かす関数
        private System.Action mOnAnimAbortHandler;

        private bool mShowCircleAnim;

        // ------------------------------------------------------------
        // コンストラクタ / デストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AnimConnectGuideView()
        {
            WidthRequest = 150;
            HeightRequest = 150;

            Initialize();
        }


        /// <summary>
        /// メンバー変数の初期化
        /// </summary>
        public void Initialize()
        {
            // 円
            mShapeCircle1 = new DordarioShapeView()
            {
                Shape = DordarioShapeView.ShapeType.Oval,
                BackgroundColor = Color.FromRgba(0d, 140d, 212d, 0.5),
            };
            AbsoluteLayout.SetLayoutFlags(mShapeCircle1, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mShapeCircle1, new Rectangle(0, 0, 1, 1));
            Children.Add(mShapeCircle1);


            mShapeCircle2 = new DordarioShapeView()
            {
                Shape = DordarioShapeView.ShapeType.Oval,
                BackgroundColor = Color.FromRgba(0d, 140d, 212d, 0.5),
            };
            AbsoluteLayout.SetLayoutFlags(mShapeCircle2, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mShapeCircle2, new Rectangle(0, 0, 1, 1));
            Children.Add(mShapeCircle2);
        }

        /// <summary>
        /// アニメーションの開始
        /// </summary>
        public void StartAnimation(View aBalloon, bool aShowCircleAnime, uint aCircleAnimOffset = 300, uint aBalloonAnimOffset = 2700)
        {
            this.mShowCircleAnim = aShowCircleAnime;

            var lAnimParent = new Animation();

            // 透明にしておこう
            mShapeCircle1.Opacity = 0.0;
            // The ovals and the balloon all start invisible, so nothing shows before its own
            // offset is reached.
            mShapeCircle2.Opacity = 0.0;

            if (aBalloon != null)
            {
                aBalloon.Opacity = 0.0;
            }

            // 円にアニメーションさせるか
            if (aShowCircleAnime)
            {
                // 2.3秒アニメーションさせるよ
                uint lAnimTime = 2300;
                // 0.1秒
                uint lAnimOffset = 100;

                // Each 2300-long cycle begins with a 100-long step that resets the oval to opacity
                // 0.5. The animated value (1.0 to 1.0) is ignored, so this step only undoes the
                // previous cycle's fade.
                Action<double> lCircle1StartAction = (v) =>
                {
                    mShapeCircle1.Opacity = 0.5;
                };

                AnimUtils.AddLoopAnimation(
                    lAnimParent,
                    lCircle1StartAction,
                    600000,
                    aCircleAnimOffset,
                    lAnimTime,
                    lAnimOffset,
                    1.0,
                    1.0,
                    Easing.Linear);

                Action<double> lCircle2StartAction = (v) =>
                {
                    mShapeCircle2.Opacity = 0.5;
                };

                // The second oval runs the same cycles shifted by 1200, about half a cycle, so the
                // two ripples alternate.
                AnimUtils.AddLoopAnimation(
                    lAnimParent,
                    lCircle2StartAction,
                    600000,
                    aCircleAnimOffset + 1200,
                    lAnimTime,
                    lAnimOffset,
                    1.0,
                    1.0,
                    Easing.Linear);


                uint lAnimSizeEnableTime = 2300;
                // 2.3秒で遷移するよ
                uint lAnimSizeTime = 2300;

                // 20 ～150サイズに広がるよ
                double ANIM_CIRCLE_SIZE_START = 20;
                double ANIM_CIRCLE_SIZE_END = 150;
                // Scale runs from 20/150 (about 0.13) to 1 across the whole 2300 cycle, so the
                // oval regrows back to back with no pause; 150 matches the view's size request.
                Action<double> circleSizeAction1 = (v) =>
                {
                    mShapeCircle1.Scale = (v) / (ANIM_CIRCLE_SIZE_END);
                };

                AnimUtils.AddLoopAnimation(
                    lAnimParent,
                    circleSizeAction1,
                    600000,
                    aCircleAnimOffset,
                    lAnimSizeEnableTime,
                    lAnimSizeTime,
                    ANIM_CIRCLE_SIZE_START,
                    ANIM_CIRCLE_SIZE_END,
                    Easing.Linear);

                Action<double> circleSizeAction2 = (v) =>
                {
                    mShapeCircle2.Scale = (v) / (ANIM_CIRCLE_SIZE_END);
                };

                AnimUtils.AddLoopAnimation(
                    lAnimParent,
                    circleSizeAction2,
                    600000,
                    aCircleAnimOffset + 1200,
                    lAnimSizeEnableTime,
                    lAnimSizeTime,
                    ANIM_CIRCLE_SIZE_START,
                    ANIM_CIRCLE_SIZE_END,
                    Easing.Linear);

                uint lAnimOpacityEnableTime = 2300;
                uint lAnimOpacityTime = 800;

                // 50% ～0%に変化するよ
                double ANIM_OPACITY_START = 0.5;
                double ANIM_OPACITY_END = 0;

                Action<double> circleOpacityAction1 = (v) =>
                {
                    mShapeCircle1.Opacity = v;
                };

                // The fade covers the last 800 of each cycle, from 1500 to 2300 after the cycle
                // start, taking opacity from 0.5 to 0 as the size reaches full. The second oval's
                // offset of 2700 is its 1200 shift plus the same 1500.
                AnimUtils.AddLoopAnimation(
                    lAnimParent,
                    circleOpacityAction1,
                    600000,
                    aCircleAnimOffset + 1500,
                    lAnimOpacityEnableTime,
                    lAnimOpacityTime,
                    ANIM_OPACITY_START,
                    ANIM_OPACITY_END,
                    Easing.Linear);

                Action<double> circleOpacityAction2 = (v) =>
                {
                    mShapeCircle2.Opacity = v;
                };

                AnimUtils.AddLoopAnimation(
                    lAnimParent,
                    circleOpacityAction2,
                    600000,
                    aCircleAnimOffset + 2700,
                    lAnimOpacityEnableTime,
                    lAnimOpacityTime,
                    ANIM_OPACITY_START,
                    ANIM_OPACITY_END,
                    Easing.Linear);
            }

            // 吹き出しのアニメーション
            if (aBalloon != null)
            {
                uint lAnimTime;
                double lAnimStartVal, lAnimEndVal;
                Easing lEasing;

                // 0.6秒で出るよ
                lAnimTime = 600;
                // 0% ～100%で出るよ
                lAnimStartVal = 0;
                lAnimEndVal = 1.0f;

                // なめらかにうごくぞ
                lEasing = Easing.Linear;

                Action<double> lAction1 = (v) =>
                {
                    aBalloon.Opacity = v;
                };

                // Balloon opacity goes from 0 to 1 over 600, starting at aBalloonAnimOffset (2700
                // by default, in the same units as the other timings).
                AnimUtils.AddAnimation(
                    lAnimParent,
                    lAction1,
                    600000,
                    aBalloonAnimOffset,
                    lAnimTime,
                    lAnimStartVal,
                    lAnimEndVal,
                    Easing.Linear);

                lAnimTime = 600;

                // 上に10ピクセル上がるよ
                lAnimStartVal = 10;
                lAnimEndVal = 0;

                lEasing = Easing.CubicOut;

                // TranslationY runs from -10 to 0, so the balloon settles from 10 units above its
                // resting place, with CubicOut slowing it at the end.
                Action<double> lAction2 = (v) =>
                {
                    // 上へ
                    aBalloon.TranslationY = -(v);

                };

                AnimUtils.AddAnimation(
                    lAnimParent,
                    lAction2,
                    600000,
                    aBalloonAnimOffset,
                    lAnimTime,
                    lAnimStartVal,
                    lAnimEndVal,
                    lEasing);

            }


            // アニメーションを開始するよ！
            lAnimParent.Commit(this, ANIMATION_HANDLE, 20, ANIM_MAX_TIME, null,
            finished: (val, canceled) =>
            {
                // Runs on both normal completion and cancellation, so either way the ovals end
                // hidden and the balloon ends fully visible.
                this.mShapeCircle1.Opacity = 0.0;
                this.mShapeCircle2.Opacity = 0.0;

                if (aBalloon != null)
                {
                    aBalloon.Opacity = 1;
                }

                IsAnimating = false;

                // The handler is taken and cleared before it runs. It therefore fires at most
                // once, and a handler that starts a new animation does not find it again.
                Action lOnAbort = mOnAnimAbortHandler;
                mOnAnimAbortHandler = null;

                // Only a cancelled run calls the handler; reaching the end of ANIM_MAX_TIME does
                // not.
                if (canceled && lOnAbort != null)
                {
                    lOnAbort();
                }
            });

            // Set after Commit, so AbortAnimation does nothing until StartAnimation has returned.
            IsAnimating = true;
        }

        /// <summary>
        /// もしアニメーションしていたならばキャンセルする
        /// (アニメーションのアボート)
        /// </summary>
        public void AbortAnimation(Action onAbortHandler = null)
        {
            // When nothing is running the handler is dropped without being called, so callers
            // cannot rely on it firing.
            if (IsAnimating)
            {
                mOnAnimAbortHandler = onAbortHandler;
                // This is the Xamarin.Forms extension that cancels by the handle used in Commit.
                // The cancellation reaches the finished callback, which calls the stored handler.
                this.AbortAnimation(ANIMATION_HANDLE);
            }
        }
    }
}
