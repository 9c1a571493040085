using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Reflection;

namespace ML
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class SerializationHelper
    {
        #region Serialize/DeSerialize

        /// <summary>
        /// Serialize an object into a Xml file
        /// </summary>
        /// <param name="obj">Variable to serialize</param>
        /// <param name="fileName">File to be created with xml extension</param>
        public static void Serialize(object obj, string fileName)
        {
            // false overwrites any existing file; a bare file name is placed next to the entry
            // executable.
            using (StreamWriter sw = new StreamWriter(GetFolderWithPath(fileName), false))
            {
                Serialize(obj, sw);
            }
        }

        /// <summary>
        /// Serialize an object into StringBuilder
        /// </summary>
        /// <param name="obj">Variable to serialize</param>
        /// <param name="sb">StringBuilder object</param>
        public static void Serialize(object obj, ref StringBuilder sb)
        {
            // Output is appended to the caller's StringBuilder, so existing contents are kept
            // ahead of the XML.
            using (StringWriter sw = new StringWriter(sb))
            {
                Serialize(obj, sw);
            }
        }

        /// <summary>
        /// Serialize an object into TextWriter
        /// </summary>
        /// <param name="obj">Variable to serialize</param>
        /// <param name="wtr">TextWriter object</param>
        public static void Serialize(object obj, TextWriter wtr)
        {
            // The runtime type is used rather than the declared type, so derived objects serialize
            // with all their fields.
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            serializer.Serialize(wtr, obj);
        }


        /// <summary>
        /// DeSerialize an object from StringBuilder
        /// </summary>
        /// <typeparam name="T">Variable type to be generated</typeparam>
        /// <param name="sb">Object as a StringBuilder type.</param>
        public static T DeSerialize<T>(StringBuilder sb) where T : new()
        {
            using (StringReader sr = new StringReader(sb.ToString()))
            {
                return DeSerialize<T>(sr);
            }
        }

        /// <summary>
        /// DeSerialize an object from Xml file
        /// </summary>
        /// <typeparam name="T">Variable type to be generated</typeparam>
        /// <param name="fileName">File containing the xml serialized object</param>
        public static T DeSerialize<T>(string fileName) where T : new()
        {
            fileName = GetFolderWithPath(fileName);

            // A missing file gives a default-constructed T, not an exception; this is why the
            // new() constraint is needed.
            if (File.Exists(fileName))
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    return DeSerialize<T>(sr);
                }
            }
            else
                return new T();
        }

        public static T DeSerialize<T>(TextReader rdr) where T : new()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are prohibited and external resolution is off, so settings files cannot pull in
            // entities or external resources.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(rdr, settings))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// To check if the filename path is full or relative
        /// </summary>
        /// <param name="fileName"> file Name</param>
        /// <returns> full path</returns>
        public static string GetFolderWithPath(string fileName)
        {
            string cName = Path.GetFileName(fileName);
            // Any input containing a directory part, relative or absolute, is returned as is; only
            // a bare file name is resolved against the exe folder.
            if (cName != fileName)
            {
                return fileName;
            }
            // Assembly.GetEntryAssembly() is null when hosted from unmanaged code, so a bare name
            // fails there.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), cName);
        }

        #endregion
    }

}
