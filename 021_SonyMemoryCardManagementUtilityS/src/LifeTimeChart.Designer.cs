namespace Sony.MemoryCardManagementUtility.SxS.Information
{
    partial class LifeTimeChart
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.TextAnnotation textAnnotation1 = new System.Windows.Forms.DataVisualization.Charting.TextAnnotation();
            System.Windows.Forms.DataVisualization.Charting.ImageAnnotation imageAnnotation1 = new System.Windows.Forms.DataVisualization.Charting.ImageAnnotation();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.StripLine stripLine1 = new System.Windows.Forms.DataVisualization.Charting.StripLine();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.labelXValueMin = new System.Windows.Forms.Label();
            this.MainChart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.labelYValueMax = new System.Windows.Forms.Label();
            this.labelXValueMax = new System.Windows.Forms.Label();
            this.labelYValueMin = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelYLabel = new System.Windows.Forms.Panel();
            this.panelBottom = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.MainChart)).BeginInit();
            this.panel1.SuspendLayout();
            this.panelYLabel.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelXValueMin
            // 
            this.labelXValueMin.AutoSize = true;
            this.labelXValueMin.ForeColor = System.Drawing.Color.FromArgb(129, 129, 129);
            this.labelXValueMin.Location = new System.Drawing.Point(39, 4);
            this.labelXValueMin.Name = "labelXValueMin";
            this.labelXValueMin.Size = new System.Drawing.Size(0, 12);
            this.labelXValueMin.TabIndex = 4;
            // 
            // MainChart
            // 
            textAnnotation1.Alignment = System.Drawing.ContentAlignment.MiddleLeft;
            textAnnotation1.AnchorAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            textAnnotation1.AnchorY = 50.5D;
            textAnnotation1.ClipToChartArea = "MainChartArea";
            textAnnotation1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            textAnnotation1.ForeColor = System.Drawing.Color.Gainsboro;
            textAnnotation1.Height = 80D;
            textAnnotation1.IsMultiline = true;
            textAnnotation1.Name = "Text";
            textAnnotation1.Text = "Text";
            textAnnotation1.Visible = false;
            textAnnotation1.Width = 60D;
            textAnnotation1.X = 37D;
            textAnnotation1.YAxisName = "MainChartArea\\rY";
            imageAnnotation1.Alignment = System.Drawing.ContentAlignment.MiddleLeft;
            imageAnnotation1.AnchorY = 41D;
            imageAnnotation1.ClipToChartArea = "MainChartArea";
            imageAnnotation1.Name = "Image";
            imageAnnotation1.Visible = false;
            imageAnnotation1.X = 15D;
            imageAnnotation1.YAxisName = "MainChartArea\\rY";
            this.MainChart.Annotations.Add(textAnnotation1);
            this.MainChart.Annotations.Add(imageAnnotation1);
            this.MainChart.AntiAliasing = System.Windows.Forms.DataVisualization.Charting.AntiAliasingStyles.Graphics;
            this.MainChart.BackColor = System.Drawing.Color.FromArgb(38, 38, 38);
            this.MainChart.CausesValidation = false;
            chartArea1.AlignmentOrientation = System.Windows.Forms.DataVisualization.Charting.AreaAlignmentOrientations.All;
            chartArea1.AxisX.IsMarginVisible = false;
            chartArea1.AxisX.IsStartedFromZero = false;
            chartArea1.AxisX.LabelAutoFitMaxFontSize = 9;
            chartArea1.AxisX.LabelAutoFitMinFontSize = 9;
            chartArea1.AxisX.LabelStyle.Enabled = false;
            chartArea1.AxisX.LabelStyle.ForeColor = System.Drawing.Color.FromArgb(129, 129, 129);
            chartArea1.AxisX.LabelStyle.Format = "DD/MM/YYYY";
            chartArea1.AxisX.LineColor = System.Drawing.Color.Empty;
            chartArea1.AxisX.LineWidth = 0;
            chartArea1.AxisX.MajorGrid.Enabled = false;
            chartArea1.AxisX.MajorGrid.LineColor = System.Drawing.Color.FromArgb(0, 142, 254);
            chartArea1.AxisX.MajorTickMark.Enabled = false;
            chartArea1.AxisX.TextOrientation = System.Windows.Forms.DataVisualization.Charting.TextOrientation.Horizontal;
            chartArea1.AxisX.TitleForeColor = System.Drawing.Color.FromArgb(0, 142, 254);
            chartArea1.AxisY.IsMarginVisible = false;
            chartArea1.AxisY.LabelStyle.Enabled = false;
            chartArea1.AxisY.LineColor = System.Drawing.Color.Empty;
            chartArea1.AxisY.LineWidth = 0;
            chartArea1.AxisY.MajorGrid.Interval = 10D;
            chartArea1.AxisY.MajorGrid.IntervalOffset = 10D;
            chartArea1.AxisY.MajorGrid.IntervalOffsetType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Number;
            chartArea1.AxisY.MajorGrid.IntervalType = System.Windows.Forms.DataVisualization.Charting.DateTimeIntervalType.Number;
            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.FromArgb(49, 49, 49);
            chartArea1.AxisY.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea1.AxisY.Maximum = 101D;
            chartArea1.AxisY.Minimum = 0D;
            stripLine1.BackColor = System.Drawing.Color.FromArgb(20, 20, 20);
            stripLine1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            stripLine1.ForeColor = System.Drawing.Color.FromArgb(117, 117, 117);
            stripLine1.StripWidth = 1D;
            stripLine1.Text = "1%";
            stripLine1.TextAlignment = System.Drawing.StringAlignment.Near;
            stripLine1.TextOrientation = System.Windows.Forms.DataVisualization.Charting.TextOrientation.Horizontal;
            chartArea1.AxisY.StripLines.Add(stripLine1);
            chartArea1.BackColor = System.Drawing.Color.FromArgb(28, 28, 28);
            chartArea1.BorderColor = System.Drawing.Color.FromArgb(49, 49, 49);
            chartArea1.BorderDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid;
            chartArea1.InnerPlotPosition.Auto = false;
            chartArea1.InnerPlotPosition.Height = 100F;
            chartArea1.InnerPlotPosition.Width = 100F;
            chartArea1.Name = "MainChartArea";
            chartArea1.Position.Auto = false;
            chartArea1.Position.Height = 92F;
            chartArea1.Position.Width = 100F;
            this.MainChart.ChartAreas.Add(chartArea1);
            this.MainChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainChart.Location = new System.Drawing.Point(35, 0);
            this.MainChart.Margin = new System.Windows.Forms.Padding(0);
            this.MainChart.Name = "MainChart";
            series1.ChartArea = "MainChartArea";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series1.IsVisibleInLegend = false;
            series1.IsXValueIndexed = true;
            series1.Legend = "Legend1";
            series1.Name = "MainSeries";
            series1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Date;
            series1.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int32;
            this.MainChart.Series.Add(series1);
            this.MainChart.Size = new System.Drawing.Size(289, 150);
            this.MainChart.TabIndex = 0;
            this.MainChart.Text = "chart1";
            // 
            // labelYValueMax
            // 
            this.labelYValueMax.AutoSize = true;
            this.labelYValueMax.ForeColor = System.Drawing.Color.FromArgb(129, 129, 129);
            this.labelYValueMax.Location = new System.Drawing.Point(3, 0);
            this.labelYValueMax.Name = "labelYValueMax";
            this.labelYValueMax.Size = new System.Drawing.Size(29, 12);
            this.labelYValueMax.TabIndex = 2;
            this.labelYValueMax.Text = "100%";
            // 
            // labelXValueMax
            // 
            this.labelXValueMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelXValueMax.AutoSize = true;
            this.labelXValueMax.ForeColor = System.Drawing.Color.FromArgb(129, 129, 129);
            this.labelXValueMax.Location = new System.Drawing.Point(285, 4);
            this.labelXValueMax.Name = "labelXValueMax";
            this.labelXValueMax.Size = new System.Drawing.Size(36, 12);
            this.labelXValueMax.TabIndex = 5;
            this.labelXValueMax.Text = "Today";
            // 
            // labelYValueMin
            // 
            this.labelYValueMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelYValueMin.AutoSize = true;
            this.labelYValueMin.ForeColor = System.Drawing.Color.FromArgb(129, 129, 129);
            this.labelYValueMin.Location = new System.Drawing.Point(15, 125);
            this.labelYValueMin.Name = "labelYValueMin";
            this.labelYValueMin.Size = new System.Drawing.Size(17, 12);
            this.labelYValueMin.TabIndex = 3;
            this.labelYValueMin.Text = "0%";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.MainChart);
            this.panel1.Controls.Add(this.panelYLabel);
            this.panel1.Controls.Add(this.panelBottom);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(324, 166);
            this.panel1.TabIndex = 7;
            // 
            // panelYLabel
            // 
            this.panelYLabel.AutoSize = true;
            this.panelYLabel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelYLabel.BackColor = System.Drawing.Color.FromArgb(38, 38, 38);
            this.panelYLabel.Controls.Add(this.labelYValueMax);
            this.panelYLabel.Controls.Add(this.labelYValueMin);
            this.panelYLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelYLabel.Location = new System.Drawing.Point(0, 0);
            this.panelYLabel.Name = "panelYLabel";
            this.panelYLabel.Size = new System.Drawing.Size(35, 150);
            this.panelYLabel.TabIndex = 7;
            // 
            // panelBottom
            // 
            this.panelBottom.AutoSize = true;
            this.panelBottom.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelBottom.BackColor = System.Drawing.Color.FromArgb(38, 38, 38);
            this.panelBottom.Controls.Add(this.labelXValueMax);
            this.panelBottom.Controls.Add(this.labelXValueMin);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 150);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(324, 16);
            this.panelBottom.TabIndex = 6;
            // 
            // LifeTimeChart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackColor = System.Drawing.Color.FromArgb(38, 38, 38);
            this.CausesValidation = false;
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "LifeTimeChart";
            this.Size = new System.Drawing.Size(324, 166);
            this.Load += new System.EventHandler(this.LifeTimeChart_Load);
            ((System.ComponentModel.ISupportInitialize)(this.MainChart)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelYLabel.ResumeLayout(false);
            this.panelYLabel.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label labelXValueMin;
        private System.Windows.Forms.DataVisualization.Charting.Chart MainChart;
        private System.Windows.Forms.Label labelYValueMax;
        private System.Windows.Forms.Label labelXValueMax;
        private System.Windows.Forms.Label labelYValueMin;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panelYLabel;
        private System.Windows.Forms.Panel panelBottom;
    }
}
