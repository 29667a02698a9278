using System;
using System.Data;
using System.IO;
using System.Reflection;

namespace EvlaLix
{
    /// <summary>
    /// The client's own printer and print mode for a document type, read from printset.config
    /// beside the assembly (a DataTable "PrintSet" written as XML, like config.config: DocType,
    /// PrinterName, PrintModeID). PrinterName is "" and PrintModeID 0 when the type has no row.
    /// </summary>
    public class ClientPrintSet
    {
        private string printerName = "";
        private int printModeID = 0;

        public ClientPrintSet(int docType)
        {
            string file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "printset.config");
            if (!File.Exists(file))
                return;
            DataTable dt = new DataTable("PrintSet");
            dt.Columns.Add("DocType", typeof(int));
            dt.Columns.Add("PrinterName", typeof(string));
            dt.Columns.Add("PrintModeID", typeof(int));
            dt.ReadXml(file);
            foreach (DataRow row in dt.Rows)
            {
                if (row["DocType"] == DBNull.Value || (int)row["DocType"] != docType)
                    continue;
                printerName = row["PrinterName"] == DBNull.Value ? "" : (string)row["PrinterName"];
                printModeID = row["PrintModeID"] == DBNull.Value ? 0 : (int)row["PrintModeID"];
            }
        }

        public string PrinterName
        {
            get { return printerName; }
        }

        public int PrintModeID
        {
            get { return printModeID; }
        }
    }
}
