using System.Management;

namespace UpdateQuadaNex
{
    /// <summary>
    /// 取得CPU信息
    /// </summary>
    class CPUInfo
    {
        /// <summary>
        /// 第一个处理器的 "ProcessorId$Name"（WMI Win32_Processor）。
        /// </summary>
        public static string GetCpuInfo()
        {
            using (ManagementClass mc = new ManagementClass("Win32_Processor"))
            {
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // Only the first instance is used. A missing property concatenates as empty,
                    // giving for example "$Name".
                    return mo["ProcessorId"] + "$" + mo["Name"];
                }
            }
            // Returns "" when WMI lists no processor.
            return "";
        }
    }
}
