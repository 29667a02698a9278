<%@ WebService Language="C#" Class="UpdateService2012" %>
// Stand-in for the vendor's update web service (webapi/UpdateService2012.asmx). It answers from the
// service packs kept in App_Data/ServicePacks.xml, serves the packs beside it, appends each update
// log to App_Data/UpdateLog.log, and as a licence service always refuses (GetLicenseInfo: no rows).
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Services;

[WebService(Namespace = "http://tempuri.org/")]
public class UpdateService2012 : WebService
{
    private DataTable Packs(string softName, decimal mostlyVersion)
    {
        DataSet ds = new DataSet("ServicePacks");
        DataTable all = ds.Tables.Add("ServicePack");
        all.Columns.Add("SPackID", typeof(int));
        all.Columns.Add("SoftName", typeof(string));
        all.Columns.Add("MostlyVersion", typeof(decimal));
        all.Columns.Add("Version", typeof(decimal));
        all.Columns.Add("Grade", typeof(string));
        all.Columns.Add("DateAndTime", typeof(DateTime));
        all.Columns.Add("Remark", typeof(string));
        all.Columns.Add("Path", typeof(string));
        all.Columns.Add("Session", typeof(string));
        all.Columns.Add("VersionTypeID", typeof(int));
        all.Columns.Add("SN", typeof(string));
        ds.ReadXml(Server.MapPath("~/App_Data/ServicePacks.xml"), XmlReadMode.IgnoreSchema);
        DataTable packs = all.Clone();
        foreach (DataRow row in all.Rows)
        {
            if (string.Equals((string)row["SoftName"], softName, StringComparison.OrdinalIgnoreCase) && (decimal)row["MostlyVersion"] == mostlyVersion)
            {
                packs.ImportRow(row);
            }
        }
        return packs;
    }

    [WebMethod]
    public decimal GetNewVersion(string softName, decimal mostlyVersion)
    {
        decimal newest = 0;
        foreach (DataRow row in Packs(softName, mostlyVersion).Rows)
        {
            newest = Math.Max(newest, (decimal)row["Version"]);
        }
        return newest;
    }

    /// <summary>The packs newer than the caller's version (or of its version, released after its
    /// LastVersionDate), oldest first, each Path a full download address.</summary>
    [WebMethod]
    public DataSet GetServicePack2(string softName, decimal mostlyVersion, int versionTypeID, decimal version, int sn, string lastVersionDate)
    {
        DateTime last;
        bool dated = DateTime.TryParse(lastVersionDate, out last);
        DataTable packs = Packs(softName, mostlyVersion);
        DataTable newer = packs.Clone();
        foreach (DataRow row in packs.Select("", "Version, DateAndTime"))
        {
            decimal v = (decimal)row["Version"];
            if (v > version || (v == version && dated && (DateTime)row["DateAndTime"] > last))
            {
                row["Path"] = new Uri(Context.Request.Url, (string)row["Path"]).ToString();
                newer.ImportRow(row);
            }
        }
        DataSet ds = new DataSet("ServicePacks");
        ds.Tables.Add(newer);
        return ds;
    }

    [WebMethod]
    public DataSet GetLicenseInfo(string softName, decimal mostlyVersion, decimal version, int sn)
    {
        DataSet ds = new DataSet("LicenseInfo");
        DataTable licences = ds.Tables.Add("License");
        licences.Columns.Add("SN", typeof(string));
        licences.Columns.Add("VersionTypeID", typeof(int));
        licences.Columns.Add("Session", typeof(string));
        licences.Columns.Add("SchoolCount", typeof(int));
        return ds;
    }

    [WebMethod]
    public bool InsertUpdateLog(string systemName, string adapterName, string macAddress, int sn, string pnpDeviceID, string netConnectionID, int index, string softName, decimal version, string versionType, string cpuID, string cpuName, int isReg)
    {
        string line = string.Join("\t", new string[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), Context.Request.UserHostAddress, systemName, adapterName, macAddress, sn.ToString(), pnpDeviceID, netConnectionID, index.ToString(), softName, version.ToString(), versionType, cpuID, cpuName, isReg.ToString() });
        lock (typeof(UpdateService2012))
        {
            File.AppendAllText(Server.MapPath("~/App_Data/UpdateLog.log"), line + Environment.NewLine);
        }
        return true;
    }
}
