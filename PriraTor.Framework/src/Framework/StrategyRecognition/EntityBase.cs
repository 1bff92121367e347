using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace PriraTor.Framework.StrategyRecognition
{
    /// <summary>
    /// Gives type T XML serialization and file load and save through one XmlSerializer built for T.
    /// </summary>
    public class EntityBase<T>
    {
        #region Serialize
        /// <summary>
        /// Serializes current object into an XML document
        /// </summary>
        /// <returns>string that contains xml-serialized object</returns>
        public virtual string Serialize()
        {
            StreamReader streamReader = null;
            MemoryStream memoryStream = null;
            try
            {
                memoryStream = new MemoryStream();
                // The serializer is built for T, so this instance must be of type T or the call
                // fails.
                _Serializer.Serialize(memoryStream, this);
                // Rewind so the reader starts at the beginning of the written XML instead of at
                // the end.
                memoryStream.Seek(0, SeekOrigin.Begin);
                streamReader = new StreamReader(memoryStream);
                // The stream is read with the reader's default encoding detection.
                return streamReader.ReadToEnd();
            }
            finally
            {
                if (streamReader != null)
                    streamReader.Dispose();
                if (memoryStream != null)
                    memoryStream.Dispose();
            }
        }

        /// <summary>
        /// Deserializes xml markup into an object of type T
        /// </summary>
        /// <param name="xml">Xml Document</param>
        /// <returns>True if successfully deserialized, otherwise false</returns>
        public static bool Deserialize(string xml, out T obj, out Exception exception)
        {
            exception = null;
            obj = default(T);
            try
            {
                // Any failure, including malformed XML or a null string, is caught and returned in
                // exception with obj left at its default.
                obj = Deserialize(xml);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public static bool Deserialize(string xml, out T obj)
        {
            Exception exception = null;
            return Deserialize(xml, out obj, out exception);
        }

        public static T Deserialize(string xml)
        {
            StringReader stringReader = null;
            try
            {
                stringReader = new StringReader(xml);
                // A StringReader over a null string throws ArgumentNullException before parsing
                // starts.
                return ((T)_Serializer.Deserialize(XmlReader.Create(stringReader)));
            }
            finally
            {
                if (stringReader != null) stringReader.Dispose();
            }
        }

        #endregion

        #region SavetoFile

        /// <summary>
        /// Serializes and save the instance to a file. 
        /// The specified file is deleted and re-created 
        /// with the desired content.
        /// </summary>
        /// <param name="fileName">Location of the file</param>
        /// <returns>True if Successfully saved, otherwise false.
        /// The failure is returned in the <paramref name="exception"/> parameter</returns>
        public virtual bool SaveToFile(string fileName, out Exception exception)
        {
            exception = null;
            try
            {
                // IO and serialization errors are caught and returned through exception instead of
                // thrown.
                SaveToFile(fileName);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Serializes and save the instance to a file. 
        /// The specified file is deleted and re-created 
        /// with the desired content.
        /// </summary>
        /// <param name="fileName">Location of the file</param>
        public virtual void SaveToFile(string fileName)
        {

            StreamWriter streamWriter = null;
            try
            {
                // Serialize first, so a serialization failure leaves an existing file untouched.
                string xmlString = Serialize();
                FileInfo fileInfo = new FileInfo(fileName);
                // CreateText overwrites an existing file and creates a missing one.
                streamWriter = fileInfo.CreateText();
                // WriteLine adds a line break after the XML document.
                streamWriter.WriteLine(xmlString);
                streamWriter.Close();
            }
            finally
            {
                if (streamWriter != null)
                    streamWriter.Dispose();
            }
        }

        #endregion

        #region LoadFromFile


        /// <summary>
        /// Loads an XML file and deserializes into an object of type T
        /// Returns false if it fails
        /// </summary>
        /// <param name="fileName">A valid file path to an xml file that holds a serialized version of an object of type T</param>
        public static bool LoadFromFile(string fileName, out T obj, out Exception exception)
        {
            exception = null;
            obj = default(T);
            try
            {
                obj = LoadFromFile(fileName);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Loads an XML file and deserializes into an object of type T
        /// Returns false if it fails
        /// </summary>
        /// <param name="fileName">A valid file path to an xml file that holds a serialized version of an object of type T</param>
        public static bool LoadFromFile(string fileName, out T obj)
        {
            Exception exception = null;
            return LoadFromFile(fileName, out obj, out exception);
        }

        /// <summary>
        /// Loads an xml file and deserializes it into an object of type T
        /// </summary>
        /// <param name="fileName">A valid file path to an xml file that holds a serialized version of an object of type T</param>
        /// <returns>An object of type T</returns>
        public static T LoadFromFile(string fileName)
        {
            FileStream fileStream = null;
            StreamReader streamReader = null;
            try
            {
                // The file must already exist; FileMode.Open throws when it is missing.
                fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                streamReader = new StreamReader(fileStream);
                var xml = streamReader.ReadToEnd();
                streamReader.Close();
                fileStream.Close();
                // Both streams are closed before parsing, so the file is released even if
                // deserialization fails.
                return Deserialize(xml);
            }
            finally
            {
                // Disposing the already closed streams again has no further effect.
                if (fileStream != null)
                    fileStream.Dispose();
                if (streamReader != null)
                    streamReader.Dispose();
            }
        }
        #endregion

        private static XmlSerializer _Serializer
        {
            get
            {
                // Lazily created and shared by all instances of the same T, since each closed
                // generic type has its own static field; this check is not locked.
                if (_Serializer0 == null)
                {
                    _Serializer0 = new XmlSerializer(typeof(T));
                }
                return _Serializer0;
            }
        }
        static XmlSerializer _Serializer0;
    }
}
