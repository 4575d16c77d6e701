using System.Management;

namespace BaseLibrary
{
    /// <summary>
    /// Identifiers of this machine read through WMI: the processor, the first network adapter in
    /// use and the system disk. Each is empty when WMI does not give it.
    /// </summary>
    public static class WMI
    {
        public static string GetCPUId()
        {
            return FirstValue("SELECT ProcessorId FROM Win32_Processor", "ProcessorId");
        }

        public static string GetMACAddress()
        {
            return FirstValue("SELECT MACAddress FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = TRUE", "MACAddress");
        }

        public static string GetDiskInfo()
        {
            return FirstValue("SELECT VolumeSerialNumber FROM Win32_LogicalDisk WHERE DeviceID = 'C:'", "VolumeSerialNumber");
        }

        private static string FirstValue(string query, string property)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementObject item in searcher.Get())
                {
                    object value = item[property];
                    if (value != null)
                        return value.ToString();
                }
            }
            return string.Empty;
        }
    }
}
