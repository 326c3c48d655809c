/*
 * Drives a hand-setting session with a connected watch. Init turns on notifications for the
 * hand-set characteristic and sends HandSetIn; Close sends HandSetOut and turns them off;
 * subclasses supply the motors, move controllers and mode writes. Each write queues a callback,
 * and the matching response handler takes callbacks from the front of that queue. Hand movement
 * runs on 10 ms main-thread timers that step a HandMoveController and publish hand angles through
 * OnHandAngleUpdated. A stopwatch shared under a lock, plus a token for each start, tracks how
 * long a press has lasted and which speed level applies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using SyraZo.Internal;
using Xamarin.Forms;
using static SyraZo.WatchConstants;

namespace SyraZo {
	/// <summary>
	/// 針合わせ制御
	/// </summary>
	public abstract class HandSetController {
		/** 針合わせの初期化完了イベント */
		public event EventHandler<WriteHandSetResponseEventArgs> OnHandSetInitialized = delegate { };

		/** 針合わせの終了完了イベント */
		public event EventHandler<WriteHandSetResponseEventArgs> OnHandSetClosed = delegate { };

		/** 針の角度更新（指針表示を更新する）通知イベント */
		public event EventHandler<HandAngleUpdateEventArgs> OnHandAngleUpdated = delegate { };

		/** 針の移動速度レベル更新（UI表示などを更新する）通知イベント */
		public event EventHandler<HandMoveLevelUpdateEventArgs> OnHandMoveLevelUpdated = delegate { };

		/** 全ての針が標準位置に戻っている状態に更新した通知イベント */
		public event EventHandler<HandStandardPositionUpdateEventArgs> OnHandStandardPositionUpdated = delegate { };

		/** デバッグログ更新イベント */
		public event EventHandler<HandSetDumpLogEventArgs> OnHandSetDumpLogUpdated = delegate { };

		/** watchからのレスポンスを非同期にして、コールバックを模擬的に使用していたのを分かり易くする為の管理用リスト */
		private readonly List<Action<GattResult>> mWatchWriteResponseActionList = new List<Action<GattResult>>();

		/// <summary>
		/// Handlers that run once, on the next HandSetSetting update notification.
		/// WatchOnUpdatedResponse clears the list after running them, so a handler must be added
		/// again to see a later update.
		/// </summary>
		internal List<Action<UpdatedResponseEventArgs>> WatchUpdatedActionList { get; } = new List<Action<UpdatedResponseEventArgs>>();

		/** watchからのレスポンスを非同期にして、コールバックを模擬的に使用していたのを分かり易くする為の管理用リスト */
		private readonly List<Action<GattResult>> mWatchWriteCCCResponseActionList = new List<Action<GattResult>>();

		/// <summary>
		/// Elapsed milliseconds of the current left/right press select the move speed level.
		/// IsRunning also serves as the flag for whether hands are moving.
		/// </summary>
		private readonly Stopwatch mMoveHandStopwatch = new Stopwatch();
		private readonly object mMoveHandStopwatchLock = new object();
		/// <summary>
		/// Identifies the most recent StartMoveHand. A timer whose captured token no longer matches
		/// stops itself, so after a restart only one timer moves hands.
		/// </summary>
		private object mMoveHandToken;
		/// <summary>
		/// Starts true. Each timer step updates it from the motor, and StopMoveHand and
		/// InvokeOnHandAngleUpdated send it out again.
		/// </summary>
		private bool mIsHandOnStandardPosition = true;

		protected readonly ConnectingWatch mWatch;

		protected HandSetController(ConnectingWatch watch) {
			mWatch = watch;
		}

		internal void NotifyOnHandAngleUpdated(List<HandAngle> handAngleList) {
			var args = new HandAngleUpdateEventArgs();
			args.HandAngleList = handAngleList;
			OnHandAngleUpdated(this, args);
		}

		/// <summary>
		/// Builds one angle for each hand this motor drives, using the motor's current step. A null
		/// motor raises no event.
		/// </summary>
		internal void NotifyOnHandAngleUpdatedOnMotor(Motor motor) {
			if (motor == null) {
				return;
			}

			var handAngleList = new List<HandAngle>();
			foreach (var hand in motor.Hands) {
				var handAngle = new HandAngle {
					HandType = hand.HandType,
					Angle = motor.GetAngle(hand),
				};
				handAngleList.Add(handAngle);
			}
			NotifyOnHandAngleUpdated(handAngleList);
		}

		internal void NotifyOnHandStandardPositionUpdated(bool isHandOnStandardPosition) {
			// The value is stored before the event fires, so later re-broadcasts repeat whatever
			// was last passed here.
			mIsHandOnStandardPosition = isHandOnStandardPosition;
			var args = new HandStandardPositionUpdateEventArgs();
			args.IsHandOnStandardPosition = isHandOnStandardPosition;
			OnHandStandardPositionUpdated(this, args);
		}

		internal void NotifyOnHandSetDumpLogUpdated(string log) {
			var args = new HandSetDumpLogEventArgs();
			args.Log = log;
			OnHandSetDumpLogUpdated(this, args);
		}

		private void NotifyOnHandSetDumpLogUpdated(string prefix, WatchSettingForHandSetData data) {
			var str = new StringBuilder();
			str.Append(prefix);
			// Bytes become space-separated hex, so 0x01 0x2A gives "01 2A". One line follows for
			// each command, with its numeric id, motor number and counter.
			str.Append(BitConverter.ToString(data.Value).Replace("-", " "));
			for (int i = 0; i < data.Commands.Count; i++) {
				var command = data.Commands[i];
				str.Append(Environment.NewLine);
				str.Append("   Command").Append(i);
				str.Append(" command-id:").Append((int)command.CommandId);
				str.Append(" motor:").Append(command.MotorNum);
				str.Append(" counter:").Append(command.Counter);
			}
			NotifyOnHandSetDumpLogUpdated(str.ToString());
		}

		/**
		 針合わせを開始する
		 OnHandSetInitialized、OnHandAngleUpdatedが反応する
		 */
		public void Init() {
			NotifyOnHandSetDumpLogUpdated("--- Init ---");
			// Subscribed before the CCCD write so that the descriptor response can reach the
			// queued callback. The chain continues only on success, each failure removes the
			// handlers this chain added, and OnHandSetInitialized fires once on every path.
			mWatch.OnWriteCCCResponse += WatchOnWriteCCCResponse;
			WriteEnabledCCCDescriptor(true, cccResult => {
				if (cccResult == GattResult.Success) {
					mWatch.OnWriteResponse += WatchOnWriteResponse;

					var data = new WatchSettingForHandSetData();
					data.Commands.Add(new HandSetCommand {
						CommandId = HandSetCommandId.HandSetIn,
					});
					WriteHandSetData(data, result => {
						if (result == GattResult.Success) {
							mWatch.OnUpdatedResponse += WatchOnUpdatedResponse;
						} else {
							mWatch.OnWriteCCCResponse -= WatchOnWriteCCCResponse;
							mWatch.OnWriteResponse -= WatchOnWriteResponse;
						}
						var args = new WriteHandSetResponseEventArgs();
						args.Result = result;
						OnHandSetInitialized(this, args);
					});
				} else {
					mWatch.OnWriteCCCResponse -= WatchOnWriteCCCResponse;
					var args = new WriteHandSetResponseEventArgs();
					args.Result = cccResult;
					OnHandSetInitialized(this, args);
				}
			});
		}

		/** 
		 針合わせを終了する
		 OnHandSetClosedが反応する
		*/
		public void Close() {
			NotifyOnHandSetDumpLogUpdated("--- Close ---");
			// Teardown runs in the reverse order of Init. The CCC descriptor is disabled whatever
			// HandSetOut returned, and OnHandSetClosed carries only the CCCD write result.
			mWatch.OnUpdatedResponse -= WatchOnUpdatedResponse;
			var data = new WatchSettingForHandSetData();
			data.Commands.Add(new HandSetCommand {
				CommandId = HandSetCommandId.HandSetOut,
			});
			WriteHandSetData(data, result => {
				mWatch.OnWriteResponse -= WatchOnWriteResponse;

				WriteEnabledCCCDescriptor(false, cccResult => {
					mWatch.OnWriteCCCResponse -= WatchOnWriteCCCResponse;
					var args = new WriteHandSetResponseEventArgs();
					args.Result = cccResult;
					OnHandSetClosed(this, args);
				});
			});
		}

		/**
		 秒針だけが指しているような状態にする（それように使用した物も含む）
		 */
		public void SetSelectHandAngle() {
			var handAngleList = new List<HandAngle>();
			var setHandTypes = new HashSet<HandType>();
			// Every motor moves to its select-hand step before angles are read. When several
			// motors list the same hand type, only the first motor's angle is reported.
			foreach (var m in Watchface.Motors) {
				m.SetSelectHandStep();
				foreach (var hand in m.Hands) {
					if (setHandTypes.Contains(hand.HandType)) {
						continue;
					}
					var handAngle = new HandAngle {
						HandType = hand.HandType,
						Angle = m.GetAngle(hand),
					};
					handAngleList.Add(handAngle);
					setHandTypes.Add(hand.HandType);
				}
			}
			NotifyOnHandAngleUpdated(handAngleList);
		}

		/** 
		 画面に表示された状態の指針を表示するのに、OnHandAngleUpdatedイベントを発行する
		 */
		public void InvokeOnHandAngleUpdated() {
			// Uses the same first-motor-wins de-duplication as SetSelectHandAngle without moving
			// any motor, then resends the stored standard-position state.
			var handAngleList = new List<HandAngle>();
			var setHandTypes = new HashSet<HandType>();
			foreach (var m in Watchface.Motors) {
				foreach (var hand in m.Hands) {
					if (setHandTypes.Contains(hand.HandType)) {
						continue;
					}
					var handAngle = new HandAngle {
						HandType = hand.HandType,
						Angle = m.GetAngle(hand),
					};
					handAngleList.Add(handAngle);
					setHandTypes.Add(hand.HandType);
				}
			}
			NotifyOnHandAngleUpdated(handAngleList);
			NotifyOnHandStandardPositionUpdated(mIsHandOnStandardPosition);
		}


		/** 秒針の移動を開始する */
		public void StartMoveHandLeft() {
			StartMoveHand(false);
		}

		/** 秒針の移動を開始する */
		public void StartMoveHandRight() {
			StartMoveHand(true);
		}

		private void StartMoveHand(bool moveRight) {
			lock (mMoveHandStopwatchLock) {
				// A press while hands are already moving resets the stopwatch and raises the
				// standard-position event. The lock is re-entrant, so calling StopMoveHand inside
				// it does not block, and the new token below makes the old timer exit.
				if (mMoveHandStopwatch.IsRunning) {
					StopMoveHand();
				}

				var moveLevel = HandMoveLevel.Level1;
				var controller = GetHandMoveController(moveLevel, moveRight);
				// If there is no Level1 controller, nothing starts: the stopwatch stays stopped
				// and no timer is created.
				if (controller == null) {
					return;
				}

				mMoveHandStopwatch.Start();
				var token = new object();
				mMoveHandToken = token;
				// Lets the first tick take one step even when the current level's numeric value is
				// not above zero.
				var first = true;
				StartMainThreadTimer(() => {
					long ms;
					lock (mMoveHandStopwatchLock) {
						if (!mMoveHandStopwatch.IsRunning || mMoveHandToken != token) {
							return;
						}
						ms = mMoveHandStopwatch.ElapsedMilliseconds;
					}
					var newLevel = HandMoveLevel.Level1;
					// Picks the highest member whose numeric value is no more than the elapsed
					// milliseconds, never going below Level1. The enum values therefore act as
					// elapsed-time thresholds, and members at or below the current pick are
					// skipped.
					var levels = (HandMoveLevel[])Enum.GetValues(typeof(HandMoveLevel));
					foreach (var l in levels) {
						if (newLevel >= l) {
							continue;
						}
						if (l > (HandMoveLevel)ms) {
							continue;
						}
						newLevel = l;
					}

					// A new level brings in a controller for that speed. If the subclass returns
					// null for it, ticks continue but no step is taken.
					var changeLevel = (moveLevel != newLevel);
					if (changeLevel) {
						moveLevel = newLevel;
						controller = GetHandMoveController(moveLevel, moveRight);
					}

					// After the first tick, a step happens only while the chosen level's numeric
					// value is above zero.
					if (newLevel > 0 || first) {
						if (controller != null) {
							controller.Move();
							NotifyOnHandAngleUpdatedOnMotor(controller.Motor);
							mIsHandOnStandardPosition = controller.Motor.IsStepOnStandardPosition;
						}
					}

					if (changeLevel) {
						var args = new HandMoveLevelUpdateEventArgs();
						args.HandMoveLevel = moveLevel;
						OnHandMoveLevelUpdated(this, args);
					}
					first = false;
				}, () => {
					lock (mMoveHandStopwatchLock) {
						return mMoveHandStopwatch.IsRunning && mMoveHandToken == token;
					}
				});
			}
		}

		/** 秒針の移動を停止する */
		public void StopMoveHand() {
			// Reset zeroes the elapsed time, so the next press starts again at Level1. The
			// standard-position event fires even if nothing was moving.
			lock (mMoveHandStopwatchLock) {
				if (mMoveHandStopwatch.IsRunning) {
					mMoveHandStopwatch.Stop();
					mMoveHandStopwatch.Reset();
				}
			}
			NotifyOnHandStandardPositionUpdated(mIsHandOnStandardPosition);
		}

		/** 自動針合わせ可能な指針種類判断 */
		public virtual bool IsEnableAutomaticHandSet(HandType handType) {
			// The base class supports no automatic hand setting, and the three methods below throw
			// InvalidOperationException unless a subclass overrides them.
			return false;
		}

		/** 
		 自動針合わせを開始する
		*/
		public virtual void WritePrepareAutomaticHandSet(HandType handType) {
			throw new InvalidOperationException("Unsupported automatic handset. handType=" + handType);
		}

		/** 
		 自動針合わせを実行する。
		*/
		public virtual void WriteStartAutomaticHandSet() {
			throw new InvalidOperationException("WriteStartAutomaticHandSet() Invalid state for start automatic handset.");
		}

		/** 
		 自動針合わせ用に腕時計から送られた海外ホーム日周表時針のAM/PM結果を書き込む
		*/
		public virtual void SetWatchHomeTimeHour24HandAmPmResult(bool isAm) {
			throw new InvalidOperationException("SetWatchHomeTimeHour24HandAmPmResult() Invalid state for start automatic handset.");
		}

		/** 指針設定値を書き込む */
		internal void WriteHandSetData(WatchSettingForHandSetData data, Action<GattResult> resultAction) {
			NotifyOnHandSetDumpLogUpdated("write ", data);
			// The callback is queued before the write is sent, so even an immediate response finds
			// it. Callbacks run in the order their writes were queued.
			mWatchWriteResponseActionList.Add(resultAction);
			mWatch.WriteCharacteristic(data);
		}

		/// WatchSettingForHandSetCCCからの状態変更通知設定
		/// 最初にこれを有効にしないとwatchからの通知がななれない
		private void WriteEnabledCCCDescriptor(bool enabled, Action<GattResult> resultAction) {
			NotifyOnHandSetDumpLogUpdated("write CCCD enabled:" + enabled);
			mWatchWriteCCCResponseActionList.Add(resultAction);
			mWatch.WriteEnabledCCCDescriptor(GattTarget.HandSetSetting, enabled);
		}

		/// <summary>
		/// Ignores targets other than HandSetSetting and drops a response when the queue is empty.
		/// Responses are matched to callbacks by position, so they must arrive in the order the
		/// writes were sent.
		/// </summary>
		private void WatchOnWriteResponse(object sender, WriteResponseEventArgs e) {
			if (e.Target != GattTarget.HandSetSetting) {
				return;
			}
			if (mWatchWriteResponseActionList.Count > 0) {
				var action = mWatchWriteResponseActionList[0];
				mWatchWriteResponseActionList.RemoveAt(0);
				action(e.Result);
			}
		}

		/// <summary>
		/// Uses the same front-of-queue matching as WatchOnWriteResponse, but for descriptor writes
		/// and with its own queue.
		/// </summary>
		private void WatchOnWriteCCCResponse(object sender, WriteResponseEventArgs e) {
			if (e.Target != GattTarget.HandSetSetting) {
				return;
			}
			if (mWatchWriteCCCResponseActionList.Count > 0) {
				var action = mWatchWriteCCCResponseActionList[0];
				mWatchWriteCCCResponseActionList.RemoveAt(0);
				action(e.Result);
			}
		}

		/// <summary>
		/// Logs the notified bytes, then runs every queued update handler and clears the list.
		/// </summary>
		private void WatchOnUpdatedResponse(object sender, UpdatedResponseEventArgs e) {
			if (e.Target != GattTarget.HandSetSetting) {
				return;
			}
			NotifyOnHandSetDumpLogUpdated("updated ", new WatchSettingForHandSetData(e.Value));
			foreach (var action in WatchUpdatedActionList) {
				action(e);
			}
			WatchUpdatedActionList.Clear();
		}

		/** メインスレッドで定期的に処理する */
		private void StartMainThreadTimer(Action action, Func<bool> checkRunning) {
			// Device.StartTimer repeats while the callback returns true. The check before the
			// action skips the step for a run that has stopped, and the check after it ends the
			// timer as soon as the run is over.
			Device.StartTimer(TimeSpan.FromMilliseconds(10), () => {
				if (!checkRunning()) {
					return false;
				}

				action();
				return checkRunning();
			});
		}

		/// <summary>
		/// Steps the controller every 10 ms until EqualsToStep and publishes the motor's angles on
		/// each tick. The callback runs once: at once if the controller is already at its step,
		/// otherwise on the tick that reaches it.
		/// </summary>
		internal void AnimateHandAngle(HandMoveController controller, Action callback) {
			if (controller.EqualsToStep) {
				callback();
				return;
			}
			StartMainThreadTimer(() => {
				controller.Move();
				NotifyOnHandAngleUpdatedOnMotor(controller.Motor);
				if (controller.EqualsToStep) {
					callback();
				}
			}, () => {
				return !controller.EqualsToStep;
			});
		}

		internal abstract Watchface Watchface { get; }

		/** 針合わせするモーターを切り替えているカウンタを取得する */
		public abstract int CounterOnHandSetMode { get; }

		/** 針合わせにモーターを切り替える回数の情報 */
		public abstract List<HandSetWriteCounter> WriteCounterOnHandSetMode { get; }

		/** 針合わせモードへ切り替える */
		public abstract void WriteEnterHandSetMode(HandType handType);

		/** 時計の針をコントロールするモードを終了する */
		public abstract void WriteLeaveHandSetMode();

		/** 秒針の移動コントローラを取得する */
		internal abstract HandMoveController GetHandMoveController(HandMoveLevel level, bool moveRight);

		/** 針合わせする */
		public abstract void WriteHandSet();

		/** 針合わせモードへの切り替え完了イベント */
		public abstract event EventHandler<WriteHandSetResponseEventArgs> OnWatchEnterHandSetModeCompleted;

		/** 針合わせモードの終了完了イベント */
		public abstract event EventHandler<WriteHandSetResponseEventArgs> OnWatchLeaveHandSetModeCompleted;

		/** 針合わせ完了イベント */
		public abstract event EventHandler<WriteHandSetResponseEventArgs> OnWatchHandSetCompleted;

		/** 自動針合わせ準備の完了イベント */
		public abstract event EventHandler<WriteHandSetResponseEventArgs> OnWatchPrepareAutomaticHandSetCompleted;

		/** 海外ホーム日周表時針のAM/PM確認イベント */
		public abstract event EventHandler<EventArgs> OnWatchHomeTimeHour24HandAmPmAsked;

		/** 
		 針合わせ制御用のインスタンスを作成するファクトリー
		 @param watch 接続する腕時計
		 @return 制御用インスタンス
		*/
		public static HandSetController CreateHandSetController(ConnectingWatch watch) {
			// Returns a HandSetControllerVer1 built on the given watch.
			return new HandSetControllerVer1(watch);
		}
	}
}
