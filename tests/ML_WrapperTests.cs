/*
 * Drives the shared wrapper from FenlatoFrameVariables.TDA_Wrapper against the native library,
 * whose answers are set through environment settings and which answers only at the loopback
 * address. The tests cover reading the ID and model with and without a board, the Connect and
 * Disconnect rules, and paged register access. They also check that an EEPROM read returns the low
 * byte of the value placed at the selected address. Each test that connects disconnects in a
 * finally block, because the wrapper is shared between tests.
 */
using System;
using ML;
using Xunit;

namespace ML.Tests
{
    /// <summary>
    /// Board jobs through FenlatoFrameVariables.TDA_Wrapper on the native stand-in (stubs/ML_x64.c),
    /// which answers only at a loopback address.
    /// </summary>
    public class ML_WrapperTests
    {
        private const string Board = "127.0.0.1";
        private const string NoBoard = "";

        private static ML_Wrapper Wrapper
        {
            // The same instance is returned every time, so an open connection would carry over
            // into the next test.
            get { return FenlatoFrameVariables.TDA_Wrapper; }
        }

        private static void WithSetting(string name, string value, Action action)
        {
            // The old value may be null, and setting a variable to null deletes it, so the restore
            // also removes a setting that was absent before.
            string old = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable(name, old);
            }
        }

        [Fact]
        public void ReadBoardIDReadsTheIdOverEitherConnectionType()
        {
            WithSetting("ML_STUB_BOARD_ID", "42", () =>
            {
                // The ID reads the same with either FPGA setting and without any Connect call.
                WithSetting("ML_STUB_FPGA", "1", () => Assert.Equal(42, Wrapper.ReadBoardID(Board)));
                WithSetting("ML_STUB_FPGA", "0", () => Assert.Equal(42, Wrapper.ReadBoardID(Board)));
                // Each read also stores its result in FenlatoFrameVariables, including the -1 from
                // a failed read.
                Assert.Equal(42, FenlatoFrameVariables.Board_Id);
                Assert.Equal(-1, Wrapper.ReadBoardID(NoBoard));
                Assert.Equal(-1, FenlatoFrameVariables.Board_Id);
            });
        }

        [Fact]
        public void ReadModelNumberReadsTheModel()
        {
            WithSetting("ML_STUB_MODEL_NUMBER", "3008", () =>
            {
                Assert.Equal(3008, Wrapper.ReadModelNumber(Board));
                Assert.Equal(-1, Wrapper.ReadModelNumber(NoBoard));
                Assert.Equal(-1, FenlatoFrameVariables.Board_Model_Number);
            });
        }

        [Fact]
        public void ConnectNeedsTheBoardsConnectionTypeAndDisconnectAnOpenConnection()
        {
            // With no FPGA setting, Connect succeeds only when the FPGA flag is false. Disconnect
            // with nothing open returns false.
            Assert.False(Wrapper.Connect(Board, true));
            Assert.False(Wrapper.Disconnect());
            Assert.True(Wrapper.Connect(Board, false));
            Assert.True(Wrapper.Disconnect());
        }

        [Fact]
        public void ARegisterWrittenOnAPageReadsBack()
        {
            ushort data = 0x1234;
            // Register access fails before Connect. Here the arguments are 1 for write, page 2 and
            // register 5.
            Assert.False(Wrapper.AccessBoardRegister(1, 2, 5, ref data));
            Assert.True(Wrapper.Connect(Board, false));
            try
            {
                Assert.True(Wrapper.AccessBoardRegister(1, 2, 5, ref data));
                ushort read = 0;
                Assert.True(Wrapper.AccessBoardRegister(0, 2, 5, ref read));
                Assert.Equal(0x1234, read);
                // Register 5 on page 3 still reads 0, so each page keeps its own registers.
                Assert.True(Wrapper.AccessBoardRegister(0, 3, 5, ref read));
                Assert.Equal(0, read);
            }
            finally
            {
                Wrapper.Disconnect();
            }
        }

        [Fact]
        public void ReadValueFromEEPROMReadsTheByteAtThatAddress()
        {
            ushort data = 0;
            Assert.False(Wrapper.ReadValueFromEEPROM(1, 40, ref data));
            Assert.True(Wrapper.Connect(Board, false));
            try
            {
                ushort address = 40;
                ushort value = 0x1A5;
                // Register 10 selects EEPROM address 40 and register 11 holds the value, both on
                // page 1.
                Assert.True(Wrapper.AccessBoardRegister(1, 1, 10, ref address));
                Assert.True(Wrapper.AccessBoardRegister(1, 1, 11, ref value));
                Assert.True(Wrapper.ReadValueFromEEPROM(1, 41, ref data));
                Assert.Equal(0, data);
                Assert.True(Wrapper.ReadValueFromEEPROM(1, 40, ref data));
                // The read returns only the low byte: 0x1A5 & 0xFF = 0xA5. Address 41 was never
                // set, so it read 0.
                Assert.Equal(0xA5, data);
            }
            finally
            {
                Wrapper.Disconnect();
            }
        }
    }
}
