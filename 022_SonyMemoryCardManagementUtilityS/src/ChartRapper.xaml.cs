/*
 * Wraps a chart control from the accompanying markup, named mainChart, and forwards every method
 * and property to it unchanged. The constructor loads the markup, which creates mainChart. The
 * wrapper keeps no state of its own, so annotations, axis labels, the alarm value and the bound
 * data all live in the inner chart. Callers therefore work with this one type while the drawing
 * and data handling stay in the inner control.
 */
using System.Data;

namespace Sony.MemoryCardManagementUtility.SxS.Library
{
    public partial class ChartRapper
    {
        public ChartRapper()
        {
            // Must run before any other member is used, because it creates mainChart from the
            // markup and every member below dereferences that field.
            this.InitializeComponent();
        }

        public void Clear()
        {
            this.mainChart.Clear();
        }
        public void ClearAllAnnotation()
        {
            this.mainChart.ClearAllAnnotation();
        }
        public void SetWarningAnnotation(string description)
        {
            this.mainChart.SetWarningAnnotation(description);
        }
        public void SetErrorAnnotation(string description)
        {
            this.mainChart.SetErrorAnnotation(description);
        }
        /// <summary>
        /// CSVデータが正常に取得できた場合のみ使用する
        /// </summary>
        public void SetDataPoint(DataTable dt)
        {
            // Hands the table to the inner chart, which records it, so the parameterless overload
            // can redraw from it later.
            this.mainChart.SetDataPoint(dt);
        }
        /// <summary>
        /// 現在記録されているCSVデータを用いて再描画
        /// </summary>
        public void SetDataPoint()
        {
            this.mainChart.SetDataPoint();
        }

        /************************************************
        *	縦軸の[MAX]ラベルを変更する場合に設定する
        *	インスタンス作成後，毎回呼ぶ必要はない
        ************************************************/
        public string YValueMAXLabel
        {
            get { return this.mainChart.YValueMAXLabel; }
            set { this.mainChart.YValueMAXLabel = value; }
        }

        /************************************************
           *	縦軸の[MIN]ラベルを変更する場合に設定する
           *	インスタンス作成後，毎回呼ぶ必要はない
           ************************************************/
        public string YValueMinLabel
        {
            get { return this.mainChart.YValueMinLabel; }
            set { this.mainChart.YValueMinLabel = value; }
        }

        /************************************************
          *	横軸の右側ラベルを変更する場合に設定する
          *	インスタンス作成後，毎回呼ぶ必要はない
          ************************************************/
        public string XValueMAXLabel
        {
            get { return this.mainChart.XValueMAXLabel; }
            set { this.mainChart.XValueMAXLabel = value; }
        }
        /************************************************
            *	横軸の左側ラベルを変更する場合に設定する
            *	インスタンス作成後，毎回呼ぶ必要はない
            ************************************************/

        public string XValueMinLabel
        {
            get { return this.mainChart.XValueMinLabel; }
            set { this.mainChart.XValueMinLabel = value; }
        }

        /// <summary>
        /// Both accessors pass straight through with no range check, so any validation or effect on
        /// drawing happens only in the inner chart.
        /// </summary>
        public double AlarmNumber
        {
            set { this.mainChart.AlarmNumber = value; }
            get { return this.mainChart.AlarmNumber; }
        }

        public bool IsShowAnnotation
        {
            get { return this.mainChart.IsShowAnnotation; }
            set { this.mainChart.IsShowAnnotation = value; }
        }
        public DataTable BindingData
        {
            // Returns whatever the inner chart returns, and the setter hands the caller's table
            // over as is; this wrapper makes no copy either way.
            get { return this.mainChart.BindingData; }
            set { this.mainChart.BindingData = value; }
        }
    }
}
