<%@ Page Language="C#" %><%--
  Stand-in for the vendor update server's NetHelper version check (NetHelper1.0/Verify.aspx?version=...):
  answers 1 when the version asked about is older than the newest kept in newest.txt beside this page, else 0.
--%><script runat="server">
    protected string Answer()
    {
        decimal asked;
        decimal newest = decimal.Parse(System.IO.File.ReadAllText(Server.MapPath("newest.txt")).Trim(), System.Globalization.CultureInfo.InvariantCulture);
        bool known = decimal.TryParse(Request.QueryString["version"], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out asked);
        return known && asked < newest ? "1" : "0";
    }
</script><%= Answer() %>