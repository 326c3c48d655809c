using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SyraZo;

namespace EvtaBex
{
    /// <summary>
    /// カードアイテム
    /// </summary>
    public class CardItem : IDisposable
    {
		/// <summary>
		/// カードの要素
		/// </summary>
		public readonly List<CardItemElement> Elements = new List<CardItemElement>();

		public virtual CardNavigationControl CardNavigation {
			get;
			set;
		}

        /// <summary>
        /// タブ タイトル
        /// </summary>
        public string TabTitle { get; set; }

        /// <summary>
        /// タブ タイトル（電池残量表示用）
        /// </summary>
        public string TabTitleOffImage { get; set; }

        /// <summary>
        /// タブ タイトル 幅
        /// </summary>
        public double TabTitleWidth { get; set; }

        /// <summary>
        /// タブ タイトル 高さ
        /// </summary>
        public double TabTitleHeight { get; set; }

        /// <summary>
        /// ナビゲーション左ボタン画像
        /// </summary>
        public ImageSource LeftNavigationButtonImage { get; set; }

        /// <summary>
        /// ナビゲーション右ボタン画像
        /// </summary>
        public ImageSource RightNavigationButtonImage { get; set; }

        /// <summary>
        /// カルーセルのスワイプアニメーション時間（ミリ秒）
        /// </summary>
        public uint SwipeAnimDuration { get; set; }

        /// <summary>
        /// カードの表示アニメーション時間（ミリ秒）
        /// </summary>
        public uint PageShowAnimDuration { get; set; }

        /// <summary>
        /// カードの非表示アニメーション時間（ミリ秒）
        /// </summary>
        public uint PageHideAnimDuration { get; set; }

        /// <summary>
        /// ページでのアニメーションを実行する。
        /// </summary>
        /// <param name="aCardIndex"></param>
        /// <param name="aPrevCardIndex"></param>
        /// <param name="time"></param>
        protected void AnimatePageCard(uint aCardIndex, uint aPrevCardIndex, double time)
        {
            // The two index arguments are ignored; every registered page animation is driven with
            // the same time, exactly as the single-argument overload does.
            foreach (CardAnimation item in mPageCardAnimation)
            {
                item.Animate(time);
            }
        }

        /// <summary>
        /// レイアウト表示更新要求を受信したことがあるかどうか
        /// </summary>
        internal bool IsLayoutChanged { get; set; }

        /// <summary>
        /// UI 要素に対応する情報を探す。
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public CardItemElement FindElement(View view)
        {
			// Compares views by reference and returns the first match, or null when the view
			// belongs to no element of this card.
			return Elements.Find(obj => obj.View == view);
        }

        /// <summary>
        /// UI 要素の表示・非表示を設定する。
        /// カードに所属する UI 要素の「IsVisible」プロパティが調整される。
        /// </summary>
        /// <param name="isVisible"></param>
        /// <param name="isPageTransition"></param>
        public virtual void SetElementVisibilities(bool isVisible, bool isPageTransition = false)
        {
			// Both flags apply the same value to every element; isPageTransition is only
			// meaningful to overrides.
			foreach (var element in Elements)
            {
				// Elements without a view are skipped, so an entry may be registered before its
				// view exists.
				if (element.View != null)
				{
					element.View.IsVisible = isVisible;
				}
            }
        }

		/// <summary>
		/// UI 要素の操作を有効・無効に設定する。
		/// カードに所属する UI 要素の「IsEnabled」プロパティが調整される。
		/// </summary>
		/// <param name="isEnabled"></param>
		public virtual void SetElementEnabled(bool isEnabled)
		{
			foreach (var element in Elements)
			{
				if (element.View != null)
				{
					element.View.IsEnabled = isEnabled;
				}
			}
		}

		/// <summary>
        /// レイアウト表示を更新する。
        /// </summary>
        /// <param name="parentWidth"></param>
        /// <param name="parentHeight"></param>
        public virtual void LayoutContents(double parentWidth, double parentHeight)
        {
            // Only records that a layout request arrived; the sizes are left for overrides, which
            // should call the base so the flag stays accurate.
            IsLayoutChanged = true;
        }

        /// <summary>
        /// 左側のナビゲーションボタンが押されたときのコールバック
        /// </summary>
        public virtual void OnLeftNavigationClicked() { }

        /// <summary>
        /// 右側のナビゲーションボタンが押されたときのコールバック
        /// </summary>
        public virtual void OnRightNavigationClicked() { }

        /// <summary>
        /// 表示開始時の呼び出し
        /// </summary>
        public virtual void OnAppearingStarted(bool isPageTransition = false) { }

        /// <summary>
        /// 表示完了時の呼び出し
        /// </summary>
        public virtual void OnAppearingFinished()
        {
            // 表示画面が切り替わったので自動切断のタイマをリスタートする。
            var watch = BLEManager.Instance.ConnectingWatch;
            // Null when no watch is connected, so appearing without a link is a no-op rather than
            // a failure.
            watch?.KeepConnection();
        }

        /// <summary>
        /// 非表示開始時の呼び出し
        /// </summary>
        public virtual void OnDisappearingStarted(bool isPageTransition = false) { }

        /// <summary>
        /// 非表示完了時の呼び出し
        /// </summary>
        public virtual void OnDisappearingFinished() { }

        /// <summary>
        /// バックボタン押下時の呼び出し
        /// </summary>
        public virtual bool OnBackButtonPressed()
        {
            // ナビゲーションを行わない場合はfalseを返す
            return false;
        }

        /// <summary>
        /// このオブジェクトが使用している資源を破棄する。
        /// </summary>
        public void Dispose()
        {
            // Dispose has no finalizer or disposed flag, so calling it twice runs DisposeItem
            // twice; overrides of DisposeItem must tolerate that.
            DisposeItem();
        }

        protected virtual void DisposeItem() {}

        /// <summary>
        /// スワイプアニメーション処理を「DoAnimation()」におまかせする場合は、この関数
        /// を使ってアニメーション処理を登録する。
        /// </summary>
        /// <param name="aCardAnimation"></param>
        protected void AddSwipeCardAnimation(CardAnimation aCardAnimation)
        {
            // Duplicates are not filtered; adding the same animation twice makes it animate twice
            // per frame.
            mSwipeCardAnimation.Add(aCardAnimation);
        }

        /// <summary>
        /// ページでのアニメーション処理を「DoAnimation()」におまかせする場合は、この
        /// 関数を使ってアニメーション処理を登録する。
        /// </summary>
        /// <param name="aCardAnimation"></param>
        protected void AddPageCardAnimation(CardAnimation aCardAnimation)
        {
            mPageCardAnimation.Add(aCardAnimation);
        }

        /// <summary>
        /// ページ遷移のアニメーションを開始する。
        /// </summary>
        /// <param name="willAppear"></param>
        /// <param name="aAnimate"></param>
        public virtual void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            // Clearing both lists here means animations registered for the previous transition
            // never run again; subclasses that override this must call the base first and register
            // their animations afterwards, or the new ones would be wiped.
            mPageCardAnimation.Clear();
            mSwipeCardAnimation.Clear();
        }

        /// <summary>
        /// スワイプで入れ替えるアニメーションを実行する。
        /// </summary>
        /// <param name="time"></param>
        public void AnimateSwipeCard(double time)
        {
            // Iterates the live list, so registering or clearing animations from inside an Animate
            // callback throws for a modified collection.
            foreach (CardAnimation item in mSwipeCardAnimation)
            {
                item.Animate(time);
            }
        }

        /// <summary>
        /// ページ遷移のアニメーションを実行する。
        /// </summary>
        /// <param name="time"></param>
        public void AnimatePageCard(double time)
        {
            // Same time value is passed to each animation in registration order.
            foreach (CardAnimation item in mPageCardAnimation)
            {
                item.Animate(time);
            }
        }

        /// <summary>
        /// ページ遷移に使ったアニメーションの終了処理を行う。
        /// </summary>
        public virtual void OnTransitionAnimationFinished(bool willAppear) { }

        /// <summary>
        /// アニメーション処理が途中で中断されたときに呼ばれる。
        /// </summary>
        /// <param name="name"></param>
        public virtual void OnAnimationAborted(string name) { }

        /// <summary>
        /// Starts as an empty rectangle at the origin until a caller assigns the watch area.
        /// </summary>
        public Rectangle WatchBounds { get; set; } = Rectangle.Zero;

        //--------------------------------------------------
        // private variables
        //--------------------------------------------------

        private List<CardAnimation> mSwipeCardAnimation = new List<CardAnimation>();
        /// <summary>
        /// Both lists are created once and only cleared, never replaced, so they are never null.
        /// </summary>
        private List<CardAnimation> mPageCardAnimation = new List<CardAnimation>();
    }
}
