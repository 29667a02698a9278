/*
 * Builds a single 3D chart straight from the raw startup parameters, with the series type chosen
 * by the numeric RenderAs value. The constructor reads and decodes the parameters itself and
 * parses every <tab> element of the XML into CustomerInfo rows. CreateChart then turns those rows,
 * the title string and the size fields into a chart inside LayoutRoot. App uses this page when
 * ReportName is absent or matches none of the dedicated reports.
 */
namespace SilverReport
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Xml.Linq;
    using System.Linq;
    using Visifire.Charts;
    using System.Windows.Browser;
    using System.Text;

    public partial class MainPage : UserControl
    { 
        List<CustomerInfo> cis = null;
        private string reportTitle = "";
        private int renderAs = 0;
        private int width = 0;
        private int height = 0;
        public MainPage(IDictionary<string, string> initParams)
        {
            // Every one of these keys must be in initParams, and the numeric ones must parse as
            // int. A missing key throws KeyNotFoundException and a bad number throws
            // FormatException, both before InitializeComponent runs.
            string ReportName = initParams["ReportName"];
            reportTitle = initParams["Title"];
            width = int.Parse(initParams["Width"]);
            height = int.Parse(initParams["Height"]);

            int year = int.Parse(initParams["Year"]);
            int month = int.Parse(initParams["Month"]);
            int day = int.Parse(initParams["Day"]);
            renderAs = int.Parse(initParams["RenderAs"]);
            String inputXml = initParams["Xml"];
            // After this line inputXml holds the UTF-8 text of the Base64 Xml parameter.
            inputXml = DecodeBase64("UTF-8",inputXml);

            InitializeComponent();

            this.Width = width;
            this.Height = height;

            //1,读取Xml结构数据
            XDocument xdoc = XDocument.Parse(inputXml);
            // Each <tab> element at any depth becomes one row. It needs exactly one Name and one
            // Value child, with a Value that parses as decimal, or the query throws when ToList
            // runs.
            var list = from chartData in xdoc.Descendants("tab")
                       select new CustomerInfo()
                       {
                           Name = chartData.Elements("Name").SingleOrDefault().Value,
                           Value = decimal.Parse(chartData.Elements("Value").SingleOrDefault().Value)
                       };
            cis = list.ToList();
            CreateChart();
        }

        public void CreateChart()
        {
            //2,创建图形对象
            Chart chart = new Chart();
            chart.Width = width;
            chart.Height = height;
            chart.ScrollingEnabled = false;
            chart.View3D = true;

            Axis axisX = new Axis();
            axisX.IntervalType = Visifire.Charts.IntervalTypes.Days;
            axisX.Interval = 1;
            chart.AxesX.Add(axisX);


            //3,添加展现图形种类
            for (int i = 0; i < 1; i++)
            {
                DataSeries series = new DataSeries();

                // The integer is cast straight to the RenderAs enum, so it selects the member with
                // that underlying value. The cast also accepts a number that matches no member.
                series.RenderAs = (Visifire.Charts.RenderAs)renderAs;

                series.XValueType = ChartValueTypes.Numeric;
                series.LabelEnabled = true;

                DataPoint point;
                decimal total = 0;
                foreach (CustomerInfo ci in cis)
                {
                    point = new DataPoint();
                    point.AxisXLabel = ci.Name ;
                    point.YValue = Convert.ToDouble(ci.Value);

                    series.DataPoints.Add(point);

                    total = total + ci.Value;

                }

                 

                //添加数据标题
                string[] titles = reportTitle.Split(';');
                foreach (string tt in titles)
                {
                    Title title = new Title();
                    title.Text = tt.Replace("$count", total.ToString());
                    
                    chart.Titles.Add(title);
                }
                chart.Series.Add(series);
            }
            //4,添加一系列，增加图形
            LayoutRoot.Children.Add(chart);
        }
        /// <summary>
        /// FromBase64String is outside the try, so malformed Base64 lets FormatException escape.
        /// The catch covers only the encoding lookup and the conversion, and in that case returns
        /// the input unchanged.
        /// </summary>
        public static string DecodeBase64(string code_type,string code)
        {
            string decode = "";
            byte[] bytes = Convert.FromBase64String(code);
            try
            {
                Encoding encode = Encoding.GetEncoding(code_type);
                decode = encode.GetString(bytes, 0, bytes.Length);
            }
            catch
            {
                decode = code;
            }
            return decode;
        }
        public class CustomerInfo
        {
            private string name;

            /// <summary>
            /// 客户名称
            /// </summary>
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            private decimal count;
            /// <summary>
            /// 销售额
            /// </summary>
            public decimal Value
            {
                get { return count; }
                set { count = value; }
            }
        }
    }
}
