/*
 * Holds process-wide instrument state in static fields and acts as an event hub between the BERT,
 * DSO and eye-capture parts of the program. Other classes read and write the connection settings,
 * board identity, clock frequencies and eight-entry arrays directly, and ML_Wrapper writes
 * Board_Id and Board_Model_Number. The Si5436Mode property mirrors a value held by a UI control
 * and marshals each access onto that control's dispatcher thread. Each On... method raises its
 * event with a null sender and null arguments. Three of them set a flag while their handlers run,
 * so a handler that raises the same event again is ignored.
 */
using System;
using System.Collections.Generic;

namespace ML
{
    public static class FenlatoFrameVariables
    {
        #region application specifid enumarted variables or data structures
        /// <summary>
        /// Optional UI control; while it is null, Si5436Mode reads and writes only its cached
        /// backing field.
        /// </summary>
        public static UC_Instrument_Connect_Interface UC_Instrument_Connect_Interface;

        /// <summary>
        /// ML_Wrapper takes this lock around its native connect, register-access and disconnect
        /// calls, so those calls never overlap across threads.
        /// </summary>
        public static object ConnectionLockMonitor = new object();

        public static ML_Wrapper TDA_Wrapper = new ML_Wrapper();

        public static bool IsFPGABased = false;

        public static bool IsUsingPresets = false;

        public static double Fin_BERT = 50;
        public static double Fout_BERT = 250;

        public static double Fin_DSO = 156.25;
        public static double Fout_DSO = 55.0;

        /// <summary>
        /// Stays -1 until ML_Wrapper.ReadBoardID or ReadModelNumber reads a value; both reset their
        /// field to -1 before each attempt, so -1 after a call means nothing was read in time.
        /// </summary>
        public static int Board_Id = -1;
        public static int Board_Model_Number = -1;

        public static int GuiPresetIndex = 12;

        public static bool isTimeDomainAnalyserGui = false;

        public static string IP = "172.16.101.12";

        public static double BERT_line_rate = 0;
        public static double BERT_clock_out = 0;

        public static bool BER_FECMode = false;

        public static int[] THDTxRateFactor = new int[] { 1, 1, 1, 1, 1, 1, 1, 1 };
        public static int[] THD_Channels = new int[] { -1, -1, -1, -1, -1, -1, -1, -1 };
        public static THDChannel THD_ChanIdx = THDChannel.Unsupported;

        public static int[] PatternLength = new int[] { 127, 127, 127, 127, 127, 127, 127, 127 };

        public static SignalCoding BERT_SignalCoding = SignalCoding.NRZ;

        public static List<int> scopeChannels = new List<int>();

        /// <summary>
        /// Reentrancy flags for the three guarded On... methods below; each is true only while that
        /// event's handlers are running.
        /// </summary>
        private static bool IsExecutingDsoLoopbackConnectNeedsBertReset = false;
        private static bool IsExecutingBertLineRateStarting = false;
        private static bool IsExecutingBertLineRateComplete = false;
        #endregion

        private static Si5436Mode _Si5436Mode;

        public static event EventHandler OnScopeChannelsUpdate;

        public static void UpdateScopeChannel()
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot cause a null reference.
            EventHandler handler = OnScopeChannelsUpdate;
            if (handler != null)
            {
                handler(null, null);
            }
        }

        public static Si5436Mode Si5436Mode
        {
            get
            {
                // Dispatcher.Invoke runs synchronously on the control's thread, so the cache is
                // refreshed before it is returned; without a control, the last value set (or the
                // enum default) is returned.
                if (UC_Instrument_Connect_Interface != null)
                {
                    UC_Instrument_Connect_Interface.Dispatcher.Invoke(new Action(() =>
                    {
                        _Si5436Mode = UC_Instrument_Connect_Interface.Si5436Mode;
                    }));
                }
                return _Si5436Mode;
            }
            set
            {
                // The cache is written before marshalling, so the getter still returns the new
                // value when no control is attached.
                _Si5436Mode = value;
                if (UC_Instrument_Connect_Interface != null)
                {
                    UC_Instrument_Connect_Interface.Dispatcher.Invoke(new Action(() =>
                    {
                        UC_Instrument_Connect_Interface.Si5436Mode = value;
                    }));
                }
            }
        }

        /// <summary>
        /// Lets BERT line-rate handlers detect that they are running inside a
        /// DsoLoopbackConnectNeedsBertReset dispatch.
        /// </summary>
        public static bool IsBertApplyLineRateInitiatedFromDSO
        {
            get { return IsExecutingDsoLoopbackConnectNeedsBertReset; }
        }

        public static event EventHandler DsoLoopbackConnectNeedsBertReset;

        public static void OnDsoLoopbackConnectNeedsBertReset()
        {
            // If a handler raises this event again, the flag makes the nested call do nothing; the
            // finally block clears the flag even when a handler throws, so later calls are not
            // blocked.
            if (DsoLoopbackConnectNeedsBertReset != null && !IsExecutingDsoLoopbackConnectNeedsBertReset)
            {
                IsExecutingDsoLoopbackConnectNeedsBertReset = true;
                try
                {
                    DsoLoopbackConnectNeedsBertReset(null, null);
                }
                finally
                {
                    IsExecutingDsoLoopbackConnectNeedsBertReset = false;
                }
            }
        }

        public static event EventHandler BertLineRateStarting;

        public static void OnBertLineRateStarting()
        {
            if (BertLineRateStarting != null && !IsExecutingBertLineRateStarting)
            {
                IsExecutingBertLineRateStarting = true;
                try
                {
                    BertLineRateStarting(null, null);
                }
                finally
                {
                    IsExecutingBertLineRateStarting = false;
                }
            }
        }

        public static event EventHandler BertLineRateComplete;

        public static void OnBertLineRateComplete()
        {
            if (BertLineRateComplete != null && !IsExecutingBertLineRateComplete)
            {
                IsExecutingBertLineRateComplete = true;
                try
                {
                    BertLineRateComplete(null, null);
                }
                finally
                {
                    IsExecutingBertLineRateComplete = false;
                }
            }
        }

        public static event EventHandler DsoLoopbackConnectNeedsPatternReset;

        public static void OnDsoLoopbackConnectNeedsPatternReset()
        {
            // Unlike the three methods above, this one has no reentrancy flag, so a handler that
            // raises it again runs nested.
            if (DsoLoopbackConnectNeedsPatternReset != null)
            {
                DsoLoopbackConnectNeedsPatternReset(null, null);
            }
        }

        public delegate void OptimizationTxHandler(bool is7taps, List<int> channels);

        public static event OptimizationTxHandler OnTxOptimization;

        public static void OnTxOptimizationStart(bool is7taps, List<int> channels)
        {
            OptimizationTxHandler handler = OnTxOptimization;
            if (handler != null)
            {
                handler(is7taps, channels);
            }
        }

        /// <summary>
        /// One captured eye: x and y value lists, a crossing x position and FFE tap values,
        /// delivered together in a list through OnEyeCapture.
        /// </summary>
        public struct EyeInfo
        {
            public List<double> xvalues;
            public List<double> yvalues;
            public double crossingX;
            public List<double> ffeTaps;
        }

        public delegate void EyeCaptureHandler(List<EyeInfo> eyeInfo);

        public static event EyeCaptureHandler OnEyeCapture;

        public static void OnEyeCaptureUpdate(List<EyeInfo> eyeInfo)
        {
            EyeCaptureHandler handler = OnEyeCapture;
            if (handler != null)
            {
                handler(eyeInfo);
            }
        }

    };


}
