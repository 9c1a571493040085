/*
 * Wraps a native instrument library, choosing its 32-bit or 64-bit binding at run time, and
 * exposes board identification, connection and register access. Board probing runs native calls on
 * worker threads and waits a bounded time. The results go into FenlatoFrameVariables rather than
 * being returned from the thread. Connect, AccessBoardRegister and Disconnect all lock
 * FenlatoFrameVariables.ConnectionLockMonitor, so their native calls are serialized.
 * ReadValueFromEEPROM builds one EEPROM read from two register accesses.
 */
using System;
using System.Xml.Serialization;
using System.Threading;
using System.Linq;
using System.Security;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace ML
{
    public class ML_Wrapper
    {
        /// <summary>
        /// Instance number passed to every native call; nothing in this class changes it, so all
        /// calls use 0.
        /// </summary>
        ushort instance = 0;
        /// <summary>
        /// IntPtr is 8 bytes only in a 64-bit process, which selects the X64 binding; each api...
        /// helper below branches on this.
        /// </summary>
        private static readonly bool Is64 = IntPtr.Size == 8;

        private static int apiReadBoardID(ushort instance, string iP)
        {
            if (!Is64) return ML_WrapperX86.apiReadBoardID(instance, iP);
            else return ML_WrapperX64.apiReadBoardID(instance, iP);
        }

        private static int apiReadModelNumber(ushort instance, string iP)
        {
            if (!Is64) return ML_WrapperX86.apiReadModelNumber(instance, iP);
            else return ML_WrapperX64.apiReadModelNumber(instance, iP);
        }

        private static bool apiConnect(ushort instance, string iP, bool FPGABased)
        {
            if (!Is64) return ML_WrapperX86.api_Connect(instance, iP, FPGABased);
            else return ML_WrapperX64.api_Connect(instance, iP, FPGABased);
        }

        private static bool apiAccessBoardRegister(ushort Instance, ushort Read_Write, ushort Index
                                                , ushort Reg, ref ushort Data)
        {
            if (!Is64)
                return ML_WrapperX86.api_AccessBoardRegister(Instance, Read_Write,
                                 Index, Reg, ref Data);
            else
                return ML_WrapperX64.api_AccessBoardRegister(Instance, Read_Write,
                                 Index, Reg, ref Data);
        }

        private static bool apiDisconnect(ushort instance)
        {
            if (!Is64) return ML_WrapperX86.api_Disconnect(instance);
            else return ML_WrapperX64.api_Disconnect(instance);
        }

        public int ReadBoardID(string iP)
        {
            // Reset first so the caller gets -1 if neither attempt reads an ID within its time
            // limit.
            FenlatoFrameVariables.Board_Id = -1;
            #region readboardid

            // Create a thread to enforce time needed to test multiple connection types
            Thread TestBoardIDThread = new Thread(() =>
            {
                if (Connect(iP, true))
                {
                    Disconnect();
                    FenlatoFrameVariables.Board_Id = apiReadBoardID(instance, iP);
                }
            });

            TestBoardIDThread.Start();
            // Join returns when the thread ends or after 4000 ms, whichever comes first; a thread
            // still running at timeout is not stopped.
            TestBoardIDThread.Join(4000);

            Thread TestBoardIDThread2 = new Thread(() =>
            {
                if (Connect(iP, false))
                {
                    Disconnect();
                    FenlatoFrameVariables.Board_Id = apiReadBoardID(instance, iP);
                }
            });

            TestBoardIDThread2.Start();
            TestBoardIDThread2.Join(4000);

            #endregion

            return FenlatoFrameVariables.Board_Id;

        }

        public int ReadModelNumber(string iP)
        {
            FenlatoFrameVariables.Board_Model_Number = -1;
            #region readboardmodelnummber
            Thread TestBoardThread = new Thread(() =>
            {
                FenlatoFrameVariables.Board_Model_Number = apiReadModelNumber(instance, iP);
            });
            TestBoardThread.Start();
            // Waits at most 3 seconds; if the native call has not finished by then, the -1 set
            // above is returned.
            TestBoardThread.Join(3000);
            #endregion
            return FenlatoFrameVariables.Board_Model_Number;

        }
        public bool Connect(string ipAddress, bool isCoherent)
        {
            lock (FenlatoFrameVariables.ConnectionLockMonitor)
            {
                // isCoherent is passed to the native call as its FPGABased argument.
                if (ML_Wrapper.apiConnect(instance, ipAddress, isCoherent))
                {
                    return true;
                }
            }

            return false;
        }

        public bool AccessBoardRegister(ushort Read_Write, ushort Index, ushort Reg, ref ushort Data)
        {
          bool status = false;
            lock (FenlatoFrameVariables.ConnectionLockMonitor)
            {
                status = ML_Wrapper.apiAccessBoardRegister(instance, Read_Write, Index, Reg, ref Data);
            }
            return status;
        }

        public bool ReadValueFromEEPROM(ushort page, ushort address, ref ushort data)
        {
            ushort regData = address;
            // Register 10 receives the address with Read_Write 1, then register 11 is fetched with
            // Read_Write 0; && skips the fetch when the first access fails, leaving readData at 0.
            bool status = AccessBoardRegister(1, page, 10, ref regData);
            // Only the low byte is kept, e.g. readData 0x1234 gives data 0x34.
            ushort readData = 0x00;
            status = status && AccessBoardRegister(0, page, 11, ref readData);

            // We only need the lower byte of data.
            data = (ushort)(readData & 0xFF);
            // Pauses 10 ms after every read, including failed ones, before returning the combined
            // status.
            Thread.Sleep(10);
            return status;
        }

        public bool Disconnect()
        {

            lock (FenlatoFrameVariables.ConnectionLockMonitor)
            {
                if (ML_Wrapper.apiDisconnect(instance))
                {
                    return true;
                }
            }

            return false;
        }
    };
}
