/*
 * Gathers machine identifiers through WMI and a list of module versions from the application
 * folder, and packages them into a RunningContextInfo with readonly fields. CurrentContextInfo is
 * the entry point. It scans the entry assembly's folder and its Plugins subfolder for versions,
 * then asks fresh RunningContext instances for the processor ID and the system drive serial.
 * RunningContext holds no state, so every property read runs a new WMI query.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Reflection;

namespace PriraTor.Utils
{
    public class RunningContext
    {
        #region Public Properties

        /// <summary>
        /// Returns a new instance on every access rather than a cached one; the class has no
        /// fields, so all instances behave the same.
        /// </summary>
        public static RunningContext Current
        {
            get { return new RunningContext(); }
        }

        public string CPUID
        {
            get
            {
                // Only the first processor returned is used and any others are ignored; the result
                // is null when the query yields no processor.
                try
                {
                    foreach (ManagementObject processor in new ManagementClass("Win32_Processor").GetInstances())
                        return (string)processor["ProcessorId"];
                }
                catch (NotImplementedException)
                {
                    // No WMI under mono: the machine's id stands in.
                    return File.ReadAllText("/etc/machine-id").Trim();
                }
                return null;
            }
        }

        public string MotherBoardID
        {
            get
            {
                try
                {
                    ManagementClass mc = new ManagementClass("Win32_BaseBoard");
                    ManagementObjectCollection moc = mc.GetInstances();
                    ManagementObjectCollection.ManagementObjectEnumerator moe = moc.GetEnumerator();
                    moe.MoveNext();
                    ManagementObject mo = (ManagementObject)moe.Current;
                    // Any failure, such as no board instance or a null SerialNumber, lands in the
                    // catch and yields the fixed text below instead of a serial.
                    return mo.Properties["SerialNumber"].Value.ToString();
                }
                catch
                {
                    return "MotherboardID";
                }
            }
        }

        public string SystemDriveSerial
        {
            get
            {
                ManagementObjectCollection disks;
                try { disks = new ManagementClass("Win32_LogicalDisk").GetInstances(); }
                catch (NotImplementedException) { return null; } // no WMI under mono; CPUID carries the machine's id
                foreach (ManagementObject disk in disks)
                {
                    // Compares against the drive letter of the system folder, e.g. a system
                    // directory of C:\Windows\system32 gives C:. If no disk matches, the loop ends
                    // and the exception below is thrown.
                    if ((string)disk["DeviceID"] != Environment.SystemDirectory.Substring(0, 2))
                        continue;

                    return (string)disk["VolumeSerialNumber"];
                }

                throw new Exception("No system drive found!");
            }
        }

        public static RunningContextInfo CurrentContextInfo
        {
            get
            {
                List<string> versions = new List<string>();
                FileInfo modulefileInfo = new FileInfo(Assembly.GetEntryAssembly().Location);
                foreach (FileInfo file in modulefileInfo.Directory.GetFiles("*.dll"))
                {
                    try
                    {
                        AssemblyName name = AssemblyName.GetAssemblyName(file.FullName);
                        versions.Add(name.FullName);
                    }
                    catch { }
                }
                foreach (FileInfo file in modulefileInfo.Directory.GetFiles("*.exe"))
                {
                    try
                    {
                        AssemblyName name = AssemblyName.GetAssemblyName(file.FullName);
                        versions.Add(name.FullName);
                    }
                    catch { }
                }
                foreach (FileInfo file in modulefileInfo.Directory.GetFiles("*.chm"))
                {
                    DateTime dt = File.GetLastWriteTimeUtc(file.FullName);
                    // Help files get a version built from their last UTC write time: seconds since
                    // the Unix epoch, plus one day. A file written 1000 seconds after the epoch
                    // gives 87400, which produces "x.chm, Version=0.0.0.87400, ".
                    TimeSpan span = (dt.ToUniversalTime()) - new DateTime(1970, 1, 1, 0, 0, 0);
                    span = span.Add(new TimeSpan(24, 0, 0));
                    versions.Add(file.Name.ToString() + ", Version=0.0.0." + span.TotalSeconds.ToString("0") + ", ");
                }
                // Marker entry that separates main-folder modules from plugin modules in the list.
                versions.Add("__Plugins__");
                // A missing Plugins subfolder yields no plugin entries, and files that are not
                // assemblies are skipped as in the main folder.
                DirectoryInfo[] pluginDirs = modulefileInfo.Directory.GetDirectories("Plugins");
                foreach (FileInfo file in pluginDirs.Length > 0 ? pluginDirs[0].GetFiles("*.dll") : new FileInfo[0])
                {
                    try
                    {
                        AssemblyName name = AssemblyName.GetAssemblyName(file.FullName);
                        versions.Add(name.FullName);
                    }
                    catch { }
                }
                        
                return new RunningContextInfo(Current.CPUID, Current.SystemDriveSerial, versions);
            }
        }

        #endregion
    }

    public class RunningContextInfo
    {
        public readonly string CPUID;
        public readonly string SystemDriveSerial;
        /// <summary>
        /// The list reference is readonly but its contents are not; the parameterless constructor
        /// leaves both IDs null and this list empty.
        /// </summary>
        public readonly List<string> ModuleVersions = new List<string>();

        public RunningContextInfo(string cpuID, string systemDriveSerial, IEnumerable<string> versions)
        {
            this.CPUID = cpuID;
            this.SystemDriveSerial = systemDriveSerial;
            ModuleVersions.AddRange(versions);
        }

        public RunningContextInfo()
        {
        }
    }
}
