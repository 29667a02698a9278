/*
 * Shows the XML rows as a single 3D column chart whose titles can include the sum of all values.
 * The constructor stores the size and date, parses every <tab> element into a CustomerInfo list
 * and then calls CreateChart. CreateChart reads that list and the stored title and size, builds
 * the chart and adds it to LayoutRoot.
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

    public partial class ColumnReport : UserControl
    {
        List<CustomerInfo> cis = null;
        private string reportTitle = "";
        private int _width = 0, _height = 0;
        private int _year = 0;
        private int _month = 0;

        public ColumnReport(string title, String inputXml, int width, int height, int year, int month)
        {
            // InitializeComponent has to run before CreateChart, because CreateChart adds the
            // chart to LayoutRoot, which the XAML load creates.
            InitializeComponent();
            reportTitle = title;
            _width = width;
            _height = height;
            _year = year; _month = month;

            this.Width = width;
            this.Height = height;

            //1,读取Xml结构数据
            XDocument xdoc = XDocument.Parse(inputXml);
            // Each <tab> element at any depth becomes one row, and the query runs when ToList is
            // called. A row needs exactly one Name and one Value child: SingleOrDefault throws on
            // duplicates, and a missing child yields null, so reading .Value throws. Value must
            // also parse as decimal.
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
            chart.Width = _width;
            chart.Height = _height;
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

                series.RenderAs = RenderAs.Column;

                series.XValueType = ChartValueTypes.Numeric;
                series.LabelEnabled = true;

                DataPoint point;
                decimal total = 0;
                foreach (CustomerInfo ci in cis)
                {
                    point = new DataPoint();
                    point.AxisXLabel = ci.Name;
                    // Each value is converted to double for the chart point, while the title total
                    // stays an exact decimal sum.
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
        public class CustomerInfo
        {
            private string name;

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            private decimal count;

            public decimal Value
            {
                get { return count; }
                set { count = value; }
            }
        }
    }
}
