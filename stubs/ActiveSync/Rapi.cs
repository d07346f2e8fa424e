// Stand-in for ActiveSync's RAPI (OpenNETCF.Desktop.Communication: RAPI, CERegistry, FileList): the Pocket PC is a folder, named by the
// environment variable RAPI_DEVICE (default: <local application data>/ActiveSyncDevice); the device is present while the folder exists.
// Device paths ("\Windows\x.dll", "/temp/get.xml") are resolved inside it, ignoring case as Windows CE does. The device's programs:
// easyheat.mobile's SyncMobile.exe "get" writes /temp/get.xml from its data (its database obbera.sdf, before the first sync get.xml beside
// the program): its options and the records entered or changed on the device since the last sync, and copies the *.sgn beside the
// program to /temp; "send" keeps /temp/send.xml and /temp/*.sgn beside the program and takes the sent data into obbera.sdf;
// TProcessMobile.exe writes \TProcessRun.txt. The device registry is the folder Registry/HKLM, a value is a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Obbera.Mobile
{
    public class RAPI : IDisposable
    {
        public enum RAPIFileTime
        {
            CreateTime,
            LastAccessTime,
            LastWriteTime,
            RAPI_FILETIME_MODIFICATION = LastWriteTime
        }

        public struct SYSTEM_INFO
        {
            public ushort wProcessorArchitecture;
            public ushort wReserved;
            public uint dwPageSize;
            public uint dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
        }

        static RAPI()
        {
            // ActiveSync's setup registers its application manager CEAppMgr.exe (stand-in: CEAppMgr.sh beside this library)
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\CEAppMgr.exe")
                .SetValue(string.Empty, Path.Combine(Path.GetDirectoryName(typeof(RAPI).Assembly.Location), "CEAppMgr.sh"));
        }

        public static string DeviceFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("RAPI_DEVICE");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ActiveSyncDevice") : folder;
            }
        }

        public bool DevicePresent
        {
            get { return Directory.Exists(DeviceFolder); }
        }

        public bool Connected { get; private set; }

        /// <summary>
        /// Only checks that the device folder exists; the real class makes an ActiveSync connection
        /// to the device.
        /// </summary>
        public void Connect()
        {
            if (!DevicePresent)
                throw new RAPIException("No device connected");
            Connected = true;
        }

        public void Disconnect()
        {
            Connected = false;
        }

        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>The local path of a device path (folder of the device, case of existing entries kept).</summary>
        internal static string LocalPath(string devicePath)
        {
            string path = DeviceFolder;
            foreach (string part in devicePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string found = Directory.Exists(path)
                    ? Directory.EnumerateFileSystemEntries(path).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase))
                    : null;
                path = found ?? Path.Combine(path, part);
            }
            return path;
        }

        public bool DeviceFileExists(string remoteFile)
        {
            return File.Exists(LocalPath(remoteFile));
        }

        public void DeleteDeviceFile(string remoteFile)
        {
            string path = LocalPath(remoteFile);
            if (!File.Exists(path))
                throw new RAPIException("Could not delete " + remoteFile);
            File.Delete(path);
        }

        public FileAttributes GetDeviceFileAttributes(string remoteFile)
        {
            string path = LocalPath(remoteFile);
            if (!File.Exists(path) && !Directory.Exists(path))
                throw new RAPIException("File not found: " + remoteFile);
            return File.GetAttributes(path);
        }

        public DateTime GetDeviceFileTime(string remoteFile, RAPIFileTime fileTime)
        {
            string path = LocalPath(remoteFile);
            GetDeviceFileAttributes(remoteFile);
            switch (fileTime)
            {
                case RAPIFileTime.CreateTime: return File.GetCreationTime(path);
                case RAPIFileTime.LastAccessTime: return File.GetLastAccessTime(path);
                default: return File.GetLastWriteTime(path);
            }
        }

        /// <summary>
        /// Sets only processor type, level and count, to fixed values, and leaves the other fields
        /// as passed. The real call fills them from the device.
        /// </summary>
        public void GetDeviceSystemInfo(ref SYSTEM_INFO info)
        {
            info.dwProcessorType = 2577; // ARM, as the Pocket PCs easyheat.mobile runs on
            info.wProcessorLevel = 4;
            info.dwNumberOfProcessors = 1;
        }

        public void CopyFileToDevice(string localFile, string remoteFile)
        {
            string path = LocalPath(remoteFile);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(localFile, path, true);
        }

        public void CopyFileFromDevice(string localFile, string remoteFile)
        {
            File.Copy(LocalPath(remoteFile), localFile, true);
        }

        public FileList EnumFiles(string fileName)
        {
            string folder = LocalPath(Path.GetDirectoryName(fileName.Replace('\\', '/')) ?? "/");
            var list = new FileList();
            if (Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder, Path.GetFileName(fileName.Replace('\\', '/'))))
                    list.Add(new FileInformation { FileName = Path.GetFileName(file), FileSize = (int)new FileInfo(file).Length });
            return list;
        }

        public void CreateProcess(string applicationName)
        {
            CreateProcess(applicationName, string.Empty);
        }

        /// <summary>
        /// No program is started: only SyncMobile.exe get/send and TProcessMobile.exe are imitated
        /// on the device folder; any other existing program does nothing. The real call starts it
        /// on the device.
        /// </summary>
        public void CreateProcess(string applicationName, string commandLine)
        {
            string program = LocalPath(applicationName);
            if (!File.Exists(program))
                throw new RAPIException("CreateProcess failed: " + applicationName);
            string programFolder = Path.GetDirectoryName(program);
            string temp = LocalPath("/temp");
            string name = Path.GetFileName(program).ToLowerInvariant();
            string[] args = (commandLine ?? string.Empty).Split(' ');
            if (name == "syncmobile.exe" && args[0] == "get")
            {
                Directory.CreateDirectory(temp);
                foreach (string sgn in Directory.GetFiles(programFolder, "*.sgn"))
                    File.Copy(sgn, Path.Combine(temp, Path.GetFileName(sgn)), true);
                // hands over its options and the records entered or changed on the device since the last sync
                long lastSync;
                XmlDocument data = MobileData(programFolder, out lastSync);
                foreach (XmlElement record in data.DocumentElement.ChildNodes.OfType<XmlElement>()
                    .Where(n => n.Name != "options" && !ChangedOnDevice(n, lastSync)).ToList())
                    data.DocumentElement.RemoveChild(record);
                data.Save(Path.Combine(temp, "get.xml"));
            }
            else if (name == "syncmobile.exe" && args[0] == "send")
            {
                foreach (string sgn in Directory.GetFiles(temp, "*.sgn"))
                    File.Copy(sgn, Path.Combine(programFolder, Path.GetFileName(sgn)), true);
                File.Copy(Path.Combine(temp, "send.xml"), Path.Combine(programFolder, "send.xml"), true);
                // the mobile's database takes what the PC sent: the records get handed over are the PC's now (sent back under its IDs);
                // a sent record replaces the one of its table with its ID (its first field; a measurement's values: their measurement's),
                // a DeletedID row removes one; the records take the sync's time (the sent options/lastsync), the options become the mobile's
                long lastSync;
                XmlDocument data = MobileData(programFolder, out lastSync);
                var sent = new XmlDocument();
                sent.Load(Path.Combine(temp, "send.xml"));
                List<XmlElement> records = sent.DocumentElement.ChildNodes.OfType<XmlElement>().ToList();
                string syncTime = sent.SelectSingleNode("/NewDataSet/options/lastsync").InnerText;
                foreach (XmlNode old in data.DocumentElement.ChildNodes.Cast<XmlNode>()
                    .Where(n => n is XmlComment || n.Name == "options" || ChangedOnDevice(n, lastSync)).ToList())
                    data.DocumentElement.RemoveChild(old);
                foreach (XmlElement record in records.Where(r => r.Name != "options"))
                {
                    bool deleted = record.Name == "DeletedID";
                    string table = (deleted ? record["TableName"].InnerText : record.Name).ToLowerInvariant();
                    string key = record.Name == "measurementdata" ? "MeasurementID" : record.FirstChild.Name;
                    string id = deleted ? record["DeletedKey"].InnerText : record[key].InnerText;
                    foreach (XmlElement old in data.DocumentElement.ChildNodes.OfType<XmlElement>()
                        .Where(n => n.Name == table && (deleted ? n.FirstChild.InnerText : n[key]?.InnerText) == id).ToList())
                        data.DocumentElement.RemoveChild(old);
                }
                foreach (XmlElement record in records.Where(r => r.Name != "DeletedID"))
                {
                    XmlElement copy = data.CreateElement(record.Name.ToLowerInvariant());
                    copy.InnerXml = record.InnerXml;
                    if (copy.Name != "options")
                        (copy["LastChange"] ?? copy.AppendChild(data.CreateElement("LastChange"))).InnerText = syncTime;
                    data.DocumentElement.AppendChild(copy);
                }
                data.Save(Path.Combine(programFolder, "obbera.sdf"));
            }
            else if (name == "tprocessmobile.exe")
            {
                File.WriteAllText(LocalPath("/TProcessRun.txt"), "run");
            }
        }

        /// <summary>easyheat.mobile's data: its database obbera.sdf (get.xml's layout) once a sync has made it, before that what was entered
        /// on the device (get.xml beside the program); lastSync: the time of the last sync (ticks, options/lastsync).</summary>
        private static XmlDocument MobileData(string programFolder, out long lastSync)
        {
            string database = Path.Combine(programFolder, "obbera.sdf");
            var data = new XmlDocument();
            data.Load(File.Exists(database) ? database : Path.Combine(programFolder, "get.xml"));
            lastSync = Convert.ToInt64(data.SelectSingleNode("/ObberaSynchMobile/options/lastsync")?.InnerText ?? "0");
            return data;
        }

        private static bool ChangedOnDevice(XmlNode record, long lastSync)
        {
            return record["LastChange"] != null && Convert.ToInt64(record["LastChange"].InnerText) > lastSync;
        }
    }

    public enum PlatformType
    {
        Win32s = 0,
        Windows9x = 1,
        WindowsNT = 2,
        WindowsCE = 3
    }

    public class RAPIException : Exception
    {
        public RAPIException(string message) : base(message)
        {
        }
    }

    public class FileInformation
    {
        public string FileName { get; set; }
        public int FileSize { get; set; }
    }

    public class FileList : List<FileInformation>
    {
    }

    public static class CERegistry
    {
        public static CERegistryKey LocalMachine
        {
            get { return new CERegistryKey("Registry/HKLM"); }
        }
    }

    public class CERegistryKey
    {
        private readonly string m_path;

        internal CERegistryKey(string path)
        {
            m_path = path;
        }

        public CERegistryKey OpenSubKey(string name)
        {
            return OpenSubKey(name, false);
        }

        public CERegistryKey OpenSubKey(string name, bool writable)
        {
            string path = m_path + "/" + name.Replace('\\', '/');
            return Directory.Exists(RAPI.LocalPath(path)) ? new CERegistryKey(path) : null;
        }

        public object GetValue(string name)
        {
            string file = RAPI.LocalPath(m_path + "/" + name);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }
    }
}
