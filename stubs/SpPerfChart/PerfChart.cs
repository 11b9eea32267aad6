// Stand-in for the third-party SpPerfChart control, which no package registry here serves: only
// the members that UDManager sets and calls. It draws the values it is given as a line over the
// style's gradient, with the grid and average lines that the style turns on, scaled to the largest
// value shown.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SpPerfChart
{
    /// <summary>
    /// This stub has only Relative and always scales to the largest value shown. The real
    /// SpPerfChart also has an Absolute mode.
    /// </summary>
    public enum ScaleMode { Relative }

    public enum TimerMode { Disabled }

    public class ChartPen
    {
        public Color Color = Color.Black;
        public DashStyle DashStyle = DashStyle.Solid;
        public float Width = 1F;

        internal Pen ToPen()
        {
            Pen pen = new Pen(Color, Width);
            pen.DashStyle = DashStyle;
            return pen;
        }
    }

    public class PerfChartStyle
    {
        public bool AntiAliasing;
        public ChartPen AvgLinePen = new ChartPen();
        public Color BackgroundColorBottom = Color.White;
        public Color BackgroundColorTop = Color.White;
        public ChartPen ChartLinePen = new ChartPen();
        public ChartPen HorizontalGridPen = new ChartPen();
        public bool ShowAverageLine;
        public bool ShowHorizontalGridLines;
        public bool ShowVerticalGridLines;
        public ChartPen VerticalGridPen = new ChartPen();
    }

    public class PerfChart : UserControl
    {
        private const int valueSpacing = 5;
        private const int gridSpacing = 15;
        private readonly List<decimal> values = new List<decimal>();
        private readonly PerfChartStyle perfChartStyle = new PerfChartStyle();

        public PerfChart()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public PerfChartStyle PerfChartStyle { get { return perfChartStyle; } }

        public ScaleMode ScaleMode { get; set; }

        /// <summary>
        /// In this stub TimerMode and TimerInterval are only stored and no timer runs, so every
        /// AddValue repaints at once. In the real control, a mode other than Disabled holds values
        /// back and draws them on a timer.
        /// </summary>
        public TimerMode TimerMode { get; set; }

        public int TimerInterval { get; set; }

        /// <summary>
        /// Adds a value at the right edge; called on the control's thread.
        /// </summary>
        public void AddValue(decimal value)
        {
            lock (values)
            {
                values.Insert(0, value);
                // Keeps only what fits in the width.
                if (values.Count > Width / valueSpacing + 2)
                    values.RemoveAt(values.Count - 1);
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle area = ClientRectangle;
            if (area.Width <= 0 || area.Height <= 0)
                return;
            g.SmoothingMode = perfChartStyle.AntiAliasing ? SmoothingMode.AntiAlias : SmoothingMode.None;
            using (Brush background = new LinearGradientBrush(area, perfChartStyle.BackgroundColorTop, perfChartStyle.BackgroundColorBottom, LinearGradientMode.Vertical))
                g.FillRectangle(background, area);

            if (perfChartStyle.ShowVerticalGridLines)
                using (Pen pen = perfChartStyle.VerticalGridPen.ToPen())
                    for (int x = area.Width - 1; x >= 0; x -= gridSpacing)
                        g.DrawLine(pen, x, 0, x, area.Height);
            if (perfChartStyle.ShowHorizontalGridLines)
                using (Pen pen = perfChartStyle.HorizontalGridPen.ToPen())
                    for (int y = gridSpacing; y < area.Height; y += gridSpacing)
                        g.DrawLine(pen, 0, y, area.Width, y);

            decimal[] shown;
            lock (values)
                shown = values.ToArray();
            if (shown.Length == 0)
                return;
            decimal max = 0, sum = 0;
            foreach (decimal value in shown)
            {
                max = Math.Max(max, value);
                sum += value;
            }
            if (max <= 0)
                return;

            PointF[] points = new PointF[shown.Length];
            for (int i = 0; i < shown.Length; i++)
                points[i] = new PointF(area.Width - 1 - i * valueSpacing, YOf(shown[i], max, area.Height));
            using (Pen pen = perfChartStyle.ChartLinePen.ToPen())
                if (points.Length > 1)
                    g.DrawLines(pen, points);
                else
                    g.DrawLine(pen, points[0].X - valueSpacing, points[0].Y, points[0].X, points[0].Y);

            if (perfChartStyle.ShowAverageLine)
                using (Pen pen = perfChartStyle.AvgLinePen.ToPen())
                {
                    float y = YOf(sum / shown.Length, max, area.Height);
                    g.DrawLine(pen, 0, y, area.Width, y);
                }
        }

        // The largest value shown reaches the top, with a pixel to spare.
        private static float YOf(decimal value, decimal max, int height)
        {
            return (float)(height - 1 - (height - 2) * value / max);
        }
    }
}
