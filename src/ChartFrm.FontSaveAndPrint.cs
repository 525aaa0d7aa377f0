/*
 * Handles a chart form's comment-shape dragging, font-change redraws, saving and restoring its
 * display settings through a CHART_SAVE_INFO struct, and printing. SaveChartInfo copies these into
 * the struct: checkbox and combo states, chart-plus and indicator parameters, up to two stock
 * selections and up to two scale settings. RestoreStockInfo rebuilds stockInfoList from the
 * struct, RestoreChartInfoBf re-applies checkboxes and parameters, and RestoreChartInfoAf sets the
 * date/price display on its own. For printing, GetHeaderH estimates header height from a sample
 * title plus parameter strings, HeaderStr4P builds the three-line header text, and WriteHeader
 * draws it. getImg4Print and getBmp4Print export the TeeChart control as an EMF file or a PNG
 * bitmap, and getImg4Print swaps the color pattern only for the duration of the export.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using System.Drawing.Printing;
using System.Drawing;
using System.Drawing.Imaging;
using Steema.TeeChart;
using Steema.TeeChart.Tools;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Drawing;

using static zenlezo.Master;

namespace zenlezo
{
    public partial class ChartFrm : EpForm
    {
        //  8.0009 (S) 2015/11/02 コメント機能追加
        private void Comment_Dragged(object sender, EventArgs e)
        {
            // The drag has finished, so the flag is cleared; DrawLine1_Select sets it again while
            // a line is selected and drawLine1_DraggedLine clears it.
            commentFlg = false;

            Steema.TeeChart.Tools.RectangleTool rectangleTool = (Steema.TeeChart.Tools.RectangleTool)sender;
            Steema.TeeChart.Styles.Shape s;

            // Only rectangles whose Tag holds a Shape series are repositioned; any other Tag
            // leaves the drag without effect on series data.
            if ((s = rectangleTool.Tag as Shape) != null)
            {
                VerticalAxis VerA = VerticalAxis.Left;
                // GetVerticalAxis picks the axis under the rectangle's top pixel, writing the enum
                // through ref and returning the matching Axis object, so both VertAxis and
                // CustomVertAxis stay in agreement.
                Axis va = GetVerticalAxis(ref VerA, rectangleTool.Top);
                s.VertAxis = VerA;
                s.CustomVertAxis = va;
                s.Invalidate();
                // Pixel positions are converted to axis values, X on the bottom axis and Y on
                // whichever vertical axis was chosen, so the comment stays attached to data
                // coordinates when the chart scrolls or rescales.
                s.X0 = chartPnl.Axes.Bottom.CalcPosPoint(rectangleTool.Left);
                if (s.VertAxis == VerticalAxis.Left)
                {
                    s.Y0 = chartPnl.Axes.Left.CalcPosPoint(rectangleTool.Top);
                }
                else
                {
                    s.Y0 = s.CustomVertAxis.CalcPosPoint(rectangleTool.Top);
                }
                // The shape is collapsed to a single point at the rectangle's top-left corner; it
                // marks the comment's anchor, not its size.
                s.X1 = s.X0;
                s.Y1 = s.Y0;
            }
        }

        private void DrawLine1_Select(DrawLine sender)
        {
            commentFlg = true;
        }

        private void drawLine1_DraggedLine(DrawLine sender)
        {
            commentFlg = false;
        }
        //  8.0009 (E) 2015/11/02 コメント機能追加

        public override void ForceRedraw()
        {
            // Only owned forms of type LiteralBodyFrm are redrawn; other owned forms are skipped
            // by the null check after the as cast.
            if (this.OwnedForms.Count() != 0)
            {
                foreach (var form in this.OwnedForms)
                {
                    LiteralBodyFrm ownedForm = form as LiteralBodyFrm;
                    if (ownedForm != null)
                    {
                        ownedForm.ForceRedraw();
                    }
                }
            }
        }
        //****
        //* フォントサイズ変更（普通）
        //****
        public override void FontSetting()
        {
            // All three font handlers run the same SetFontSize with no size argument, then
            // invalidate chartPnl so TeeChart repaints with the new fonts.
            SetFontSize();

            chartPnl.Invalidate();
        }

        //****
        //* フォントサイズ変更（大）
        //****
        public override void FontBig()
        {
            SetFontSize();

            chartPnl.Invalidate();
        }

        //****
        //* フォントサイズ変更（小）
        //****
        public override void FontSmall()
        {
            SetFontSize();

            chartPnl.Invalidate();
        }

        // **
        // * コンボボックス情報保存用構造体
        // **
        public void SaveChartInfo(ref mdiParent.CHART_SAVE_INFO csi)
        {
            // cbChartDist must have a selection here; a null SelectedValue makes ToString throw
            // NullReferenceException.
            csi.di_cbChartDist = cbChartDist.SelectedValue.ToString();

            // レンジ判定
            var di_cbChartType = (cbChartType.SelectedIndex == -1) ? Chartinf.AsiType.candleStick : (Chartinf.AsiType)cbChartType.SelectedValue;

            // With no chart type selected (SelectedIndex -1) candleStick is stored; the enum is
            // saved as its int value.
            csi.di_cbChartType = (int)di_cbChartType;

            csi.di_cbDispCount = cbDispCount.Text;
            csi.di_cbDatePriceDisp = cbDatePriceDisp.Checked;
            // The tooltip flag is stored inverted, and RestoreChartInfoBf inverts it again, so a
            // save/restore round trip keeps the checkbox state; anything reading di_cbDispTips
            // directly sees the opposite of the checkbox.
            csi.di_cbDispTips = !cbDispTips.Checked;
            csi.di_cbLine = cbLine.Checked;
            csi.di_cbExplan = cbExplan.Checked;
            csi.di_cbComment = cbComment.Checked;
            csi.di_cbArticle = cbArticle.Checked;

            //ChartPlus
            csi.cp_rbName = cpParam.rbName;
            // cpParam, indParam1 and indParam2 are read without null checks, so they must exist
            // when saving, unlike in the header code, which tests them for null.
            csi.cp_txt1 = cpParam.txt1;
            csi.cp_txt2 = cpParam.txt2;
            csi.cp_txt3 = cpParam.txt3;
            csi.cp_txt4 = cpParam.txt4;
            csi.cp_txt5 = cpParam.txt5;

            //Indicator1
            csi.iu_dispChk = indParam1.dispChk;
            csi.iu_rbName = indParam1.rbName;
            csi.iu_txt1 = indParam1.txt1;
            csi.iu_txt2 = indParam1.txt2;
            csi.iu_txt3 = indParam1.txt3;

            //Indicator2
            csi.id_dispChk = indParam2.dispChk;
            csi.id_rbName = indParam2.rbName;
            csi.id_txt1 = indParam2.txt1;
            csi.id_txt2 = indParam2.txt2;
            csi.id_txt3 = indParam2.txt3;

            // 銘柄情報
            csi.rm_RefType = stockInfoList[0].RefType;
            // stockInfoList must hold at least one entry; index 0 fills the rm_ fields and index
            // 1, when present, fills the rs_ fields.
            csi.rm_Refcd = stockInfoList[0].Refcd;
            csi.rm_Caption = stockInfoList[0].Caption;
            csi.rm_DeliveryMonth = stockInfoList[0].DeliveryMonth;
            csi.rm_Span = stockInfoList[0].Span;
            // Start and End of the main entry are written only when Span is set; otherwise csi,
            // passed by ref, keeps whatever those fields already held.
            if (stockInfoList[0].Span)
            {
                csi.rm_Start = stockInfoList[0].Start;
                csi.rm_End = stockInfoList[0].End;
            }
            csi.rm_DispStyle = stockInfoList[0].DispStyle;
            csi.rm_Option1 = stockInfoList[0].Option1;
            csi.rm_Option2 = stockInfoList[0].Option2;
            csi.rm_Option3 = stockInfoList[0].Option3;
            if (stockInfoList.Count > 1)
            {
                // The second entry is copied in full, including Start and End, whether or not its
                // Span is set.
                csi.rs_RefType = stockInfoList[1].RefType;
                csi.rs_Refcd = stockInfoList[1].Refcd;
                csi.rs_Caption = stockInfoList[1].Caption;
                csi.rs_DeliveryMonth = stockInfoList[1].DeliveryMonth;
                csi.rs_Span = stockInfoList[1].Span;
                csi.rs_Start = stockInfoList[1].Start;
                csi.rs_End = stockInfoList[1].End;
                csi.rs_DispStyle = stockInfoList[1].DispStyle;
                csi.rs_Option1 = stockInfoList[1].Option1;
                csi.rs_Option2 = stockInfoList[1].Option2;
                csi.rs_Option3 = stockInfoList[1].Option3;
            }

            // スケール設定情報
            if (scaleParamList.Count > 0)
            {
                // The second scale setting is saved only when a first exists, matching the nesting
                // used when restoring.
                csi.sm_scaleCnf = scaleParamList[0].scaleCnf;
                csi.sm_txtMax = scaleParamList[0].txtMax;
                csi.sm_txtMin = scaleParamList[0].txtMin;
                csi.sm_scale = scaleParamList[0].scale;
                csi.sm_txtScale = scaleParamList[0].txtScale;
                csi.sm_tabName = scaleParamList[0].tabName;
                if (scaleParamList.Count > 1)
                {
                    csi.ss_scaleCnf = scaleParamList[1].scaleCnf;
                    csi.ss_txtMax = scaleParamList[1].txtMax;
                    csi.ss_txtMin = scaleParamList[1].txtMin;
                    csi.ss_scale = scaleParamList[1].scale;
                    csi.ss_txtScale = scaleParamList[1].txtScale;
                    csi.ss_tabName = scaleParamList[1].tabName;
                }
            }
        }

        // **
        // * 銘柄情報のみ復元する（棒足の場合）
        // **
        private void RestoreStockInfo(mdiParent.CHART_SAVE_INFO csi)
        {
            // 入力情報
            StockSelectInfo ssi = new StockSelectInfo
            {
                RefType = csi.rm_RefType,
                Refcd = csi.rm_Refcd,
                Caption = csi.rm_Caption,
                DeliveryMonth = csi.rm_DeliveryMonth,
                Span = csi.rm_Span,
                Start = csi.rm_Start,
                End = csi.rm_End,
                DispStyle = csi.rm_DispStyle,
                Option1 = csi.rm_Option1,
                Option2 = csi.rm_Option2,
                Option3 = csi.rm_Option3
            };
            // Entries are appended without clearing stockInfoList, so the list should be empty
            // beforehand for index 0 to be the restored main entry.
            stockInfoList.Add(ssi);
            // An empty or null rs_RefType marks that no second entry was saved, as happens when
            // the list held one entry and the struct started with defaults.
            if (!string.IsNullOrEmpty(csi.rs_RefType))
            {
                ssi = new StockSelectInfo
                {
                    RefType = csi.rs_RefType,
                    Refcd = csi.rs_Refcd,
                    Caption = csi.rs_Caption,
                    DeliveryMonth = csi.rs_DeliveryMonth,
                    Span = csi.rs_Span,
                    Start = csi.rs_Start,
                    End = csi.rs_End,
                    DispStyle = csi.rs_DispStyle,
                    Option1 = csi.rs_Option1,
                    Option2 = csi.rs_Option2,
                    Option3 = csi.rs_Option3
                };
                stockInfoList.Add(ssi);
            }
            
        }

        // **
        // * 先にチャートデータがないと正常に動作しないもの
        // **
        private void RestoreChartInfoBf(mdiParent.CHART_SAVE_INFO csi)
        {
            // 表示ﾂｰﾙﾁｯﾌﾟ，表示ﾗｲﾝ，表示解説，表示ｺﾒﾝﾄ，表示記事はCheckedを切り替えてChangeの処理を明示的に発生。
            if (cbDispTips.Enabled)
            {
                // Inverted back to match the inversion in SaveChartInfo.
                cbDispTips.Checked = !csi.di_cbDispTips;
            }

            // Disabled checkboxes are left in their current state rather than taking the saved
            // value.
            if (cbLine.Enabled)
            {
                cbLine.Checked = csi.di_cbLine;
            }

            if (cbExplan.Enabled)
            {
                cbExplan.Checked = csi.di_cbExplan;
            }

            if (cbComment.Enabled)
            {
                cbComment.Checked = csi.di_cbComment;
            }

            if (cbArticle.Enabled)
            {
                cbArticle.Checked = csi.di_cbArticle;
            }

            //ChartPlus
            if (!string.IsNullOrEmpty(csi.cp_rbName))
            {
                // Without a saved name the current cpParam is kept unchanged.
                cpParam = new ChartPlusParam(csi.cp_rbName, csi.cp_txt1, csi.cp_txt2, csi.cp_txt3, csi.cp_txt4, csi.cp_txt5);
            }

            //Indicator1 
            if (csi.iu_dispChk)
            {
                // The second indicator is restored only inside this branch, so a saved second
                // indicator is ignored whenever the first was not displayed.
                indParam1 = new IndicatorParam(csi.iu_dispChk, csi.iu_rbName, csi.iu_txt1, csi.iu_txt2, csi.iu_txt3);

                //Indicator2
                if (csi.id_dispChk)
                {
                    indParam2 = new IndicatorParam(csi.id_dispChk, csi.id_rbName, csi.id_txt1, csi.id_txt2, csi.id_txt3);
                }
            }

            // Scale settings are appended in the same nested order they were saved: the second
            // only if the first exists.
            if (!string.IsNullOrEmpty(csi.sm_scaleCnf))
            {
                ScaleParam scaleParam;
                scaleParam = new ScaleParam();
                scaleParam.scaleCnf = csi.sm_scaleCnf;
                scaleParam.txtMax = csi.sm_txtMax;
                scaleParam.txtMin = csi.sm_txtMin;
                scaleParam.scale = csi.sm_scale;
                scaleParam.txtScale = csi.sm_txtScale;
                scaleParam.tabName = csi.sm_tabName;
                scaleParamList.Add(scaleParam);
                if (!string.IsNullOrEmpty(csi.ss_scaleCnf))
                {
                    scaleParam = new ScaleParam();
                    scaleParam.scaleCnf = csi.ss_scaleCnf;
                    scaleParam.txtMax = csi.ss_txtMax;
                    scaleParam.txtMin = csi.ss_txtMin;
                    scaleParam.scale = csi.ss_scale;
                    scaleParam.txtScale = csi.ss_txtScale;
                    scaleParam.tabName = csi.ss_tabName;
                    scaleParamList.Add(scaleParam);
                }
            }
        }
        // **
        // * 先にチャートデータがないと正常に動作しないもの
        // **
        private void RestoreChartInfoAf(mdiParent.CHART_SAVE_INFO csi)
        {
            if (cbDatePriceDisp.Enabled)
            {
                // Applied in its own step, separate from RestoreChartInfoBf, and only when the
                // checkbox is enabled.
                cbDatePriceDisp.Checked = csi.di_cbDatePriceDisp;
            }
        }

        // **
        // * 印刷
        // **
        private string date4Print(string ddate, string format)
        {
            // ddate must be exactly eight digits in yyyyMMdd form or ParseExact throws
            // FormatException; the null provider means the current culture.
            return DateTime.ParseExact(ddate, "yyyyMMdd", null).ToString(format);
        }

        public override bool IsExistData()
        {
            // Data exists only when viewVolumeData is non-null and non-empty; viewVolumeDataSaya
            // is not checked here.
            if (this.viewVolumeData == null || this.viewVolumeData.Count == 0)
            {
                return false;
            }
            return true;
        }

        public override EpForm getPrintFrm(PageSettings settings = null)
        {
            // The form prints itself; the page settings argument is not used.
            return this;
        }
        private float GetHeaderH(PageSettings settings)
        {
            // A fixed sample title of typical length is measured instead of the real header, so
            // the height is an estimate based on the parameter strings appended below.
            String p_title = "先限つなぎ[日足] 2018年08月22日～2019年06月21日," ;        // 印刷オプションのためヘッダ文字数の逆算

            if (this.cpParam != null && this.cpParam.rbName != "")
            {
                p_title += ",<" + this.cpParam.getPrintStr() + ">";
            }
            if (this.indParam1 != null && this.indParam1.rbName != "")
            {
                p_title += ",<" + this.indParam1.getPrintStr() + ">";
            }
            if (this.indParam2 != null && this.indParam2.rbName != "")
            {
                p_title += ",<" + this.indParam2.getPrintStr() + ">";
            }

     
            Margins m = settings.Margins;

            // Usable width is the printable area minus the left and right margins.
            float w = settings.PrintableArea.Width - (m.Left + m.Right);
            // Measured with the chart panel's screen Graphics, whereas the PrintPageEventArgs
            // overload measures with the printer's Graphics.
            SizeF sizeF = Commons.GetTextSize(chartPnl.CreateGraphics(), p_title, PrintCtrl.H_BODY_FONT);

            // Lines are the wrapped rows of the title plus two; e.g. text 900 wide on a width of
            // 400 gives ceil(2.25) = 3, plus 2 = 5 lines.
            var linecnt = (int)Math.Ceiling((sizeF.Width / w)) + 2;


            // Height is m_printFont line height times the line count plus the fixed
            // HEADER_B_MARGIN.
            return m_printFont.Height * linecnt + HEADER_B_MARGIN;

        }

        public override float GetHeaderH(PrintPageEventArgs args)
        {
            String p_title = "先限つなぎ[日足] 2018年08月22日～2019年06月21日,";        // 印刷オプションのためヘッダ文字数の逆算

            if (this.cpParam != null && this.cpParam.rbName != "")
            {
                p_title += ",<" + this.cpParam.getPrintStr() + ">";
            }
            if (this.indParam1 != null && this.indParam1.rbName != "")
            {
                p_title += ",<" + this.indParam1.getPrintStr() + ">";
            }
            if (this.indParam2 != null && this.indParam2.rbName != "")
            {
                p_title += ",<" + this.indParam2.getPrintStr() + ">";
            }

            Margins m = args.PageSettings.Margins;

            // Width comes from PageBounds minus margins; the division below is done in float
            // because sizeF.Width is a float.
            int w = args.PageBounds.Width - (m.Left + m.Right);
            SizeF sizeF = Commons.GetTextSize(args.Graphics, p_title, PrintCtrl.H_BODY_FONT);

            int linecnt = (int)Math.Ceiling((sizeF.Width / w)) + 2;


            return (float)(m_printFont.Height * linecnt + HEADER_B_MARGIN);

        }

        public override float GetHwH(PrintPageEventArgs e)
        {
            // Chart area height is the form's printable height less five units.
            return PrintCtrl.Instance.GetFormPrintableArea(e).Height - 5;
        }

        // *
        // * 見出し文字列の取得
        // *
        public string HeaderStr4P(bool forlist = false)
        {
            // タイトル
            string title = "";
            string subTitle = "";
            // A continuous series gets the つなぎ足 title only for TblTyp '2' or '3'; any other table
            // type leaves title and subtitle empty.
            if (this.stockInfoList[0].DeliveryMonth == Commons.DLVM_TUNAGI)
            {
                if (this.stockInfoList[0].TblTyp == '2' ||     // 記録DB
                    this.stockInfoList[0].TblTyp == '3')       // 現行DB
                {
                    title = "つなぎ足";
                    subTitle = "つなぎ足";
                }
            }
            if (this.stockInfoList[0].DeliveryMonth != Commons.DLVM_TUNAGI)
            {
                // Spot instruments get no month title; for others DeliveryMonth is the title and,
                // with "01" appended as the day, is formatted as a contract-month label.
                if (!mstRefcd.tcmspot)     // スポット銘柄以外の場合
                {
                    title = stockInfoList[0].DeliveryMonth;
                    subTitle = date4Print(title + "01", "yyyy年MM月限");
                }
            }

            // The header starts with the first space-separated word of the window caption.
            string head = this.Text.Split(' ')[0];
            head += " " + mstRefcd.refname + title + "[" + frmInf.DataCnt.Value + "]";

            if (forlist)
            {
                // The list form drops the caption prefix and keeps only name, title and data
                // count.
                head = String.Format("{0}{1}[{2}]", mstRefcd.refname, title, frmInf.DataCnt.Value);
            }

            // 期間
            string sub = "";
            string defDateStr = "0000年00月00日";
            // Styles beginning with rbStyle use the spread data in viewVolumeDataSaya and the
            // whole window caption as the first line.
            if (this.stockInfoList[0].DispStyle.StartsWith("rbStyle"))
            {
                head = this.Text;   //さや取り
                // With no data, the period shows zero-filled placeholder dates unless the
                // selection has an explicit span.
                if (this.viewVolumeDataSaya.Count == 0)
                {
                    string start = defDateStr;
                    string end = defDateStr;
                    if (stockInfoList[0].Span)
                    {
                        start = stockInfoList[0].Start.ToString("yyyy年MM月dd日");
                        end = stockInfoList[0].End.ToString("yyyy年MM月dd日");
                    }
                    sub = String.Format("{0}～{1} {2}", start, end, stockInfoList[0].GetSayaPrintStr(frmInf.FunctionInfo.GetChartType, frmInf.Asi));
                }
                else
                {
                    // PosMax is clamped to the last index, e.g. PosMax 120 with 100 rows gives 99;
                    // PosMin is used as is and must already be a valid index.
                    int max = PosMax;
                    if (max >= this.viewVolumeDataSaya.Count)
                    {
                        max = this.viewVolumeDataSaya.Count - 1;
                    }
                    int min = PosMin;
                    sub = String.Format("{0}～{1} {2}", date4Print(this.viewVolumeDataSaya[min].ddate, "yyyy年MM月dd日"), date4Print(this.viewVolumeDataSaya[max].ddate, "yyyy年MM月dd日"), stockInfoList[0].GetSayaPrintStr(frmInf.FunctionInfo.GetChartType, frmInf.Asi));
                    if (forlist)
                    {
                        // The list form replaces the date range with the spread description alone.
                        sub = stockInfoList[0].GetSayaPrintStr(frmInf.FunctionInfo.GetChartType, frmInf.Asi);
                    }
                }
            }
            else
            {
                // 疑似先物以降
                if (this.viewVolumeData.Count == 0)
                {
                    string start = defDateStr;
                    string end = defDateStr;
                    if (stockInfoList[0].Span)
                    {
                        start = stockInfoList[0].Start.ToString("yyyy年MM月dd日");
                        end = stockInfoList[0].End.ToString("yyyy年MM月dd日");
                    }
                    sub = String.Format("{0} [{1}] {2}～{3}", subTitle, this.frmInf.DataCnt.Value, start, end);
                }
                else
                {
                    int max = PosMax;
                    if (max >= this.viewVolumeData.Count)
                    {
                        max = this.viewVolumeData.Count - 1;
                    }
                    int min = PosMin;
                    // For the 非時系列 chart type the period always covers every row, ignoring the
                    // visible range.
                    if (this.frmInf.FunctionInfo.ChartTypeNm == "非時系列")
                    {
                        min = 0;
                        max = this.viewVolumeData.Count - 1;
                    }
                    sub = String.Format("{0} [{1}] {2}～{3}", subTitle, this.frmInf.DataCnt.Value, date4Print(this.viewVolumeData[min].ddate, "yyyy年MM月dd日"), date4Print(this.viewVolumeData[max].ddate, "yyyy年MM月dd日"));
                    if (forlist)
                    {
                        // The list form keeps subtitle and count but omits the dates.
                        sub = String.Format("{0} [{1}] ", subTitle, this.frmInf.DataCnt.Value);
                    }
                }
                // The non-time suffix is appended in every non-spread case, list form included.
                sub += stockInfoList[0].GetNoTimePrintStr();
            }

            // チャートプラス情報
            if (this.cpParam != null && this.cpParam.rbName != "" && this.cpParam.rbName != "rbNone")
            {
                // The chart-plus part is skipped for an empty name or rbNone, while indicators are
                // skipped only for an empty name.
                sub += ",<" + this.cpParam.getPrintStr() + ">";
            }
            if (this.indParam1 != null && this.indParam1.rbName != "")
            {
                sub += ",<" + this.indParam1.getPrintStr() + ">";
            }
            if (this.indParam2 != null && this.indParam2.rbName != "")
            {
                sub += ",<" + this.indParam2.getPrintStr() + ">";
            }
            string gtxt = "";
            if (!this.stockInfoList[0].DispStyle.StartsWith("rbNonTime") && !forlist)
            {
                // The third line joins cells 0, 2, 3, 4 and 5 of the grid's first row, so
                // dataGridView1 must have at least one row; it stays empty for rbNonTime styles
                // and the list form.
                gtxt = dataGridView1.Rows[0].Cells[0].Value + " " + dataGridView1.Rows[0].Cells[2].Value + " " + dataGridView1.Rows[0].Cells[3].Value + " " + dataGridView1.Rows[0].Cells[4].Value + " " + dataGridView1.Rows[0].Cells[5].Value;
            }

            // Always three lines separated by \n, the last possibly empty.
            return head + "\n" + sub + "\n" + gtxt;
        }

        // **
        // * ヘッダ情報の出力
        // *   PrintCtrlから呼び出される
        // **
        public override void WriteHeader(PrintPageEventArgs e, float x, ref float y, float w)
        {
            // The rectangle height and the advance of y both use the GetHeaderH estimate, so the
            // following content starts at the same offset whatever the real text length; text
            // beyond the rectangle is clipped by DrawString.
            RectangleF layoutRectangle = new RectangleF(x, y, w, this.GetHeaderH(e));
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            string szHeader = HeaderStr4P();
            e.Graphics.DrawString(szHeader, PrintCtrl.H_BODY_FONT, Brushes.Black, layoutRectangle, format);
            y += this.GetHeaderH(e);
        }

        public void WriteHeader(Graphics g, float x, ref float y, float w)
        {
            string szHeader = HeaderStr4P();
            // Height is one more line than the header has, e.g. three header lines reserve four
            // font heights.
            float h = (szHeader.Split('\n').Length + 1) * PrintCtrl.H_BODY_FONT.GetHeight(g);
            RectangleF layoutRectangle = new RectangleF(x, y, w, h);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            g.DrawString(szHeader, PrintCtrl.H_BODY_FONT, Brushes.Black, layoutRectangle, format);
            y += h;
        }

        public override object[] getImg4Print()
        {
            Metafile mf = null;
            // The temporary EMF goes to the current directory with a TickCount-based name; the
            // path is returned alongside the Metafile that reads from it.
            string myFile = "tmp_" + Environment.TickCount + ".emf";
            try
            {
                // カラーパターンの取得
                List<MasterStorage.UserRgb> urList = Program.masterStorage.GetUserRgbTrgData(Program.masterStorage.mstUsrId.colorid, "C");
                // The user's "C" color pattern is applied and printFlg set only while the export
                // runs.
                SetColor(urList);

                printFlg = true;
                // The chart is found by name in the whole control tree; if no control named
                // chartPnl exists, indexing the empty array throws.
                TChart tchart = (TChart)(this.Controls.Find("chartPnl", true)[0]);
                Steema.TeeChart.Export.MetafileFormat mf1 = tchart.Export.Image.Metafile;
                mf1.Height = tchart.Height;
                mf1.Width = tchart.Width;

                mf1.Save(myFile);
                // If saving or loading throws, the finally block still restores colors and clears
                // printFlg, and the exception propagates with no result.
                mf = new Metafile(myFile);
            }
            finally
            {
                // カラーパターンの復元
                List<MasterStorage.UserRgb> urList = Program.masterStorage.GetUserRgbTrgData(PrintCtrl.Instance.ORG_COLOR_USER_ID, "C");
                SetColor(urList);
                printFlg = false;
            }

            return new object[] { mf, myFile };
        }
        
        public Bitmap getBmp4Print()
        {
            // The stream is not disposed here because a Bitmap created from a stream needs that
            // stream to stay open for its lifetime.
            MemoryStream ms = new MemoryStream();
            Bitmap bmp = null;
            try
            {
                TChart tchart = (TChart)(this.Controls.Find("chartPnl", true)[0]);
                Steema.TeeChart.Export.PNGFormat png = tchart.Export.Image.PNG;
                png.Height = tchart.Height;
                png.Width = tchart.Width;
                png.Save(ms);

                bmp = new Bitmap(ms);
            }
            catch(Exception e)
            {
                // Failures are logged and null is returned, so callers must check for a null
                // bitmap.
                Log4e.err("getBmp4Print", new object[] { e });
            }

            return bmp;
        }
        //
        // **
        // * 破棄処理
        // **
        //  8.0504 2014/10/24 画面リソース解除漏れ対策（S）
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
