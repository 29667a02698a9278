<%-- Stands in for the vendor's update list of SignIn 2.0 (SignIn.Update reads it): every file under files\
     with its MD5 (Base64, as Update.MD5GenerateHash), as the DataTable XML with its inline schema. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Security.Cryptography" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable dt = new DataTable("filemd5");
        dt.Columns.Add("Path", typeof(string));
        dt.Columns.Add("Md5", typeof(string));
        string root = Path.GetFullPath(Server.MapPath("files")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
        {
            using (FileStream fs = File.OpenRead(file))
            using (MD5 md5 = MD5.Create())
            {
                dt.Rows.Add(file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '\\'), Convert.ToBase64String(md5.ComputeHash(fs)));
            }
        }
        Response.ContentType = "text/xml";
        dt.WriteXml(Response.OutputStream, XmlWriteMode.WriteSchema);
        Response.End();
    }
</script>
