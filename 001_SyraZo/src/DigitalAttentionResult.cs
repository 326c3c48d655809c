/*
 * Carries the outcome of one DigitalAttention check to the UI: which screens to show, the chosen
 * warning number, a log string and the callbacks to run on user actions. The UI calls the public
 * SetTo methods when the user closes a screen or opens the support center, and these raise
 * internal events that DigitalAttention filled with persistence callbacks.
 */
using System;
using System.Collections.Generic;

namespace SyraZo
{
    public class DigitalAttentionResult
    {
        /// <summary>
        /// Every assignment is also written to the debug log.
        /// </summary>
        public string AlgorithmLog
        {
            get { return mLog; }
            internal set
            {
                Log.Debug(Library.TAG, $"DigitalAttention algorithm log: {value}");
                mLog = value;
            }
        }
        private string mLog;
        /// <summary>
        /// Remains -1 unless a charge warning is set; SetMagneticFieldEvent leaves it unchanged.
        /// </summary>
        public int AlgorithmNum { get; internal set; } = -1;
        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check and does
        /// nothing when no callback is attached.
        /// </summary>
        internal event EventHandler OnClosedChargeWarning = (sender, args) => { };
        internal event EventHandler OnShownSupportCenter = (sender, args) => { };
        internal event EventHandler OnClosedMagneticField = (sender, args) => { };
        public readonly ISet<DigitalAttentionDisplayType> DisplayTypeSet = new HashSet<DigitalAttentionDisplayType>();

        public void SetToCloseChargeWarning()
        {
            Log.Debug(Library.TAG, "DigitalAttentionResult SetToCloseChargeWarning()");
            OnClosedChargeWarning(this, null);
        }

        public void SetToShowSupportCenter()
        {
            Log.Debug(Library.TAG, "DigitalAttentionResult SetToShowSupportCenter()");
            OnShownSupportCenter(this, null);
        }

        public void SetToCloseMagneticField()
        {
            Log.Debug(Library.TAG, "DigitalAttentionResult SetToCloseMagneticField()");
            OnClosedMagneticField(this, null);
        }

        /// <summary>
        /// Attaches the same callback to both events, so either closing the warning or opening the
        /// support center runs it; doing both runs it twice.
        /// </summary>
        internal void SetChargeWarninEvent(int algorithmNum, EventHandler callback)
        {
            DisplayTypeSet.Add(DigitalAttentionDisplayType.ChargeWarning);
            AlgorithmNum = algorithmNum;
            OnClosedChargeWarning += callback;
            OnShownSupportCenter += callback;
        }

        internal void SetChargeWarningAndSupportCenterEvent(int algorithmNum, EventHandler chargeWarningCallback, EventHandler supportCenterCallback)
        {
            DisplayTypeSet.Add(DigitalAttentionDisplayType.ChargeWarning);
            DisplayTypeSet.Add(DigitalAttentionDisplayType.SupportCenter);
            AlgorithmNum = algorithmNum;
            OnClosedChargeWarning += chargeWarningCallback;
            OnShownSupportCenter += supportCenterCallback;
        }

        internal void SetMagneticFieldEvent(EventHandler callback)
        {
            DisplayTypeSet.Add(DigitalAttentionDisplayType.MagneticField);
            OnClosedMagneticField += callback;
        }
    }
}
