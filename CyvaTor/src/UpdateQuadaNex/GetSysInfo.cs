/*
 * Gathers identifying details of the local machine and installed software once, in the
 * constructor, and exposes them through read-only properties. The steps run in order: network
 * adapter, software name and version from update settings, CPU details, then system name and
 * licensing type from web.config under the startup folder. Any failure is swallowed, so fields
 * filled before the failing step keep their values and later ones stay null or 0.
 */
using System;
using System.IO;
using System.Management;
using System.Windows.Forms;
using CyvaTor;

namespace UpdateQuadaNex
{
    /// <summary>
    /// 取得系统信息
    /// </summary>
    class GetSysInfo
    {
        private string _SystemName; //系统名称
        private AdapterInfo.Adapter _Adapter; //Mac信息
        private string _SoftName; //软件名称
        private decimal _VersionID; //版本号
        private int _VersionTypeID; //授权方式
        private string _CpuID; //CPUID
        private string _CpuName; //CPU型号

        public string SystemName
        {
            get { return _SystemName; }
        }

        public AdapterInfo.Adapter Adapter
        {
            get { return _Adapter; }
        }

        public string SoftName
        {
            get { return _SoftName; }
        }

        public decimal VersionID
        {
            get { return _VersionID; }
        }

        public int VersionTypeID
        {
            get { return _VersionTypeID; }
        }

        public string CpuID
        {
            get { return _CpuID; }
        }

        public string CpuName
        {
            get { return _CpuName; }
        }

        public GetSysInfo()
        {
            try
            {
                //取得MAC地址
                AdapterInfo m = new AdapterInfo();
                AdapterInfo.Adapter adapter = m.LocalAdapter;
                _Adapter = adapter;

                //取得软件名称
                _SoftName = UpdateSettings.SoftName;

                //取得版本号
                _VersionID = UpdateSettings.Version;

                //取得CPU信息
                string[] cpuInfo = CPUInfo.GetCpuInfo().Split('$');
                // The CPU string is split on '$' into ID then model; without a '$' the index [1]
                // throws, leaving CpuName, SystemName and VersionTypeID unset.
                _CpuID = cpuInfo[0];
                _CpuName = cpuInfo[1];

                #region 验证文件是否存在，以便获得配置信息
                string dllFile = Application.StartupPath + @"\bin\" + UpdateSettings.DllName;
                string configFile = Application.StartupPath + @"\web.config";

                // Both files are checked before the config is read, so a missing file leaves
                // SystemName null and VersionTypeID 0.
                if (!File.Exists(dllFile))
                {
                    throw new Exception("没有找到程序集：" + dllFile);
                }

                if (!File.Exists(configFile))
                {
                    throw new Exception("没有找到配置文件：" + configFile);
                }

                // If VersionType is not an integer, int.Parse throws after SystemName is already
                // set, so VersionTypeID stays 0.
                WebConfig wc = new WebConfig(configFile);

                //取得系统名称
                _SystemName = wc.GetAppSettings("SchoolName");

                //取得授权方式
                _VersionTypeID = int.Parse(wc.GetAppSettings("VersionType"));

                #endregion
            }
            catch
            {
            }
        }
    }
}
