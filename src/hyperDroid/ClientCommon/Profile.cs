using System.Management;

namespace BrilaLix.hyperDroid.ClientCommon
{
    public static class Profile
    {
        /// <summary>
        /// The first value of the first object a WMI query returns, as text; "" when there is none.
        /// </summary>
        public static string GetSysInfo(string wmiQuery)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery))
            {
                foreach (ManagementObject managementObject in searcher.Get())
                {
                    foreach (PropertyData property in managementObject.Properties)
                    {
                        return System.Convert.ToString(property.Value);
                    }
                }
            }
            return "";
        }
    }
}
