/*
 * Reads a board's ID and model number, connects to read eight EEPROM words from page 0,
 * disconnects, then saves the results as XML and prints what it reads back. The address from the
 * first argument is stored in FenlatoFrameVariables.IP, and every wrapper call takes it from
 * there. The ID and model reads come before Connect, but the EEPROM reads must come after a
 * successful Connect and before Disconnect.
 */
using System;
using ML;

namespace Example
{
    public class BoardReading
    {
        public int Board_Id;
        public int Board_Model_Number;
        public ushort[] EEPROM;
    }

    class Program
    {
        static int Main(string[] args)
        {
            // Without an address there is nothing to talk to, so the program exits with code 1.
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Example.exe <instrument address>");
                return 1;
            }
            FenlatoFrameVariables.IP = args[0];
            ML_Wrapper wrapper = FenlatoFrameVariables.TDA_Wrapper;

            BoardReading reading = new BoardReading();
            reading.Board_Id = wrapper.ReadBoardID(FenlatoFrameVariables.IP);
            reading.Board_Model_Number = wrapper.ReadModelNumber(FenlatoFrameVariables.IP);
            Console.WriteLine("Board ID: " + reading.Board_Id + ", model number: " + reading.Board_Model_Number);

            if (!wrapper.Connect(FenlatoFrameVariables.IP, FenlatoFrameVariables.IsFPGABased))
            {
                Console.WriteLine("Could not connect to " + FenlatoFrameVariables.IP);
                return 1;
            }
            // Eight entries cover addresses 0 to 7; each read fills its entry in place through the
            // ref argument.
            reading.EEPROM = new ushort[8];
            for (ushort address = 0; address < reading.EEPROM.Length; address++)
            {
                wrapper.ReadValueFromEEPROM(0, address, ref reading.EEPROM[address]);
            }
            wrapper.Disconnect();
            Console.WriteLine("EEPROM page 0: " + string.Join(" ", reading.EEPROM));

            // A bare file name, which the round trip then reads back from the same place that
            // GetFolderWithPath reports.
            SerializationHelper.Serialize(reading, "BoardReading.xml");
            BoardReading loaded = SerializationHelper.DeSerialize<BoardReading>("BoardReading.xml");
            Console.WriteLine("Read back from " + SerializationHelper.GetFolderWithPath("BoardReading.xml") + ": board ID "
                + loaded.Board_Id + ", model number " + loaded.Board_Model_Number + ", EEPROM " + string.Join(" ", loaded.EEPROM));
            return 0;
        }
    }
}
