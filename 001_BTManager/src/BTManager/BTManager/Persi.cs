using System;
using System.IO;
using System.Runtime.Serialization;

namespace Obbera.Bluetooth
{
    /// <summary>
    /// class for saving persistent information
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PersistentInformation <T>
    {
        /// <summary>
        /// filename used for the persistent information
        /// </summary>
        protected string FilePath { get; set; }

        /// <summary>
        /// Constructor. Set the filepath used to save the information
        /// </summary>
        /// <param name="fileName"></param>
        public PersistentInformation(string fileName)
        {
            this.FilePath = fileName;
        }
        /// <summary>
        /// Getter method for the persistent information
        /// </summary>
        /// <returns></returns>
        public T GetInformation()
        {
            // Returned unchanged when the file is missing or reading fails in any way, so callers
            // cannot tell "no file" from "bad file".
            T persistInfo = default(T);

            try
            {
                if (File.Exists(this.FilePath))
                {
                    Stream OpenFileStream = File.OpenRead(this.FilePath);
                    DataContractSerializer deserializer = new DataContractSerializer(typeof(T));
                    persistInfo = (T)deserializer.ReadObject(OpenFileStream);
                    OpenFileStream.Close();
                }
            }
            catch (Exception)
            {

            }

            return persistInfo;
        }
        /// <summary>
        /// method for saving the persistent information
        /// </summary>
        /// <param name="info"></param>
        public void SaveInformation(T info)
        {
            // Failures are swallowed; the caller gets no sign that nothing was saved.
            try
            {
                // FileMode.Create empties an existing file before writing.
                Stream myFile = File.Open(this.FilePath, FileMode.Create);
                DataContractSerializer formatter = new DataContractSerializer(typeof(T));
                formatter.WriteObject(myFile, info);
                myFile.Close();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Method for getting the timestamp of the settings file
        /// </summary>
        /// <returns></returns>
        public DateTime GetSettingFileDate()
        {
            // With no file, this returns DateTime.MinValue; otherwise it returns the last write
            // time in local time.
            if (!File.Exists(this.FilePath))
                return new DateTime();
            else
                return File.GetLastWriteTime(this.FilePath);
        }
    }
}
