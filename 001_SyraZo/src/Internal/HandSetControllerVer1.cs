/*
 * Runs manual and automatic hand setting for one connected watch, using a watchface chosen from
 * the watch model in the constructor. Manual mode is held in mTargetMotor: WriteEnterHandSetMode
 * sets it, and WriteHandSet, GetHandMoveController and WriteLeaveHandSetMode need it set; failures
 * and leaving clear it. Automatic setting must run WritePrepareAutomaticHandSet first, because
 * that call stores mAutomaticHandSetMotor on success; WriteStartAutomaticHandSet and the AM/PM
 * answer then read that motor. Several operations finish in two stages: the write callback reports
 * only failures, and success comes from a later watch notification handled by an action queued in
 * WatchUpdatedActionList. Each outcome is reported through one of the Completed events.
 */
namespace SyraZo.Internal
{
    using System;
    using System.Collections.Generic;

    /// <summary>Class for hand set of HandSetController Ver1.</summary>
    internal class HandSetControllerVer1 : HandSetController
    {
        /// <summary>Watchface.</summary>
        private readonly Watchface mWatchface;

        /// <summary>Motor on hand set mode.</summary>
        private Motor mTargetMotor = null;

        /// <summary>Motor on hand set afer automatic mode.</summary>
        private Motor mAutomaticHandSetMotor = null;

        /// <summary>
        /// Called when watch result of enter set hand mode.
        /// </summary>
        public override event EventHandler<WriteHandSetResponseEventArgs> OnWatchEnterHandSetModeCompleted = (sender, args) => { };

        /// <summary>
        /// Called when watch result of leave set hand mode.
        /// </summary>
        public override event EventHandler<WriteHandSetResponseEventArgs> OnWatchLeaveHandSetModeCompleted = (sender, args) => { };

        /// <summary>
        /// Called when watch result of hand set.
        /// </summary>
        public override event EventHandler<WriteHandSetResponseEventArgs> OnWatchHandSetCompleted = (sender, args) => { };

        /// <summary>
        /// Called when watch result of set hand automatically.
        /// </summary>
        public override event EventHandler<WriteHandSetResponseEventArgs> OnWatchPrepareAutomaticHandSetCompleted = (sender, args) => { };

        /// <summary>
        /// Called when watch ask if hour24 hand is AM or PM.
        /// </summary>
        public override event EventHandler<EventArgs> OnWatchHomeTimeHour24HandAmPmAsked = (sender, args) => { };

        /// <summary>Gets counter of hand on adjusting mode.</summary>
        public override int CounterOnHandSetMode => mTargetMotor == null ? 0 : mTargetMotor.Step;

        /// <summary>Gets hand set command of write counter on handset mode.</summary>
        public override List<HandSetWriteCounter> WriteCounterOnHandSetMode
        {
            // The field is read once into tmpMotor, so the null check and later uses see the same
            // motor even if a write callback clears mTargetMotor while this runs.
            get
            {
                // Outside manual mode the list stays empty.
                var results = new List<HandSetWriteCounter>();
                var tmpMotor = mTargetMotor;
                if (tmpMotor != null)
                {
                    // The commands are built from both the current Step and the standard position
                    // step; each command becomes one motor number and counter pair, with the
                    // unsigned counter cast to int.
                    var cmds = tmpMotor.GetHandSetData(HandSetCommandId.SendSetPosition, tmpMotor.Step, tmpMotor.StandardPositionStep);
                    foreach (HandSetCommand cmd in cmds.Commands)
                    {
                        results.Add(new HandSetWriteCounter { MotorNum = cmd.MotorNum, Counter = (int)cmd.Counter });
                    }
                }
                return results;
            }
        }

        /// <summary>Gets watchface.</summary>
        internal override Watchface Watchface => mWatchface;

        /// <summary>Initializes a new instance of <see cref="HandSetControllerVer1" />.</summary>
        /// <param name="watch">Connected watch object.</param>
        public HandSetControllerVer1(ConnectingWatch watch)
            : base(watch)
        {
            // Several models share one watchface class, and some classes also take the model to
            // tell them apart; a model not listed throws NotSupportedException, so every
            // constructed controller has a watchface.
            switch (watch.WatchModel)
            {
                case WatchConstants.WatchModel.EQB_501:
                case WatchConstants.WatchModel.QXMJ5:
                case WatchConstants.WatchModel.QXMJ6:
                case WatchConstants.WatchModel.QXMJ8:
                    mWatchface = new WatchfaceEQB501();
                    break;

                case WatchConstants.WatchModel.SHB_100:
                    mWatchface = new WatchfaceSHB100();
                    break;

                case WatchConstants.WatchModel.GPW_2000:
                case WatchConstants.WatchModel.QXMJ3:
                    mWatchface = new WatchfaceGPW2000();
                    break;

                case WatchConstants.WatchModel.OCW_G2000:
                    mWatchface = new WatchfaceOCWG2000();
                    break;

                case WatchConstants.WatchModel.MRG_G2000:
                    mWatchface = new WatchfaceMRGG2000();
                    break;

                case WatchConstants.WatchModel.MRG_B1000:
                case WatchConstants.WatchModel.OCW_S4000:
                case WatchConstants.WatchModel.MTG_B1000:
                case WatchConstants.WatchModel.OCW_T3000:
                case WatchConstants.WatchModel.QXMJ7:
                    mWatchface = new WatchfaceQW5526(watch.WatchModel);
                    break;

                case WatchConstants.WatchModel.LIW_B1000:
                    mWatchface = new WatchfaceQW5526LIWB1000();
                    break;

                case WatchConstants.WatchModel.GBA_800:
                case WatchConstants.WatchModel.BSA_B100:
                case WatchConstants.WatchModel.GMA_B800:
                    mWatchface = new WatchfaceQW5554();
                    break;

                case WatchConstants.WatchModel.GST_B100:
                    mWatchface = new WatchfaceQW5513();
                    break;

                case WatchConstants.WatchModel.GR_B100:
                case WatchConstants.WatchModel.ECB_800:
                case WatchConstants.WatchModel.ECB_900:
                case WatchConstants.WatchModel.GST_B200:
                    mWatchface = new WatchfaceQW5536(watch.WatchModel);
                    break;

                case WatchConstants.WatchModel.GWR_B1000:
                case WatchConstants.WatchModel.OCW_T200:
                case WatchConstants.WatchModel.LIW_B1100:
                    mWatchface = new WatchfaceQW5588(watch.WatchModel);
                    break;

                case WatchConstants.WatchModel.OCW_S5000:
                case WatchConstants.WatchModel.OCW_B1200:
                    mWatchface = new WatchfaceQW5603(watch.WatchModel);
                    break;

                case WatchConstants.WatchModel.GG_B100:
                case WatchConstants.WatchModel.PRT_B50:
                    mWatchface = new WatchfaceQW5594();
                    break;

                case WatchConstants.WatchModel.OCW_B1300:
                case WatchConstants.WatchModel.OCW_B1400:
                    mWatchface = new WatchfaceQW5597(watch.WatchModel);
                    break;

                case WatchConstants.WatchModel.EQB_1000:
                    mWatchface = new WatchfaceQW5604();
                    break;

                default:
                    throw new NotSupportedException($"HandSetControllerVer1 Unsupported. model={watch.WatchModel}");
            }
        }

        /// <summary>Notify <see cref="WriteHandSetResponseEventArgs" />.</summary>
        /// <param name="handler">Event handler.</param>
        /// <param name="result">Sent data result.</param>
        private void NotifyWriteEventHandler(EventHandler<WriteHandSetResponseEventArgs> handler, WatchConstants.GattResult result)
        {
            // Every Completed event starts with an empty handler, so Invoke works even when
            // nothing has subscribed.
            var eventArgs = new WriteHandSetResponseEventArgs { Result = result };
            handler.Invoke(this, eventArgs);
        }

        /// <summary>Get motor from hand type.</summary>
        /// <param name="handType">Hand type.</param>
        /// <returns>Motor corresponds to handType.</returns>
        private Motor GetMotorFromHand(HandType handType)
        {
            // The search goes through Watchface.Motors in order and returns the first motor
            // carrying the hand type. If a type sits on more than one motor, the earlier motor
            // wins; if no motor has it, the result is null, which callers treat as an unsupported
            // hand.
            foreach (Motor motor in Watchface.Motors)
            {
                foreach (Hand hand in motor.Hands)
                {
                    if (hand.HandType == handType)
                    {
                        return motor;
                    }
                }
            }

            return null;
        }

        /// <summary>Write enter hand set mode.</summary>
        /// <param name="handType">Hand type.</param>
        public override void WriteEnterHandSetMode(HandType handType)
        {
            // Only one motor can be in manual mode at a time; the caller must leave the mode
            // before entering it again.
            if (mTargetMotor != null)
            {
                throw new InvalidOperationException("WriteEnterHandSetMode() Already HandSetMode.");
            }

            // Entering manual mode drops any automatic preparation, so later automatic start and
            // AM/PM calls fall back to the base class.
            mAutomaticHandSetMotor = null;
            var targetMotor = GetMotorFromHand(handType);
            if (targetMotor == null)
            {
                throw new ArgumentException($"WriteEnterHandSetMode() Invalid HandType. handType={handType}");
            }

            // The motor is stored before any write so CounterOnHandSetMode and the move
            // controllers can use it right away; every failure path below sets it back to null.
            mTargetMotor = targetMotor;

            // 標準位置から補正量を計算
            targetMotor.UpdateStandardPositionStep(mWatch.HTCityTimeInfo.DateTime);
            // The displayed step begins at the computed standard position, so the user's
            // adjustment starts from where the hand should stand now.
            targetMotor.Step = targetMotor.StandardPositionStep;

            // Listeners get the new hand angle and the standard-position state before anything is
            // sent to the watch.
            NotifyOnHandAngleUpdatedOnMotor(targetMotor);
            NotifyOnHandStandardPositionUpdated(true);

            var cmds = new WatchSettingForHandSetData();
            // First write: SetPosition for the chosen motor, with counter 0.
            cmds.Commands.Add(new HandSetCommand { CommandId = HandSetCommandId.SetPosition, MotorNum = targetMotor.MotorNum, Counter = 0 });
            WriteHandSetData(
                cmds, id2Result =>
                {
                    // If the first write fails, the mode is cancelled and the failure is reported;
                    // the second write is never sent.
                    if (id2Result != WatchConstants.GattResult.Success)
                    {
                        mTargetMotor = null;
                        NotifyWriteEventHandler(OnWatchEnterHandSetModeCompleted, id2Result);
                        return;
                    }

                    // Success is not taken from the second write's callback but from the watch's
                    // next update notification. That notification clears the mode only on failure
                    // and always reports its result.
                    var id8DataCallback = new Action<UpdatedResponseEventArgs>(args =>
                    {
                        if (args.Result != WatchConstants.GattResult.Success)
                        {
                            mTargetMotor = null;
                        }

                        NotifyWriteEventHandler(OnWatchEnterHandSetModeCompleted, args.Result);
                    });

                    // The handler is queued before the second write is sent, so a notification
                    // that arrives quickly is still caught.
                    WatchUpdatedActionList.Add(id8DataCallback);

                    // Second write: SendSetPosition with only the standard position step, which
                    // makes the watch hand show the same spot as the app.
                    var cmds1 = targetMotor.GetHandSetData(HandSetCommandId.SendSetPosition, targetMotor.StandardPositionStep);
                    WriteHandSetData(
                        cmds1, id8Result =>
                        {
                            // A successful write reports nothing here. On failure the queued
                            // handler is removed so a stray notification cannot raise a second
                            // completion for the same call.
                            if (id8Result != WatchConstants.GattResult.Success)
                            {
                                mTargetMotor = null;
                                WatchUpdatedActionList.Remove(id8DataCallback);
                                NotifyWriteEventHandler(OnWatchEnterHandSetModeCompleted, id8Result);
                            }
                        });
                });
        }

        /// <summary>Write leave hand set mode.</summary>
        public override void WriteLeaveHandSetMode()
        {
            // Leaving without entering is rejected by throwing rather than by an event.
            if (mTargetMotor == null)
            {
                throw new InvalidOperationException("WriteLeaveHandSetMode() not enter HandSetMode.");
            }

            var cmds = new WatchSettingForHandSetData();
            // NormalPosition is sent with motor 0 and counter 0, not the target motor's number.
            cmds.Commands.Add(new HandSetCommand { CommandId = HandSetCommandId.NormalPosition, MotorNum = 0, Counter = 0 });
            WriteHandSetData(
                cmds, result =>
                {
                    // The mode is cleared whatever the result, so after a failed leave the
                    // controller still counts as out of manual mode.
                    mTargetMotor = null;
                    NotifyWriteEventHandler(OnWatchLeaveHandSetModeCompleted, result);
                });
        }

        /// <summary>HandMoveController for controlling rate.</summary>
        /// <param name="level">Level of move angle.</param>
        /// <param name="moveRight">True if move hand to right, else to left.</param>
        /// <returns>HandMoveController, null if level is invalid. </returns>
        internal override HandMoveController GetHandMoveController(HandMoveLevel level, bool moveRight)
        {
            // Unlike the write methods, this case logs a warning and returns null instead of
            // throwing.
            var tmpMotor = mTargetMotor;
            if (tmpMotor == null)
            {
                Log.Warn(Library.TAG, "GetHandMoveController() not enter HandSetMode.");
                return null;
            }

            var result = tmpMotor.GetHandMoveController(level);
            // Moving right keeps the motor's AddStepOnMoveRight flag and moving left inverts it.
            // For example, if the flag is false, moving right gives StepAdd false and moving left
            // gives true.
            result.StepAdd = moveRight ? tmpMotor.AddStepOnMoveRight : !tmpMotor.AddStepOnMoveRight;
            return result;
        }

        /// <summary>Write hand set.</summary>
        public override void WriteHandSet()
        {
            // The motor is captured once; all the callbacks below use this copy rather than the
            // field.
            var tmpMotor = mTargetMotor;
            if (tmpMotor == null)
            {
                throw new InvalidOperationException("WriteHandSet() not enter HandSetMode.");
            }

            // The appointment raises OnWatchHandSetCompleted only after both the app-side
            // animation and the watch-side final write have finished, in whichever order they end.
            // The reported result is the watch's.
            var appointment = new AppWatchApointment(result =>
            {
                NotifyWriteEventHandler(OnWatchHandSetCompleted, result);
            });

            // After the watch confirms the position, SendNormalPosition is written with the
            // standard position step. That write's result completes the watch side of the
            // appointment.
            var id8DataCallback = new Action<UpdatedResponseEventArgs>(args =>
            {
                // A failed notification is reported directly. The appointment's watch side then
                // never finishes, so the animation's later OnAppFinish does not report a second
                // time.
                if (args.Result != WatchConstants.GattResult.Success)
                {
                    NotifyWriteEventHandler(OnWatchHandSetCompleted, args.Result);
                    return;
                }

                var cmds = tmpMotor.GetHandSetData(HandSetCommandId.SendNormalPosition, tmpMotor.StandardPositionStep);
                WriteHandSetData(
                    cmds, result =>
                    {
                        appointment.OnWatchFinish(result);
                    });
            });

            // The handler is queued before the write so the notification cannot be missed.
            WatchUpdatedActionList.Add(id8DataCallback);

            // The user-chosen Step is sent together with the standard position step.
            var cmds1 = tmpMotor.GetHandSetData(HandSetCommandId.SendSetPosition, tmpMotor.Step, tmpMotor.StandardPositionStep);
            WriteHandSetData(
                cmds1, id8Result =>
                {
                    if (id8Result != WatchConstants.GattResult.Success)
                    {
                        // On failure the handler is removed and the failure is reported. The
                        // animation still finishes, but the appointment stays silent because the
                        // watch side is never marked done.
                        WatchUpdatedActionList.Remove(id8DataCallback);
                        NotifyWriteEventHandler(OnWatchHandSetCompleted, id8Result);
                    }
                });

            // The animation starts right after the write is queued and runs alongside it, moving
            // the shown hand back to the standard position at Level3. Its end marks the app side
            // done and flags the standard position as updated.
            var level = HandMoveLevel.Level3;
            var moveController = tmpMotor.GetHandMoveController(level);
            moveController.ToStep = tmpMotor.StandardPositionStep;
            AnimateHandAngle(moveController, () =>
            {
                appointment.OnAppFinish();
                NotifyOnHandStandardPositionUpdated(true);
            });
        }

        /// <summary>Called when motor contains hand supports automatic handset.</summary>
        /// <param name="handType">Hand type.</param>
        /// <returns>True if hand is enable automatic handset, else false.</returns>
        public override bool IsEnableAutomaticHandSet(HandType handType)
        {
            // A hand type that no motor carries gives false instead of throwing.
            var motor = GetMotorFromHand(handType);
            return (motor != null) && (motor.AutomaticHandSetType != AutomaticHandSetType.Unsupport);
        }

        /// <summary>Write automatic handset preparation.</summary>
        /// <param name="handType">Hand type.</param>
        public override void WritePrepareAutomaticHandSet(HandType handType)
        {
            var targetMotor = GetMotorFromHand(handType);
            // Unknown or unsupported hands go to the base class and leave mAutomaticHandSetMotor
            // unchanged.
            if (targetMotor == null || !IsEnableAutomaticHandSet(handType))
            {
                base.WritePrepareAutomaticHandSet(handType);
                return;
            }

            var motors = new List<Motor>();
            // EachAutomatic affects only the target motor; any other supported type collects every
            // motor marked AllAutomatic.
            if (targetMotor.AutomaticHandSetType == AutomaticHandSetType.EachAutomatic)
            {
                motors.Add(targetMotor);
            }
            else
            {
                foreach (var motor in Watchface.Motors)
                {
                    if (motor.AutomaticHandSetType == AutomaticHandSetType.AllAutomatic)
                    {
                        motors.Add(motor);
                    }
                }
            }

            var angles = new List<HandAngle>();
            // A hand type carried by several motors is reported once, with the angle from the
            // first listed motor that has it. For example, if motors A and B both carry type X,
            // only A's angle is sent.
            var hadHandTypes = new HashSet<HandType>();
            foreach (var motor in motors)
            {
                foreach (var hand in motor.Hands)
                {
                    if (hadHandTypes.Contains(hand.HandType))
                    {
                        continue;
                    }

                    var angle = new HandAngle { HandType = hand.HandType, Angle = motor.GetAngle(hand) };
                    angles.Add(angle);
                    hadHandTypes.Add(hand.HandType);
                }
            }

            // The angles are sent to listeners before the watch is contacted, whatever the write's
            // later result.
            NotifyOnHandAngleUpdated(angles);

            var cmds = new WatchSettingForHandSetData();
            // SetPosition with counter 0 is written for the target motor even when the whole
            // AllAutomatic group is affected.
            cmds.Commands.Add(new HandSetCommand { CommandId = HandSetCommandId.SetPosition, MotorNum = targetMotor.MotorNum, Counter = 0 });
            WriteHandSetData(
                cmds, result =>
                {
                    if (result == WatchConstants.GattResult.Success)
                    {
                        // The motor is stored only on success, so after a failed preparation
                        // WriteStartAutomaticHandSet falls back to the base class.
                        mAutomaticHandSetMotor = targetMotor;
                    }

                    NotifyWriteEventHandler(OnWatchPrepareAutomaticHandSetCompleted, result);
                });
        }

        /// <summary>Write autoamtic handset start.</summary>
        public override void WriteStartAutomaticHandSet()
        {
            var tmpMotor = mAutomaticHandSetMotor;
            if (tmpMotor == null)
            {
                base.WriteStartAutomaticHandSet();
                return;
            }

            var cmds = new WatchSettingForHandSetData();
            // EachAutomatic starts a search on that motor's number; otherwise one search for all
            // motors is started with motor 0.
            var type = tmpMotor.AutomaticHandSetType;
            if (type == AutomaticHandSetType.EachAutomatic)
            {
                cmds.Commands.Add(new HandSetCommand { CommandId = HandSetCommandId.StartEachAutomaticSearch, MotorNum = tmpMotor.MotorNum, Counter = 0 });
            }
            else
            {
                cmds.Commands.Add(new HandSetCommand { CommandId = HandSetCommandId.StartAllAutomaticSearch, MotorNum = 0, Counter = 0 });
            }

            Action<UpdatedResponseEventArgs> resultDataCallback = null;
            resultDataCallback = new Action<UpdatedResponseEventArgs>(args =>
            {
                // Connection checking stays off from a successful start write until this
                // notification arrives, and is turned back on whatever the outcome.
                mWatch.EnableCheckConnectionProcess = true;
                if (args.Result != WatchConstants.GattResult.Success)
                {
                    NotifyWriteEventHandler(OnWatchHandSetCompleted, args.Result);
                    return;
                }

                // Result serves as a marker for no recognised outcome; only the first command in
                // the notification payload is examined.
                HandSetCommandId automaticSearchResult = HandSetCommandId.Result;
                var handSetData = new WatchSettingForHandSetData(args.Value);
                if (0 < handSetData.Commands.Count)
                {
                    var cmd = handSetData.Commands[0];
                    if ((cmd.CommandId == HandSetCommandId.ResultAutomaticSearchSucceed) ||
                        (cmd.CommandId == HandSetCommandId.ResultAutomaticSearchFailed))
                    {
                        automaticSearchResult = cmd.CommandId;
                    }
                }

                // A payload with no commands, or one whose first command is neither outcome, is
                // reported as Failed without writing NormalPosition.
                if (automaticSearchResult == HandSetCommandId.Result)
                {
                    Log.Warn(Library.TAG, "WriteStartAutomaticHandSet unknown handset command.");
                    NotifyWriteEventHandler(OnWatchHandSetCompleted, WatchConstants.GattResult.Failed);
                    return;
                }

                // NormalPosition is written after both a successful and a failed search, returning
                // the hands to normal display.
                var cmds2 = new WatchSettingForHandSetData();
                cmds2.Commands.Add(new HandSetCommand { CommandId = HandSetCommandId.NormalPosition, MotorNum = 0, Counter = 0 });
                WriteHandSetData(
                    cmds2, normalPosResult =>
                    {
                        // A failed search reports Failed even if the NormalPosition write
                        // succeeded; a successful search reports that write's own result.
                        var tmpResult = automaticSearchResult == HandSetCommandId.ResultAutomaticSearchSucceed ? normalPosResult : WatchConstants.GattResult.Failed;
                        var dhMotor = GetMotorFromHand(HandType.HomeTimeHour24);
                        // When the watch has a 24-hour home-time hand with post-automatic data,
                        // that motor is put into set position and the app is asked for AM or PM.
                        // Completion is then left to SetWatchHomeTimeHour24HandAmPmResult.
                        if ((tmpResult == WatchConstants.GattResult.Success) && (dhMotor != null) && (dhMotor.HandSetHour24AfterAutomatic != null))
                        {
                            var cmds3 = new WatchSettingForHandSetData();
                            cmds3.Commands.Add(new HandSetCommand { CommandId = HandSetCommandId.SetPosition, MotorNum = dhMotor.MotorNum, Counter = 0 });
                            WriteHandSetData(
                                cmds3,
                                setPosResult => {
                                    if (setPosResult == WatchConstants.GattResult.Success)
                                    {
                                        // OnWatchHandSetCompleted is not raised on this path; it
                                        // comes after the AM/PM answer is written.
                                        OnWatchHomeTimeHour24HandAmPmAsked.Invoke(this, new EventArgs());
                                        return;
                                    }

                                    NotifyWriteEventHandler(OnWatchHandSetCompleted, setPosResult);
                                });
                            return;
                        }

                       NotifyWriteEventHandler(OnWatchHandSetCompleted, tmpResult);
                    });
            });

            WatchUpdatedActionList.Add(resultDataCallback);
            WriteHandSetData(
                cmds, startResult =>
            {
                if (startResult != WatchConstants.GattResult.Success)
                {
                    // If the start write fails, the result handler is removed and connection
                    // checking is never switched off.
                    WatchUpdatedActionList.Remove(resultDataCallback);
                    NotifyWriteEventHandler(OnWatchHandSetCompleted, startResult);
                    return;
                }

                mWatch.EnableCheckConnectionProcess = false;
            });
        }

        /// <summary>Called when AM/PM selection result received from watch.</summary>
        /// <param name="isAm">True if hour 24 hand is AM, else false.</param>
        public override void SetWatchHomeTimeHour24HandAmPmResult(bool isAm)
        {
            // Without a prepared automatic motor, the answer goes to the base class.
            if (mAutomaticHandSetMotor == null)
            {
                base.SetWatchHomeTimeHour24HandAmPmResult(isAm);
                return;
            }

            var motorHour24 = GetMotorFromHand(HandType.HomeTimeHour24);
            // Here the state is inconsistent with the model's watchface, and the method throws
            // rather than writing.
            if (motorHour24 == null || motorHour24.HandSetHour24AfterAutomatic == null)
            {
                throw new InvalidOperationException("Unsupported Hour24 hand set after automatic.");
            }

            var hour24 = motorHour24.HandSetHour24AfterAutomatic;
            var cmds = new WatchSettingForHandSetData();
            // The AM or PM step from the post-automatic data becomes the motor's counter in one
            // SendNormalPosition command.
            cmds.Commands.Add(new HandSetCommand { CommandId = HandSetCommandId.SendNormalPosition, MotorNum = motorHour24.MotorNum, Counter = (uint)(isAm ? hour24.AmStep : hour24.PmStep) });
            WriteHandSetData(
                cmds, sendNormalPosResult =>
            {
                // This write's result is the final completion of the automatic hand set.
                NotifyWriteEventHandler(OnWatchHandSetCompleted, sendNormalPosResult);
            });
        }

        /// <summary>Callback of app or watch appointment.</summary>
        /// <param name="result">Command Result.</param>
        private delegate void AppWatchApointmentCallback(WatchConstants.GattResult result);

        /// <summary>App or watch appointment.</summary>
        private class AppWatchApointment
        {
            /// <summary>Callback of app or watch appointment.</summary>
            private AppWatchApointmentCallback mCallback;

            /// <summary>Result of app or watch appointment.</summary>
            private WatchConstants.GattResult mResult;

            /// <summary>Flag of app finished a process.</summary>
            private bool mAppFlag = false;

            /// <summary>Flag of watch finished a process.</summary>
            private bool mWatchFlag = false;

            /// <summary>Initializes a new instance of <see cref="AppWatchApointment" />.</summary>
            /// <param name="callback">Callback of app or watch appointment.</param>
            public AppWatchApointment(AppWatchApointmentCallback callback)
            {
                mCallback = callback;
            }

            /// <summary>Process when app process finished.</summary>
            public void OnAppFinish()
            {
                // Marking the app side done may trigger the callback if the watch side is already
                // done.
                mAppFlag = true;

                NotifyCallbackIfNeeded();
            }

            /// <summary>Process when watch process finished.</summary>
            /// <param name="result">Command Result.</param>
            public void OnWatchFinish(WatchConstants.GattResult result)
            {
                mWatchFlag = true;
                // The stored result is what the callback passes on, so the watch's result decides
                // the outcome.
                mResult = result;

                NotifyCallbackIfNeeded();
            }

            /// <summary>Notify appoinment result if both app and watch finished a process.</summary>
            private void NotifyCallbackIfNeeded()
            {
                // The callback runs only when both sides are done. In WriteHandSet each side
                // finishes at most once, so it fires at most once, triggered by whichever side
                // ends second.
                if (mAppFlag && mWatchFlag)
                {
                    mCallback(mResult);
                }
            }
        }
    }
}
