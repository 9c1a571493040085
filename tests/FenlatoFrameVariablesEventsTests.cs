/*
 * Tests the static events of FenlatoFrameVariables by subscribing handlers through reflection and
 * calling each event's raiser. The tests check that every raiser reaches its subscribers in order
 * and with its arguments. They also check that three of the raisers ignore a nested raise from
 * their own handler while the pattern-reset raiser does not, that the DSO line-rate flag is set
 * only while the bert-reset handlers run, and that a guarded event recovers after a handler
 * throws. Every subscription is removed in a finally block, because the events are static and
 * would otherwise outlive the test.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ML;
using Xunit;

namespace ML.Tests
{
    public class FenlatoFrameVariablesEventsTests
    {
        /// <summary>
        /// The raiser of an EventHandler event, which is named On followed by the event's name.
        /// </summary>
        private static Action Raiser(string eventName)
        {
            // For example, "BertLineRateStarting" finds the public OnBertLineRateStarting. Binding
            // it to Action works only for a static method with no parameters.
            return (Action)Delegate.CreateDelegate(typeof(Action), typeof(FenlatoFrameVariables).GetMethod("On" + eventName));
        }

        /// <summary>
        /// Runs the action with the handler subscribed to the event, then unsubscribes it.
        /// </summary>
        private static void WhileSubscribed(string eventName, EventHandler handler, Action action)
        {
            EventInfo info = typeof(FenlatoFrameVariables).GetEvent(eventName);
            // The target is null because the events are static.
            info.AddEventHandler(null, handler);
            try
            {
                action();
            }
            finally
            {
                // The handler is removed even if the action throws, so later tests never see it.
                info.RemoveEventHandler(null, handler);
            }
        }

        [Fact]
        public void EachRaiserReachesItsSubscribersWithItsArguments()
        {
            List<string> calls = new List<string>();
            List<int> channels = new List<int> { 1, 3 };
            List<FenlatoFrameVariables.EyeInfo> eyes = new List<FenlatoFrameVariables.EyeInfo>();
            EventHandler scope = (s, e) => calls.Add("scope");
            // The comparison c == channels is a reference check, so it proves the raiser passes on
            // the caller's list itself rather than another list.
            FenlatoFrameVariables.OptimizationTxHandler tx = (is7taps, c) => calls.Add("tx " + is7taps + " " + (c == channels));
            FenlatoFrameVariables.EyeCaptureHandler eye = e => calls.Add("eye " + (e == eyes));
            Action raiseAll = () =>
            {
                // This raises OnScopeChannelsUpdate. The calls come in the same order as the
                // expected entries in calls.
                FenlatoFrameVariables.UpdateScopeChannel();
                FenlatoFrameVariables.OnDsoLoopbackConnectNeedsBertReset();
                FenlatoFrameVariables.OnBertLineRateStarting();
                FenlatoFrameVariables.OnBertLineRateComplete();
                FenlatoFrameVariables.OnDsoLoopbackConnectNeedsPatternReset();
                FenlatoFrameVariables.OnTxOptimizationStart(true, channels);
                FenlatoFrameVariables.OnEyeCaptureUpdate(eyes);
            };

            FenlatoFrameVariables.OnScopeChannelsUpdate += scope;
            FenlatoFrameVariables.OnTxOptimization += tx;
            FenlatoFrameVariables.OnEyeCapture += eye;
            try
            {
                // The nesting keeps all four handlers subscribed while raiseAll runs and removes
                // them innermost first on the way out.
                WhileSubscribed("DsoLoopbackConnectNeedsBertReset", (s, e) => calls.Add("bertReset"), () =>
                    WhileSubscribed("BertLineRateStarting", (s, e) => calls.Add("starting"), () =>
                        WhileSubscribed("BertLineRateComplete", (s, e) => calls.Add("complete"), () =>
                            WhileSubscribed("DsoLoopbackConnectNeedsPatternReset", (s, e) => calls.Add("patternReset"), raiseAll))));
            }
            finally
            {
                FenlatoFrameVariables.OnScopeChannelsUpdate -= scope;
                FenlatoFrameVariables.OnTxOptimization -= tx;
                FenlatoFrameVariables.OnEyeCapture -= eye;
            }
            Assert.Equal(new[] { "scope", "bertReset", "starting", "complete", "patternReset", "tx True True", "eye True" }, calls);

            // With no subscriber left, every raiser does nothing.
            raiseAll();
            // Still 7: the second raiseAll added nothing.
            Assert.Equal(7, calls.Count);
        }

        [Theory]
        [InlineData("DsoLoopbackConnectNeedsBertReset", 1)]
        [InlineData("BertLineRateStarting", 1)]
        [InlineData("BertLineRateComplete", 1)]
        [InlineData("DsoLoopbackConnectNeedsPatternReset", 3)]
        public void OnlyTheGuardedRaisersIgnoreARaiseFromInsideTheirOwnHandler(string eventName, int expectedRuns)
        {
            Action raise = Raiser(eventName);
            int runs = 0;
            WhileSubscribed(eventName, (s, e) =>
            {
                // The handler raises again on runs 1 and 2. A guarded raiser skips the nested
                // raise, so runs stays at 1. The pattern-reset raiser re-enters: run 1 raises run
                // 2, which raises run 3, and there ++runs < 3 is false, so it stops at 3.
                if (++runs < 3)
                {
                    raise();
                }
            }, raise);
            Assert.Equal(expectedRuns, runs);
        }

        [Fact]
        public void LineRateApplyIsFromDsoOnlyWhileTheDsoLoopbackHandlersRun()
        {
            bool insideHandler = false;
            // The flag is captured during the handler, because the raiser clears it once it
            // returns.
            WhileSubscribed("DsoLoopbackConnectNeedsBertReset",
                (s, e) => insideHandler = FenlatoFrameVariables.IsBertApplyLineRateInitiatedFromDSO,
                FenlatoFrameVariables.OnDsoLoopbackConnectNeedsBertReset);
            Assert.True(insideHandler);
            Assert.False(FenlatoFrameVariables.IsBertApplyLineRateInitiatedFromDSO);
        }

        [Theory]
        [InlineData("DsoLoopbackConnectNeedsBertReset")]
        [InlineData("BertLineRateStarting")]
        [InlineData("BertLineRateComplete")]
        public void AGuardedEventStillFiresAfterAHandlerThrew(string eventName)
        {
            Action raise = Raiser(eventName);
            int runs = 0;
            WhileSubscribed(eventName, (s, e) =>
            {
                // The first call throws out of the raiser. The second raise runs the handler
                // again, so runs reaches 2 only if the guard was released when the exception
                // passed through.
                if (++runs == 1)
                {
                    throw new InvalidOperationException("handler failed");
                }
            }, () =>
            {
                Assert.Throws<InvalidOperationException>(raise);
                raise();
            });
            Assert.Equal(2, runs);
            // The exception also must not leave the DSO flag set.
            Assert.False(FenlatoFrameVariables.IsBertApplyLineRateInitiatedFromDSO);
        }
    }
}
