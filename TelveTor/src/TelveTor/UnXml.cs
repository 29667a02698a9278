using System;
using System.Data;
using System.IO;

namespace TelveTor
{
    /// <summary>
    /// The product's names from the install log (Install_Log.config, in the install folder beside the
    /// running program): the Base row's ChineseName, VersionYear and TypeName.
    /// </summary>
    static class UnXml
    {
        private static DataRow _Base;

        private static DataRow Base
        {
            get
            {
                // The file is read once and the row is cached. If the read or Rows[0] throws,
                // _Base stays null, and the next access tries again.
                if (_Base == null)
                {
                    DataSet ds = new DataSet();
                    DataTable dt = new DataTable("Base");
                    dt.Columns.Add("ChineseName", typeof(string));
                    dt.Columns.Add("VersionYear", typeof(string));
                    dt.Columns.Add("TypeName", typeof(string));
                    ds.Tables.Add(dt);
                    // IgnoreSchema keeps the three columns defined above. Data that does not fit
                    // them is discarded.
                    ds.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Install_Log.config"), XmlReadMode.IgnoreSchema);
                    _Base = dt.Rows[0];
                }
                return _Base;
            }
        }

        public static string ChineseName
        {
            // An element missing from the Base row reads as DBNull, which gives an empty string.
            get { return Base["ChineseName"].ToString(); }
        }

        public static string VersionYear
        {
            get { return Base["VersionYear"].ToString(); }
        }

        public static string TypeName
        {
            get { return Base["TypeName"].ToString(); }
        }
    }
}
