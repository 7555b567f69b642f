/*
 * Shows a media's remaining rewritable capacity (lifetime) as a chart with a value label, and
 * forwards most of its members to the inner chart control, mainChart. Set picks one of two paths
 * from the status string. For "-" it writes an explanatory message into a TextBlock the caller
 * passes in and hides the control. For a percentage it loads the chart data, label text, alarm
 * line and colour, and then shows the control. The ChartMessages texts are read by Set, so they
 * should be assigned before Set is called; unassigned auto-properties stay null.
 */
using System.Resources;
using System.Windows.Controls;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess;
using Sony.MemoryCardManagementUtility.SxS.Main;
using System.Windows.Media;
using System.Data;

namespace Sony.MemoryCardManagementUtility.SxS.Information
{
    /// <summary>
    /// ChartRapper.xaml の相互作用ロジック
    /// </summary>
    public partial class ChartRapper : UserControl
    {
        public ChartRapper()
        {
            // Creates mainChart and the labels from the XAML, so it must run before any other
            // member touches them; the control then stays hidden until Set receives a percentage.
            InitializeComponent();

            // グラフを見えなくする(初期表示用)
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// グラフを未設定の状態にする
        /// </summary>
        public void Clear()
        {
            // Only the text is emptied; the label's Foreground keeps its last colour until Set
            // assigns a new one.
            labelChartRewritingLifeTimeValue.Content = string.Empty;
            // Empties the inner chart's content through its own Clear.
            mainChart.Clear();
        }

        /// <summary>
        /// 残留書き込み可能容量(寿命)について
        /// </summary>
        /// <param name="LifeTimeStatus">"-"もしくはパーセント＋％記号</param>
        /// <param name="Series">残留書き込み可能容量(寿命)を持つメディアシリーズ(叩く確認用)</param>
        /// <param name="NeedUpdate">NH/ドライバの更新が必要であるか</param>
        /// <param name="DevceType">接続しているデバイスの種類</param>
        /// <param name="TextBlockAnnotation">見積もる・不明・ドライバ不足を表示するので</param>
        public void Set(string LifeTimeStatus, string Series, bool NeedUpdate, SxSAccessLib.DeviceType DevceType, DataTable CurrentChartSource, TextBlock TextBlockAnnotation)
        {
            // ドライブに対して値が現在参照できなかったら以下を行う。
            if (LifeTimeStatus == "-") 
            {
                // ドライブがPROシリーズなら"PROシリーズでは見積もれない"メッセージを表示
                if (Series == "SxS PRO")
                {
                    // For the PRO series this message is shown whatever NeedUpdate or the device
                    // type are.
                    TextBlockAnnotation.Text = ChartMessages.MSG_NO_SUPPORT_REWRITING_LIFE;
                }
                else
                {
                    // When NeedUpdate is true and the device type is none of types 0, 1 and 2, the
                    // TextBlock text is left as it was.
                    if(NeedUpdate)//NHのドライバが古い。
                    {
                        if (DevceType == SxSAccessLib.DeviceType.DEVICE_DRIVE_TYPE_0)//ドライブタイプがtype0なら。
                        {
                            // Type 0 drives get the SxS driver update message.
                            TextBlockAnnotation.Text = ChartMessages.MSG_NEED_TO_UPDATE_SXS_DRIVER;
                        } 
                        else if (DevceType == SxSAccessLib.DeviceType.DEVICE_DRIVE_TYPE_1 
                            || DevceType == SxSAccessLib.DeviceType.DEVICE_DRIVE_TYPE_2)//ドライブタイプがtype1もしくはtype2なら。
                        {
                            // Types 1 and 2 share the same update message.
                            TextBlockAnnotation.Text = ChartMessages.MSG_NEED_TO_UPDATE_HANUMANN;
                        }
                    }
                    else //ドライバの状態が良好だったら、アノテーションは表示しない
                    {
                        // An up-to-date driver clears the text, so no message from an earlier call
                        // remains.
                        TextBlockAnnotation.Text = string.Empty;
                    }
                }
                // Every "-" case ends hidden, and the chart data, label and alarm value are not
                // touched.
                this.Visibility = System.Windows.Visibility.Hidden;
            } 
            else // LifeTimeStatusの値がパーセント(％記号付)の時
            {
                // 前回のアノテーションが残らないようアノテーションを消しておく
                TextBlockAnnotation.Text = string.Empty;

                // 表示用データの管理変数をセットする。
                BindingData = CurrentChartSource;

                // 初期化
                this.Clear();

                // 残留書き込み可能容量の値をセットする
                labelChartRewritingLifeTimeValue.Content = LifeTimeStatus;

                // チャートインスタンスに埋め込み用のデータをセット
                this.SetDataPoint();

                // 寿命アラームの値をセット
                AlarmNumber =  SxSSettingManager.GetRewritingLifeCaution();

                // 残留書き込み寿命に対するエラー判定
                if (!Util.CheckLifeTimeLimit(LifeTimeStatus))
                {
                    // r=255 g=60 b=60 エラー時の表示色をセット(赤)
                    mainChart.SetErrorAnnotation(ChartMessages.MSG_LIFETIME_OVER_LIMIT);
                    // The limit check runs before the warning check. A value that fails both
                    // therefore gets only the error annotation and red text.
                    labelChartRewritingLifeTimeValue.Foreground = new SolidColorBrush( System.Windows.Media.Color.FromRgb(255, 60, 60) ); 
                }
                else if (!Util.CheckLifeTimeWarning(LifeTimeStatus))
                {
                    // r=220 g=220 b=0  警告時の表示色をセット(黄色)
                    mainChart.SetWarningAnnotation(ChartMessages.MSG_LIFETIME_OVER_WARNING);
                    // Reached only when the limit check passed but the warning check failed.
                    labelChartRewritingLifeTimeValue.Foreground = new SolidColorBrush( System.Windows.Media.Color.FromRgb(220, 220, 0) );
                }
                else
                {
                    //r=0 g=142 b=254  通常時の表示色をセットする(青)
                    labelChartRewritingLifeTimeValue.Foreground = new SolidColorBrush( System.Windows.Media.Color.FromRgb(0, 142, 254) );
                }

                // ドライブに対して値が現在参照できたら、グラフを表示する。
                this.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Annotation (グラフ上に四角の枠が出て、吹き出しのように出るTextbox)を消す
        /// </summary>
        public void ClearAllAnnotation()
        {
            // Removes the annotations from the inner chart; the control has no annotation state of
            // its own.
            mainChart.ClearAllAnnotation();
        }

        /// <summary>
        /// エラー用Annotationをセットする
        /// </summary>
        /// <param name="description">Annotationのメッセージ</param>
        public void SetErrorAnnotation(string description)
        {
            // Forwards the message to the inner chart's error annotation, which Set also uses when
            // the lifetime limit is exceeded.
            mainChart.SetErrorAnnotation(description);
        }

        /// <summary>
        /// 警告用Annotationをセットする
        /// </summary>
        /// <param name="text">Annotationのメッセージ</param>
        public void SetWarningAnnotation(string text)
        {
            // Forwards to the inner chart's warning annotation, which Set also uses in its warning
            // branch.
            mainChart.SetWarningAnnotation(text);
        }

        /// <summary>
        /// グラフ用のデータソースを変更する
        /// </summary>
        /// <param name="dt">データソース</param>
        public void SetDataPoint(DataTable dt)
        {
            // Hands the given table straight to the inner chart; Set uses the parameterless
            // overload instead.
            mainChart.SetDataPoint(dt);
        }

        /// <summary>
        /// グラフ用のデータソースを変更する
        /// </summary>
        public void SetDataPoint()
        {
            // Set calls this after it has assigned BindingData and cleared the chart.
            mainChart.SetDataPoint();
        }
         
        /// <summary>
        /// グラフのヘッダーのテキスト設定
        /// </summary>
        public string labelContentRewritingLifeTime
        {
            // Returns the header label's content converted to text with ToString.
            get { return labelChartRewritingLifeTime.Content.ToString(); }
            set {labelChartRewritingLifeTime.Content = value;}
        }

        /// <summary>
        /// グラフのY軸 最大値ラベル
        /// </summary>
        public string YValueMAXLabel
        {
            // This property and the other axis label properties hold no value of their own; they
            // read and write the inner chart's property.
            get { return mainChart.YValueMAXLabel; }
            set { mainChart.YValueMAXLabel = value; }
        }

        /// <summary>
        /// グラフのY軸 最小値ラベル
        /// </summary>
        public string YValueMinLabel
        {
            get { return mainChart.YValueMinLabel; }
            set { mainChart.YValueMinLabel = value; }
        }
        
        /// <summary>
        /// グラフのX軸 最大値ラベル
        /// </summary>
        public string XValueMAXLabel
        {
            get { return mainChart.XValueMAXLabel; }
            set { mainChart.XValueMAXLabel = value; }
        }

        /// <summary>
        /// グラフのX軸 最小値ラベル
        /// </summary>
        public string XValueMinLabel
        {
            get { return mainChart.XValueMinLabel; }
            set { mainChart.XValueMinLabel = value; }
        }

        /// <summary>
        /// アラームラインの数値設定
        /// </summary>
        public double AlarmNumber
        {
            // Set overwrites this with SxSSettingManager.GetRewritingLifeCaution() each time it
            // shows a percentage, so a value assigned from outside lasts only until then.
            get { return mainChart.AlarmNumber; }
            set { mainChart.AlarmNumber = value; }
        }

        /// <summary>
        /// アノテーションの表示設定
        /// </summary>
        public bool IsShowAnnotation
        {
            // Passed straight through to the inner chart.
            get { return mainChart.IsShowAnnotation; }
            set { mainChart.IsShowAnnotation = value; }
        }

        /// <summary>
        /// 描画しているグラフのデータソースを取得する
        /// </summary>
        public DataTable BindingData
        {
            // Set assigns CurrentChartSource here before it loads the data points.
            get { return mainChart.BindingData; }
            set { mainChart.BindingData = value; }
        }

        /// <summary>
        /// Static, so all ChartRapper instances share the same message texts.
        /// </summary>
        public static class ChartMessages
        {
            /// <summary>
            /// Shown as the error annotation when Util.CheckLifeTimeLimit fails.
            /// </summary>
            public static string MSG_LIFETIME_OVER_LIMIT { get; set; }
            
            /// <summary>
            /// Shown as the warning annotation when only Util.CheckLifeTimeWarning fails.
            /// </summary>
            public static string MSG_LIFETIME_OVER_WARNING { get; set; }

            /// <summary>
            /// Written to the caller's TextBlock for the "SxS PRO" series.
            /// </summary>
            public static string MSG_NO_SUPPORT_REWRITING_LIFE { get; set; }
            
            /// <summary>
            /// Written to the TextBlock for type 0 drives that need an update.
            /// </summary>
            public static string MSG_NEED_TO_UPDATE_SXS_DRIVER { get; set; }
            
            /// <summary>
            /// Written to the TextBlock for type 1 or type 2 drives that need an update.
            /// </summary>
            public static string MSG_NEED_TO_UPDATE_HANUMANN { get; set; }
        }
    }
}
