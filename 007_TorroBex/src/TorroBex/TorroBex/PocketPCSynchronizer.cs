using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Threading;

namespace Obbera.Mobile
{

    #region PocketPCSynchronizer Class
    /// <summary>
    /// Drives the device over RAPI. GetSyncData and DoSendSyncData each create their own RAPI
    /// connection, and the device program path is stored in the shared path field on every run.
    /// </summary>
    public class PocketPCSynchronizer: ISynchronizer
    {

        private string tempPathRemote = "/temp";
        private string path = "";
        private string postpath = "easyheat.mobile";
        private string tempPathLocal = "";
        public event ProgressEventHandler SynchProgress;
        public Mode currentMode;

        public PocketPCSynchronizer(string tempPathLocal)
        {
            this.tempPathLocal = tempPathLocal;
        }

        private string  GetProgramPath()
        {
            //10/05/2005: The RAPI has a bug that prevents it from returning
            //the Program Files from Registry if the user is using the Danish
            //regional setting. It returns Programfiler instead of Program Files.
            //The only way to overcome this issue is to try the old registry key
            //first.
            //(old reg key = System\Explorer\Shell Folders)
            //(new reg key = Explorer\Shell Folders)

            CERegistryKey reglm = CERegistry.LocalMachine;
            // Any exception in this block falls through to the newer key, including a null subkey
            // from OpenSubKey. If the newer key also fails, the exception reaches the caller.
            try
            {
                CERegistryKey reg = reglm.OpenSubKey("System",false);
                reg = reg.OpenSubKey("Explorer",false);
                reg = reg.OpenSubKey("Shell Folders",false);
                return  reg.GetValue("Program Files").ToString();
            }
            catch
            {
                CERegistryKey reg = reglm.OpenSubKey("Explorer",false);
                reg = reg.OpenSubKey("Shell Folders",false);
                return  reg.GetValue("Program Files").ToString();
            }

        }

        private bool IsApplicationInstalled(RAPI myrapi)
        {
            // Check if the application is installed
            string programPathAndName = path + "/SyncMobile.exe";
            // This method either returns true or throws, so the caller's if body always runs once
            // it returns.
            if (!myrapi.DeviceFileExists(programPathAndName))
            {

                // The application is not installed!
                ApplicationNotInstalledException e = new ApplicationNotInstalledException(
                    "Obbera easyheat.mobile program not installed. Details: " + path);
                throw e;
            }	
            return true;
        }

        /// <summary>
        /// Waits on the device lock file, not on get.xml. The stale get.xml is deleted before
        /// launching, so a file left from an earlier run is not copied as this run's result.
        /// </summary>
        private void LaunchApplication(RAPI myrapi)
        {
            try
            {
                // If the application exists, run it remotely on the device
                string temprespons = tempPathRemote + "/get.xml";
                string templock = path + "/syncing.lck";

                // Check if a /temp/get.xml already exists on the device
                if (myrapi.DeviceFileExists(temprespons))
                {
                    // There must not be another /temp/get.xml. Delete it!
                    myrapi.DeleteDeviceFile(temprespons);
                }
                // Launch Obbera easyheat.mobile
                myrapi.CreateProcess(path +"/SyncMobile.exe", "get");


                // For large amounts of data this will take longer time!

                // Check for the existence of a /temp/get.xml file
                int i=0;
                // The polling limit is 120 polls of 2000 ms, about 240 seconds. The optional 15
                // second start-up wait comes on top of this.
                int maxLoops = 120;
                int sleepTime = 2000;

                // Wait for some time to let the synchronization start
                if(!myrapi.DeviceFileExists(temprespons) &&
                    !myrapi.DeviceFileExists(templock))
                {
                    // Give it 15 seconds!
                    System.Threading.Thread.Sleep(15000);
                }

                // Only wait for the /temp/get.xml file if sychronization is still going on
                while(myrapi.DeviceFileExists(templock) && i != maxLoops)
                {
                    System.Threading.Thread.Sleep(sleepTime);
                    i++;
                }


                // i only reaches maxLoops if the lock file still existed on every poll.
                if ( i == maxLoops )
                {
                    // Reported in seconds: 2000 * 120 / 1000 = 240.
                    int timeOut = sleepTime * maxLoops /1000;
                    SynchTimeOutException e = new SynchTimeOutException(
                        "Synchronization process has been waiting for " + timeOut +
                        " seconds but there is still no file get.xml available. " + 
                        "Please check log files ...",timeOut 
                    );

                    e.timeout = timeOut;
                    throw e;
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }

            // Calculate Progress
            ReportProgress(60);
        }

        /// <summary>
        /// The while loop throws on its first pass, so it acts as a single check after Connect.
        /// </summary>
        private static void ConnectToDevice(RAPI myrapi)
        {
            // Connect to the device
            myrapi.Connect();

            // Check whether a device is connected or not
            while( !myrapi.DevicePresent )
            {
                // No device is connected! ActiveSync may not be running or...
                DeviceNotPresentException e = new DeviceNotPresentException(
                    "Please connect your device to your PC using ActiveSync " +
                    "and before clicking the OK button.");
                throw e;
            }
        }

        private void ReportProgress(int percentage)
        {
            ProgressEventArgs p = new ProgressEventArgs();
            p.percentage = percentage;
            p.mode = this.currentMode;
            // Copy the delegate first so a subscriber removed between the null check and the call
            // cannot cause a null invocation.
            ProgressEventHandler handler = SynchProgress;
            if (handler != null)
            {
                handler(this,p);
            }
        }

        private void CopyFileFromDeviceAndParse( RAPI myrapi, ref XmlDocument xmlData)
        {
            // Build the full pathname of the destination file on the PC
            string uniqueid = Guid.NewGuid().ToString();

            // The GUID keeps downloads from colliding in the shared temp folder. The "get" prefix
            // lets DeleteTempFiles remove the file if Load throws before the File.Delete below.
            string dstfullpath = tempPathLocal + Path.DirectorySeparatorChar + "get" + uniqueid +
                ".xml";

            // Copy the file /temp/get.xml from the device to tempPath
            myrapi.CopyFileFromDevice(dstfullpath, tempPathRemote+"/get.xml");

            // Load the downloaded file
            xmlData.Load(dstfullpath);
            
            // Delete the source get.xml file after we're done!
            myrapi.DeleteDeviceFile(tempPathRemote+"/get.xml");
            // Both copies are deleted only after Load succeeds. On a parse failure, get.xml stays
            // on the device.
            File.Delete(dstfullpath);
        }

        #region CopySignatures
        private void CopySignaturesFromDevice (RAPI myrapi, ref Hashtable htSignatures)
        {
            string pcpath = tempPathLocal + Path.DirectorySeparatorChar;
            string sgnfiles = "*.sgn";

            // Check if any signatures
            FileList allFiles = myrapi.EnumFiles(tempPathRemote + "/" + sgnfiles);
            FileInformation fileinfo = new FileInformation();

            if ((allFiles != null) && (allFiles.Count > 0))
            {
                // Copy to the computer
                for (int i = 0; i < allFiles.Count ; i++)
                {
                    fileinfo = allFiles[i];

                    // Download to temporary directory
                    myrapi.CopyFileFromDevice(pcpath + fileinfo.FileName, tempPathRemote + "/" + fileinfo.FileName);

                    // Delete signature file at device after download
                    myrapi.DeleteDeviceFile(tempPathRemote + "/" + fileinfo.FileName);
                
                    // Prepare the file for merge in hashtables
                    // Read the file from disk
                    FileStream sgnfile = new FileStream(pcpath + fileinfo.FileName, FileMode.Open, FileAccess.Read);
                    StreamReader sgndata = new StreamReader(sgnfile);

                    // Append the Hash List to the main stream
                    string signature = sgndata.ReadToEnd();
                    // The key is the file name with every ".sgn" removed, e.g. "1234.sgn" becomes
                    // "1234".
                    string filename = fileinfo.FileName.Replace(".sgn","");
                    // Hashtable.Add throws if the key is already present, e.g. when the caller
                    // passes a table that already holds that name.
                    htSignatures.Add(filename, signature);

                    // close all file handles
                    sgndata.Close();
                    sgnfile.Close();

                    // Delete from disk
                    File.Delete(pcpath+fileinfo.FileName);
                }
            }

        }


        private void CopyFileToDevice( RAPI myrapi, XmlDocument xmlData)
        {
           // Save xmlData to send.xml
            string uniqueid = Guid.NewGuid().ToString();
            // The "send" prefix is what DeleteTempFiles matches. This local copy is not removed
            // here.
            string dstfullpath = tempPathLocal + Path.DirectorySeparatorChar + "send" + uniqueid +
                ".xml";
            xmlData.Save(dstfullpath);
            
            // Check if a /temp/send.xml already exists on the device
            string tempresponse = tempPathRemote+"/send.xml";
            if(myrapi.DeviceFileExists(tempresponse))
            {
                // There must not be another /temp/send.xml. Delete it!
                myrapi.DeleteDeviceFile(tempresponse);
            }

            myrapi.CopyFileToDevice(dstfullpath, tempresponse);
            
        }

        private void CopySignaturesToDevice(RAPI myrapi)
        {
            // The sub map in temp
            try
            {
                // This assumes tempPathLocal has no trailing separator. For "C:\t" (length 4),
                // "C:\t\x.sgn" gives startPosition 5 and the name "x.sgn".
                int startPosition = tempPathLocal.Length + 1;
                string pcpath = tempPathLocal + Path.DirectorySeparatorChar;
                string sgnfiles = "*.sgn";
                // Any exception ends the loop and is swallowed. Files already copied stay on the
                // device.
                string[] filePaths = Directory.GetFiles(pcpath, sgnfiles);

                foreach(string fileName in filePaths)
                {
                    // Find the name
                    string name = fileName.Substring(startPosition, fileName.Length-startPosition);

                    // Check if its in /temp on PPC
                    if(myrapi.DeviceFileExists(tempPathRemote+"/"+name))
                    {
                        myrapi.DeleteDeviceFile(tempPathRemote+"/"+name);
                    }
                    // Copy it
                    myrapi.CopyFileToDevice(fileName,tempPathRemote+"/"+name);

                    // Remove
                    File.Delete(fileName);
                }

            }
            catch
            {
            }
        }

        #endregion

        private void DoSendSyncData(XmlDocument xmlData, Hashtable htSignatures,
            DateTime updateLastSynch, bool useDate)
        {
            // First create all sgn files

            try
            {
                IDictionaryEnumerator it = htSignatures.GetEnumerator();
                while(it.MoveNext())
                {
                    // These files must exist before CopySignaturesToDevice runs, because it picks
                    // up every *.sgn in the temp folder. FileMode.Create overwrites a file with
                    // the same key.
                    string fileName = tempPathLocal + Path.DirectorySeparatorChar + it.Key+ ".sgn";
                    FileStream fs = 
                        new FileStream(fileName, FileMode.Create);
                    StreamWriter w = new StreamWriter(fs);
                    string writeThis = it.Value.ToString();
                    w.Write(writeThis);
                    w.Close();
                    fs.Close();
                }
            }
            catch
            {

            }

            // Left empty when useDate is false, so the device receives "send " with no date
            // argument.
            string lastsynch = "";

            if(useDate)
            {
                // Convert last update to ticks
                lastsynch = updateLastSynch.Ticks.ToString();
            }

            // This is set before any ReportProgress call so each event carries the send mode.
            currentMode = Mode.Send;

			
            RAPI myrapi = new RAPI();

            // Step 1: Connect to the RAPI Service
            ConnectToDevice(myrapi);

            // Calculate Progress
            ReportProgress(10);

            CopyFileToDevice(myrapi, xmlData);
            // Calculate Progress
            ReportProgress(60);

            CopySignaturesToDevice(myrapi);

            // The device process is started without waiting for it. DeleteTempFiles only touches
            // PC files.
            path = GetProgramPath()+"/"+postpath;
            myrapi.CreateProcess( path+"/SyncMobile.exe","send " +lastsynch);

            // Delete temporary files
            DeleteTempFiles();
            // Calculate Progress
            ReportProgress(100);

        }
		
        /// <summary>
        /// This removes every file in the temp folder whose name starts with "get" or "send", not
        /// only those from the current run.
        /// </summary>
        private void DeleteTempFiles()
        {
            // Make sure we delete temporary files at the end of sync
            try
            {
                string pcpath = tempPathLocal + Path.DirectorySeparatorChar;
                string[] getFilePaths = Directory.GetFiles(pcpath, "get*");
                
                foreach (string fileName in getFilePaths) 
                {
                    File.Delete(fileName);
                }

                string[] sendFilePaths = Directory.GetFiles(pcpath,"send*");
                foreach(string fileName in sendFilePaths)
                {
                    File.Delete(fileName);
                }
            }
            catch
            {
            }		
        }
		
        #region ISynchronizer Members
        /// <summary>
        /// Step order matters. The program path must be set before the install check and launch,
        /// and signatures are pulled before get.xml is parsed.
        /// </summary>
        public void GetSyncData(ref System.Xml.XmlDocument xmlData, ref Hashtable htSignatures)
        {
            currentMode = Mode.Get;
			
            RAPI myrapi = new RAPI();

            try
            {
                // Step 1: Connect to the RAPI Service
                ConnectToDevice(myrapi);
                // Calculate Progress
                ReportProgress(10);


                // IsApplicationInstalled and LaunchApplication both build device paths from this
                // field.
                path = GetProgramPath()+"/"+postpath;
				
                // Does the program exist on the device
                if (IsApplicationInstalled(myrapi))
                {

                    // Step 2: Lauch the application and wait until it's done
                    LaunchApplication(myrapi);
					
                    // Step 3: Copy Signatures from Device
                    CopySignaturesFromDevice(myrapi, ref htSignatures);

                    // Step 4: Copy the file and parse it!
                    CopyFileFromDeviceAndParse(myrapi, ref xmlData);
                }
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        public void SendSyncData(System.Xml.XmlDocument xmlData, Hashtable htSignatures)
        {
            // With useDate false the date is ignored, so no last-sync ticks are passed to the
            // device.
            DoSendSyncData(xmlData,htSignatures,new DateTime(), false);
        }
        #endregion
    }
    #endregion

    #region CloseApplicationFirstException Class
    public class CloseApplicationFirstException: Exception
    {
        public CloseApplicationFirstException(string message) : base(message)
        {
        }
    }
    #endregion

    #region ApplicationNotInstalledException Class
    public class ApplicationNotInstalledException: Exception
    {
        public ApplicationNotInstalledException(string message) : base(message)
        {
        }
    }
    #endregion

    #region SynchTimeOutException Class
    public class SynchTimeOutException: Exception
    {
        /// <summary>
        /// The wait time in seconds, as computed in LaunchApplication.
        /// </summary>
        public int timeout;

        public SynchTimeOutException(string message, int timeout) : base(message)
        {
            this.timeout = timeout;
        }
    }
    #endregion

    #region DeviceNotPresentException Class
    public class DeviceNotPresentException: Exception
    {
        public DeviceNotPresentException(string message) : base(message)
        {
        }
    }
    #endregion

}
