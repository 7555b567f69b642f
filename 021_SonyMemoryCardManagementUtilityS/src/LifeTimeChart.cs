/*
 * Drives the lifetime chart built in the designer part: a line series of dated integer values on a
 * Y axis from 0 to 101, a strip line marking the alarm level, and two hidden annotations for a
 * status icon and a message. Callers bind a DataTable, whose rows become points in row order.
 * Callers may then show an error or warning annotation, which also recolours the series. Clear
 * hides the annotations, removes the points and restores the normal colour. The constructor loads
 * the icons from embedded resources, and they are later looked up by name, so a failed load only
 * drops the icon, never the message.
 */
#region Using

using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Reflection;
using System.Resources;

using Sony.MemoryCardManagementUtility.SxS.Main;

#endregion

namespace Sony.MemoryCardManagementUtility.SxS.Information
{
    /// <summary>
    ///  use library 'System.Windows.Forms.DataVisualization'
    /// </summary>
    public partial class LifeTimeChart : UserControl
    {
        #region member variable

        /// <summary>
        /// Appended to the alarm value to form the strip-line caption.
        /// </summary>
        private const string YVALUE_PAR_STR = "%";
        /// <summary>
        /// Day, month and four-digit year; used for the left-hand X label.
        /// </summary>
        private const string XVALUE_DATE_FORMAT = "dd/MM/yyyy";
        /// <summary>
        /// Keys shared by two methods: InitIconImage registers the icons under these names, and
        /// BaseSetImageAnnotation selects them by the same names. Both sides must change together.
        /// </summary>
        private const string ERROR_IMAGE_NAME = "error";
        private const string WARNING_IMAGE_NAME = "warning";

        /// <summary>
        /// Read by the parameterless SetDataPoint, which reads Rows without a null check, so this
        /// must be set before that call.
        /// </summary>
        private DataTable _dataTable = null;

        private const int INDEX_X_DATA = 0;
        private const int INDEX_Y_DATA = 1;

        #endregion

        #region property


        public string YValueMAXLabel
        {
            get
            {
                return this.labelYValueMax.Text;
            }
            set
            {
                this.labelYValueMax.Text = value;
            }
        }

        public string YValueMinLabel
        {
            get
            {
                return this.labelYValueMin.Text;
            }
            set
            {
                this.labelYValueMin.Text = value;
            }
        }

        public string XValueMAXLabel
        {
            get
            {
                return this.labelXValueMax.Text;
            }
            set
            {
                this.labelXValueMax.Text = value;
            }
        }

        public string XValueMinLabel
        {
            get
            {
                return this.labelXValueMin.Text;
            }
            set
            {
                this.labelXValueMin.Text = value;
            }
        }

        /// <summary>
        /// Backed by the designer's first Y-axis strip line, which must exist. The width is the
        /// band's size in Y units, and the caption repeats it with a percent sign, so setting 5
        /// gives a band 5 units wide captioned "5%".
        /// </summary>
        public double AlarmNumber
        {
            get
            {
                return this.MainChart.ChartAreas[0].AxisY.StripLines[0].StripWidth;
            }

            set
            {
                this.MainChart.ChartAreas[0].AxisY.StripLines[0].StripWidth = value;
                this.MainChart.ChartAreas[0].AxisY.StripLines[0].Text = value.ToString() + YVALUE_PAR_STR;
            }
        }

        /// <summary>
        ///  メッセージが表示されているか
        /// </summary>
        public bool IsShowAnnotation
        {
            get;
            set;
        }

        /// <summary>
        ///  binding data
        ///    properly set 'index'-1,'index'-2 DataColumn
        /// </summary>
        public DataTable BindingData
        {
            get
            {
                return this._dataTable;
            }
            set
            {
                this._dataTable = value;
            }
        }

        #endregion

        #region constructor

        /// <summary>
        ///  constructor
        ///  if you use this component  please set Binding data and axis's name
        /// </summary>
        public LifeTimeChart()
        {
            // InitializeComponent must run first, because InitIconImage adds images to MainChart,
            // which InitializeComponent creates.
            InitializeComponent();

            //初期表示時、画像だけ参照しておく
            InitIconImage();
        }

        #endregion

        #region public method

        /// <summary>
        ///  clear component's value
        /// </summary>
        public void Clear()
        {
            // Annotations are hidden rather than removed, so later annotation calls can reuse
            // them. Only the left X label is blanked; the other three axis labels keep their text.
            ClearAllAnnotation();
            this.labelXValueMin.Text = string.Empty;
            this.MainChart.Series[0].Points.Clear();

            //元に戻しておく
            this.MainChart.Series[0].Color = Sony.MemoryCardManagementUtility.SxS.Information.Properties.Settings.Default.NormalChartColor;

            // Forces a repaint so the emptied chart appears at once.
            this.MainChart.Invalidate();
        }

        /// <summary>
        ///  clear chart's annotation
        /// </summary>
        public void ClearAllAnnotation()
        {
            // Only visibility is reset; each annotation keeps its text and image until
            // overwritten.
            foreach (Annotation data in this.MainChart.Annotations)
            {
                data.Visible = false;
            }
        }

        /// <summary>
        ///  set chart's error Annotation
        /// </summary>
        public void SetErrorAnnotation(string description)
        {
            // This colour lasts until Clear restores NormalChartColor or a warning call replaces
            // it.
            BaseSetImageAnnotation(description, ERROR_IMAGE_NAME);

            //問題あった時は色変える
            this.MainChart.Series[0].Color = Sony.MemoryCardManagementUtility.SxS.Information.Properties.Settings.Default.ErrorChartColor;
        }

        /// <summary>
        ///  set chart's warning Annotation
        /// </summary>
        /// <param name="description"></param>
        public void SetWarningAnnotation(string description)
        {
            BaseSetImageAnnotation(description, WARNING_IMAGE_NAME);

            //問題あった時は色変える
            this.MainChart.Series[0].Color = Sony.MemoryCardManagementUtility.SxS.Information.Properties.Settings.Default.WarningChartColor;
        }
        /// <summary>
        ///  set chart's Annotation with image
        /// </summary>
        /// <param name="description">text</param>
        /// <param name="imageName">image name in MainChart.images</param>
        private void BaseSetImageAnnotation(string description, string imageName)
        {
            ClearAllAnnotation();

            // Images stays empty if InitIconImage failed. The image annotation then stays hidden
            // and only the text is shown.
            if (this.MainChart.Images.Count > 0)
            {
                // Annotations are looked up by names held in settings. The as-cast yields null
                // when the name refers to another annotation type, which skips this step instead
                // of throwing.
                ImageAnnotation image = this.MainChart.Annotations[Sony.MemoryCardManagementUtility.SxS.Information.Properties.Settings.Default.AnnotationIdOfImage] as ImageAnnotation;
                if (image != null)
                {
                    image.Image = imageName;
                    image.Visible = true;
                }
            }          

             // The message is set and shown even when no image is available.
             TextAnnotation text = this.MainChart.Annotations[Sony.MemoryCardManagementUtility.SxS.Information.Properties.Settings.Default.AnnotationIdOfText] as TextAnnotation;
             if (text != null)
             {
                 text.Text = description;
                 text.Visible = true;
             }
        }

        /// <summary>
        ///  set DataPpoint and show MainChart
        /// </summary>
        /// <param name="dt"></param>
        public void SetDataPoint(DataTable dt)
        {
            this.BindingData=dt;
            SetDataPoint();
        }

        /// <summary>
        ///  set DataPpoint and show MainChart
        /// </summary>
        public void SetDataPoint()
        {

            //no data
            if (this._dataTable.Rows.Count == 0)
            {
                // An empty table leaves the existing points and label as they are; call Clear
                // first to blank the chart.
                return;
            }
            //row is one
            //data are generated from [date empty] to [firstdate]
            else if (this._dataTable.Rows.Count == 1)
            {
                this.MainChart.Series[0].Points.Clear();

                DataRow rowInitialDataItem = this._dataTable.Rows[0];
                DataPoint firstDataItem = CreateDataPoint(rowInitialDataItem);
                firstDataItem.IsValueShownAsLabel = false;

                // The single row is added twice so the line series has two points to draw a
                // segment between. Because IsXValueIndexed is set in the designer, each copy takes
                // its own index position rather than sharing the one date.
                this.MainChart.Series[0].Points.Add(firstDataItem);
                this.MainChart.Series[0].Points.Add(firstDataItem);

                this.labelXValueMin.Text = CreateDateTimeLabelText(rowInitialDataItem.ItemArray.GetValue(0));
            }
            else
            {
                this.MainChart.Series[0].Points.Clear();
                // Each row becomes one point in table order. Since X values are indexed, points
                // are spaced evenly by position, not by the gap between dates, so the drawn order
                // is the row order.
                foreach(DataRow dataItem in this._dataTable.Rows)
                {
                    DataPoint point = CreateDataPoint(dataItem);

                    this.MainChart.Series[0].Points.Add(point);
                }

                //get first data
                DataRow firstData = this._dataTable.Rows[0];
                // The left X label always comes from column 0 of the first row.
                this.labelXValueMin.Text = CreateDateTimeLabelText(firstData.ItemArray.GetValue(0));
            }

            this.MainChart.Invalidate();
        }

        private DataPoint CreateDataPoint(DataRow row)
        {
            DataPoint point=new DataPoint();

            // Column 0 must hold a DateTime, because the direct cast throws otherwise. Column 1
            // goes through SxSDataManagement.GetLifeTimeValue to become the integer plotted
            // against the 0 to 101 Y axis.
            DateTime horizontalValue = (DateTime)row.ItemArray.GetValue(0);
            int verticalValue = SxSDataManagement.GetLifeTimeValue(row.ItemArray.GetValue(1));
            point.SetValueXY(horizontalValue, verticalValue);
         
            point.IsValueShownAsLabel = false;
            return point;
        }

        private string CreateDateTimeLabelText(object date)
        {
            // The value is turned into text and parsed back using the current culture before
            // formatting. Anything whose text form DateTime.Parse can read is accepted; anything
            // else throws FormatException.
            DateTime dt = DateTime.Parse(date.ToString());

            return dt.ToString(XVALUE_DATE_FORMAT);
        }

        private void InitIconImage()
        {
            try
            {
                // imagea file read
                Assembly myAssembly = Assembly.GetExecutingAssembly();

                // Resource names come from settings. Each bitmap is registered under the name that
                // BaseSetImageAnnotation selects.
                Bitmap bitmap =new Bitmap( myAssembly.GetManifestResourceStream(Sony.MemoryCardManagementUtility.SxS.Information.Properties.Settings.Default.ErrorImagePath));

                this.MainChart.Images.Add(new NamedImage(ERROR_IMAGE_NAME, bitmap));

                Bitmap bitmap2 = new Bitmap(myAssembly.GetManifestResourceStream(Sony.MemoryCardManagementUtility.SxS.Information.Properties.Settings.Default.WarningImagePath));

                this.MainChart.Images.Add(new NamedImage(WARNING_IMAGE_NAME, bitmap2));
            }
            catch (Exception itemE)
            {
                // Any failure is logged and swallowed so the control still builds. Images loaded
                // before the failure stay registered, so the error icon can be present while the
                // warning icon is not.
                SxSDebugLog.WriteLine(this.ToString() + "] Fail to get Warning Icon",itemE.GetType().ToString());
            }
        }

        #endregion

        #region event

        private void LifeTimeChart_Load(object sender, EventArgs e)
        {
        }

        #endregion

    }
}
