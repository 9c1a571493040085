/*
 * Round-trips a Settings object with public fields through SerializationHelper's file overloads
 * and StringBuilder overloads, checking that every field comes back. It also checks how a missing
 * file loads, that a builder's earlier text is kept, and that a bare file name goes beside the
 * entry executable.
 */
using System.IO;
using System.Reflection;
using System.Text;
using ML;
using Xunit;

namespace ML.Tests
{
    public class Settings
    {
        public string IP;
        public double Fin_BERT;
        public int[] PatternLength;
    }

    public class SerializationHelperTests
    {
        private static Settings Sample()
        {
            // 156.25 is exact in binary, so the double can be compared exactly after the round
            // trip.
            return new Settings { IP = "127.0.0.1", Fin_BERT = 156.25, PatternLength = new int[] { 7, 127 } };
        }

        private static void AssertSample(Settings loaded)
        {
            Assert.Equal("127.0.0.1", loaded.IP);
            Assert.Equal(156.25, loaded.Fin_BERT);
            Assert.Equal(new int[] { 7, 127 }, loaded.PatternLength);
        }

        [Fact]
        public void SavesToAFileAndLoadsItBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                string fileName = Path.Combine(folder, "settings.xml");
                SerializationHelper.Serialize(Sample(), fileName);
                AssertSample(SerializationHelper.DeSerialize<Settings>(fileName));
                // A missing file does not throw; DeSerialize returns an object whose IP is null.
                Assert.Null(SerializationHelper.DeSerialize<Settings>(Path.Combine(folder, "missing.xml")).IP);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SavesIntoAStringBuilderAfterItsTextAndLoadsItBack()
        {
            StringBuilder sb = new StringBuilder("kept");
            SerializationHelper.Serialize(Sample(), ref sb);
            // Serialize appends after the text already in the builder, so "kept" stays in front of
            // the XML declaration.
            Assert.StartsWith("kept<?xml", sb.ToString());

            // An empty builder is used so that it holds only the XML that is read back.
            StringBuilder xml = new StringBuilder();
            SerializationHelper.Serialize(Sample(), ref xml);
            AssertSample(SerializationHelper.DeSerialize<Settings>(xml));
        }

        [Fact]
        public void ABareFileNameIsSavedBesideTheEntryExecutable()
        {
            // Bare names resolve against the entry assembly's folder, not the current directory;
            // the finally block deletes the file there.
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "bare-settings.xml");
            try
            {
                SerializationHelper.Serialize(Sample(), "bare-settings.xml");
                Assert.True(File.Exists(path));
                AssertSample(SerializationHelper.DeSerialize<Settings>("bare-settings.xml"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
