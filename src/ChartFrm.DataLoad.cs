/*
 * Loads a symbol's bars from the in-memory store `Program.dataStorage.dicQtcht` and, for four
 * display styles, multiplies their prices by a factor. It then plots `viewVolumeData` into
 * `mainSeries` and builds sparse bottom-axis labels in `BottomLabels`. Live snapshots in
 * `snapData`/`snapDataSub` are merged into the last bar or appended as a new one. Once the series
 * is filled, `SetInitLoad` picks the visible window `PosMin`..`PosMax`, applies it to the bottom
 * axis and then syncs `hScrollBar1` from that axis. `FindMinMax` scans the points of a series in
 * an X range for its lowest and highest values, and for `mainSeries` it also records their indexes
 * in `annoMin`/`annoMax`.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using static zenlezo.DataStorage;
using static zenlezo.Master;
using static zenlezo.MasterStorage;
using static zenlezo.ChartFrm;
using System.Threading;
using static System.Net.Mime.MediaTypeNames;

namespace zenlezo
{
  /// <summary>
  /// Chartフォーム基底クラス
  /// </summary>

  public partial class ChartFrm : EpForm
  {
    /// <summary>
    /// DBに対象商品の足データがいくつかをメモリ情報から取得
    /// </summary>
    /// <param name="stockInfo">銘柄情報</param>
    /// <param name="chttyp">足種別</param>
    /// <returns></returns>
    private List<CHART_DATA> GetMemData(StockSelectInfo stockInfo, string chttyp, ref Task<bool> task, ref CHART_DATA baseData)
    {
      // Any exception here, including a failed `decimal.Parse` of `Option1` or a failed lookup, is
      // logged and turned into an empty list, so callers never see the exception.
      try
      {

        // Blocks the calling thread until the load task ends; a false result means nothing was
        // loaded, so an empty list is returned instead of reading the store.
        task.Wait();
        if (!task.Result)
        {
          return new List<CHART_DATA>();
        }
        // The key is the plain concatenation refcd + dlvm + chttyp and must match how entries in
        // `dicQtcht` were stored; a missing key yields an empty list.
        string chtKey = stockInfo.GetReqHist.refcd + stockInfo.GetReqHist.dlvm + chttyp;
        if (!Program.dataStorage.dicQtcht.ContainsKey(chtKey))
        {
          return new List<CHART_DATA>();
        }
        // Only these four display styles apply the factor from `Option1`; every other style, and a
        // factor of exactly 1, falls through to the unscaled returns further down.
        if (stockInfo.DispStyle == "rbStyleSayaCandle" || stockInfo.DispStyle == "rbStyleCombo" || stockInfo.DispStyle == "rbStyleUpDn" || stockInfo.DispStyle == "rbStyleComboSaya")
        {
          //倍率に「XX」を入力したときだけ加工する。
          if (decimal.Parse(stockInfo.Option1) != 1)
          {
            // The multiplication is done in decimal and then converted back to double, e.g. close
            // 100.5 with a factor of 10 gives 1005.0.
            decimal mag = decimal.Parse(stockInfo.Option1);   //倍率生成

            //期間指定あり指定
            if (stockInfo.Span == true)
            {
              // Dates are compared as yyyyMMdd strings ordinally, which matches date order because
              // the strings have a fixed width of digits; both Start and End are inclusive.
              return new List<CHART_DATA>(
                  (from val in (from cvx in Program.dataStorage.dicQtcht[chtKey]
                                where stockInfo.Start.ToString("yyyyMMdd").CompareTo(cvx.ddate) <= 0 &&
                                      (cvx.ddate.CompareTo(stockInfo.End.ToString("yyyyMMdd")) <= 0)
                                select cvx)
                   select new CHART_DATA
                   {
                     // Each bar becomes a new `CHART_DATA` with only the four prices scaled, so
                     // the entries held in `dicQtcht` are not modified by the scaling.
                     ddate = val.ddate,
                     dtime = val.dtime,
                     tdate = val.tdate,
                     excseq = val.excseq,
                     open = decimal.ToDouble(Convert.ToDecimal(val.open) * mag),
                     high = decimal.ToDouble(Convert.ToDecimal(val.high) * mag),
                     low = decimal.ToDouble(Convert.ToDecimal(val.low) * mag),
                     close = decimal.ToDouble(Convert.ToDecimal(val.close) * mag),
                     volume = val.volume,
                     openint = val.openint,
                     datedisp = val.datedisp,
                     dlvmorg = val.dlvmorg,
                     tvol = val.tvol
                   }));
            }
            else
            {
              // Without a span, every stored bar is scaled and returned.
              return new List<CHART_DATA>(
                  (from val in Program.dataStorage.dicQtcht[chtKey]
                   select new CHART_DATA
                   {
                     ddate = val.ddate,
                     dtime = val.dtime,
                     tdate = val.tdate,
                     excseq = val.excseq,
                     open = decimal.ToDouble(Convert.ToDecimal(val.open) * mag),
                     high = decimal.ToDouble(Convert.ToDecimal(val.high) * mag),
                     low = decimal.ToDouble(Convert.ToDecimal(val.low) * mag),
                     close = decimal.ToDouble(Convert.ToDecimal(val.close) * mag),
                     volume = val.volume,
                     openint = val.openint,
                     datedisp = val.datedisp,
                     dlvmorg = val.dlvmorg,
                     tvol = val.tvol
                   }));
            }
          }
        }
        // Unscaled path: a span returns only the bars between Start and End, and no span returns a
        // new list holding all stored bars.
        if (stockInfo.Span == true)
        {
          // When DType is not "0", `baseData` is set to the last bar dated before Start, the bar
          // just ahead of the window. `FindLast` first checks that such a bar exists, and the
          // `Where(...).Last()` call then selects that same bar.
          if (frmInf.DType != "0")
          {
            string date = Program.dataStorage.dicQtcht[chtKey].FindLast(
                    x => stockInfo.Start.ToString("yyyyMMdd").CompareTo(x.ddate) > 0
                  ).ddate;
            if (!string.IsNullOrEmpty(date))
            {
              baseData = Program.dataStorage.dicQtcht[chtKey].Where(
                      x => stockInfo.Start.ToString("yyyyMMdd").CompareTo(x.ddate) > 0
                    ).Last();
            }
          }
          // The same inclusive Start..End string filter as the scaled path, without changing the
          // prices.
          return new List<CHART_DATA>(Program.dataStorage.dicQtcht[chtKey].FindAll(
                    x => stockInfo.Start.ToString("yyyyMMdd").CompareTo(x.ddate) <= 0 &&
                    (x.ddate.CompareTo(stockInfo.End.ToString("yyyyMMdd")) <= 0)
                  ));
        }
        return new List<CHART_DATA>(Program.dataStorage.dicQtcht[chtKey]);
      }
      catch (Exception ex)
      {
        // Only the stack trace is logged, not the exception message.
        Log4e.err("GetMemData Exception=>", new object[] { ex.StackTrace });
        return new List<CHART_DATA>();
      }
    }

    /// <summary>
    /// 初期データロード
    /// </summary>
    private void DataLoad(Chartinf.AsiType asiType = Chartinf.AsiType.candleStick)
    {
      // The series is rebuilt from scratch, and X positions are the list indexes 0..Count-1 rather
      // than dates, so time gaps between bars take no space on the axis.
      mainSeries.Clear();
      string dDateTimebk = "";
      //SiriesのRowデータに値をセット
      if (frmInf.DataCnt.Key == "T")
      {
        var srs = mainSeries as Steema.TeeChart.Styles.FastLine;
        for (int i = 0; i < viewVolumeData.Count; i++)
        {
          srs.Add(i, viewVolumeData[i].close);
          // The previous bar's `datedisp` is passed so that `Labelset` adds a label only where the
          // period changes; for the first bar the previous value is "".
          Labelset(viewVolumeData[i].datedisp, frmInf.DataCnt, dDateTimebk, i);
          dDateTimebk = viewVolumeData[i].datedisp;
        }
      }
      else
      {
        var srs = mainSeries as Steema.TeeChart.Styles.OHLC;
        for (int i = 0; i < viewVolumeData.Count; i++)
        {
          srs.Add(i, viewVolumeData[i].open, viewVolumeData[i].high,
            viewVolumeData[i].low, viewVolumeData[i].close);
          Labelset(viewVolumeData[i].datedisp, frmInf.DataCnt, dDateTimebk, i);
          dDateTimebk = viewVolumeData[i].datedisp;
        }
      }

      // Runs after filling so the window and scroll bar are computed from the freshly loaded
      // points.
      SetInitLoad(asiType);
    }

    /// <summary>
    /// リアルデータ更新
    /// </summary>
    private void DataMerge(bool mainFlg)
    {
      // Merging is skipped entirely unless `ChkDataMerge` confirms the chart type, span and
      // snapshot allow it.
      if (!ChkDataMerge(mainFlg)) return;

      string tsDate = "";
      string dtsDate = "";
      CHART_DATA dt = new CHART_DATA();
      int rowIndex = 0;
      string chtkey = frmInf.DataCnt.Key;
      // The factor stays 1 unless `stockInfoList` has more than one entry; in that case the main
      // chart uses entry 0's `Option1` and the sub chart uses entry 1's.
      decimal mag = 1;
      if (mainFlg)
      {
        // A snapshot without refcd, or whose latest price `Commons.EnableValue` rejects, is
        // ignored.
        if (string.IsNullOrEmpty(snapData.refcd) ||
            !Commons.EnableValue(
          snapData.refcd,
          Commons.PTYPE.PRICE,
          Commons.ValueLatest(snapData.refcd, snapData.sett, snapData.close)))
        {
          return;
        }
        // With an empty list `rowIndex` is -1 and `dt` stays the new empty `CHART_DATA` created
        // above.
        rowIndex = viewVolumeData.Count - 1;
        // The snapshot time and the last bar's time are both rounded by `ChkRoundDate` for the bar
        // key, so they are compared per bar period rather than per tick.
        dtsDate = Commons.ChkRoundDate(chtkey, snapData.ddate, snapData.dtime, snapData.tdate, snapData.excseq);
        if (rowIndex != -1)
        {
          dt = viewVolumeData[rowIndex];
        }
        tsDate = Commons.ChkRoundDate(chtkey, dt.ddate, dt.dtime, dt.tdate, dt.excseq);
        if (stockInfoList.Count > 1)
        {
          mag = decimal.Parse(stockInfoList[0].Option1);
        }
      }
      else
      {
        if (string.IsNullOrEmpty(snapDataSub.refcd) ||
            !Commons.EnableValue(
          snapDataSub.refcd,
          Commons.PTYPE.PRICE,
          Commons.ValueLatest(snapDataSub.refcd, snapDataSub.sett, snapDataSub.close)))
        {
          return;
        }
        rowIndex = viewVolumeDataSub.Count - 1;
        dtsDate = Commons.ChkRoundDate(chtkey, snapDataSub.ddate, snapDataSub.dtime, snapDataSub.tdate, snapDataSub.excseq);
        if (rowIndex != -1)
        {
          dt = viewVolumeDataSub[rowIndex];
        }
        tsDate = Commons.ChkRoundDate(chtkey, dt.ddate, dt.dtime, dt.tdate, dt.excseq);
        if (stockInfoList.Count > 1)
        {
          mag = decimal.Parse(stockInfoList[1].Option1);
        }
      }
      // An ordinal string comparison decides the action: a snapshot period later than the last
      // bar's appends a new bar built from the snapshot and `dt`, and otherwise the last bar is
      // replaced with an updated copy.
      if (tsDate.CompareTo(dtsDate) < 0)
      {
        if (mainFlg)
        {
          viewVolumeData.Add(Commons.AddChartData(chtkey, snapData, dt, mag));
          return;
        }
        //Siriseの最終データ以上の時間帯なら前回データに＋１の行を作成して同値をセットする。
        viewVolumeDataSub.Add(Commons.AddChartData(chtkey, snapDataSub, dt, mag));
        return;
      }
      else
      {
        if (mainFlg)
        {
          viewVolumeData[rowIndex] = Commons.UpdChartData(chtkey, snapData, dt, mag);
          return;
        }
        viewVolumeDataSub[rowIndex] = Commons.UpdChartData(chtkey, snapDataSub, dt, mag);
        return;
      }
    }

    /// <summary>
    /// リアルデータマージチェック
    /// </summary>
    /// <param name="mainFlg"></param>
    /// <returns></returns>
    private bool ChkDataMerge(bool mainFlg)
    {
      // Live merging only applies when DType is "0"; any other value returns false at once.
      string asi = frmInf.DType;

      if (asi != "0")
        return false;

      // Counts 10 ms sleeps; once the count passes 200, about two seconds have gone by and the
      // wait gives up.
      int waitsec = 0;
      //ループで2秒間待つ
      if (mainFlg)
      {
        //ソフト終了の場合は抜ける
        if (mstRefcd.datadisp == 'H') return false;
        //期間指定の場合は5秒更新しない
        if (stockInfoList[0].Span && asi == "0")
        {
          //期間内の時は抜ける
          if (stockInfoList[0].Start <= Commons.StrToDateTime(mstRefcd.tdate) &&
            stockInfoList[0].End >= Commons.StrToDateTime(mstRefcd.tdate))
          {
            // A period-specified main chart whose range covers the current tdate of `mstRefcd` is
            // not updated.
            return false;
          }
        }
        while (string.IsNullOrEmpty(snapData.refcd))
        {
          // `DoEvents` lets pending window messages run while this method polls for the snapshot,
          // so the form keeps responding during the wait.
          System.Windows.Forms.Application.DoEvents();
          Thread.Sleep(10);
          waitsec++;
          if (waitsec > 200) return false;
        }
      }
      else
      {
        //ソフト終了の場合は抜ける
        if (mstRefcdSub.datadisp == 'H') return false;
        //期間指定の場合は5秒更新しない
        if (stockInfoList[0].Span && asi == "0")
        {
          //期間内の時は抜ける
          if (stockInfoList[0].Start <= Commons.StrToDateTime(mstRefcdSub.tdate) &&
            stockInfoList[0].End >= Commons.StrToDateTime(mstRefcdSub.tdate))
          {
            // The sub chart also checks the span of `stockInfoList[0]`, but compares it with
            // `mstRefcdSub.tdate`.
            return false;
          }
        }
        while (string.IsNullOrEmpty(snapDataSub.refcd))
        {
          System.Windows.Forms.Application.DoEvents();
          Thread.Sleep(10);
          waitsec++;
          if (waitsec > 200) return false;
        }
      }
      // Reached only when DType is "0", `datadisp` is not 'H', the span check passed and the
      // snapshot's refcd was filled within the wait.
      return true;
    }

    /// <summary>
    /// 呼値調整
    /// </summary>
    /// <param name="dispdecp">小数点表示桁</param>
    /// <param name="customAxNm">売買状況の場合は左売買状況、右差引</param>
    /// <param name="leftFlg">trueが左</param>
    private void ChartAxisControl(
      char dispdecp, string customAxNm = "", bool leftFlg = true)
    {
      // Builds a .NET numeric format from the decimal-digit character, e.g. '2' gives "#0.00",
      // while '0' or a non-digit leaves "#0".
      string labelFormat = "#0";
      int idispdecp = 0;
      if ((dispdecp != '0') && int.TryParse(dispdecp.ToString(), out idispdecp))
      {
        labelFormat = labelFormat + "." + new string('0', idispdecp);
      }
      // A custom axis is matched by its title text and only the first match is changed; if no
      // title matches, no axis is touched.
      if (customAxNm != "")
      {
        int i = 0;
        foreach (Steema.TeeChart.Axis item in chartPnl.Axes.Custom)
        {
          if (item.Title.Text == customAxNm)
          {
            chartPnl.Axes.Custom[i].Labels.ValueFormat = labelFormat;
            return;
          }
          i++;
        }
      }
      else
      {
          // Without a custom axis name, `leftFlg` chooses between the left and the right axis.
          if (leftFlg)
          {
            chartPnl.Axes.Left.Labels.ValueFormat = labelFormat;
          }
          else
          {
            chartPnl.Axes.Right.Labels.ValueFormat = labelFormat;
          }
      }
    }
    /// <summary>
    /// ラベルセット
    /// </summary>
    /// <param name="dDateTime">セットする値</param>
    /// <param name="dDateTimebk">セットした値の直前値</param>
    /// <param name="asicnt">表示単位</param>
    /// <param name="i">セットした回数</param>
    private void Labelset(string dDateTime, KeyValue<string, string> asicnt, string dDateTimebk = "", int i = 0)
    {
      DateTime dt = Commons.StrToDateTime(dDateTime);
      string labelname = "";
      int width = 8; //ラベル幅
      // `width` is the least bar spacing between day labels for keys H, P and Q: 8 by default, or
      // AsiCount/10 rounded up when AsiCount is 100 or more, e.g. 250 gives 25.
      if (frmInf.AsiCount >= 100)
      {
        width = (int)Math.Ceiling((double)frmInf.AsiCount / 10);
      }
      DateTime dtbk = Commons.StrToDateTime(dDateTimebk);

      // Each key sets which change from the previous bar earns a label, and keys not listed here
      // add no label. A year change produces a two-line label joined by TeeChart's NewLine.
      switch (asicnt.Key)
      {
        case "D":
          if (dt.ToString("yyyy年") != dtbk.ToString("yyyy年"))
          {
            labelname = dt.ToString("MM月" + Steema.TeeChart.Utils.NewLine + "yyyy年");
          }
          else if (dt.ToString("yyyy年MM月") !=
            dtbk.ToString("yyyy年MM月"))
          {
            labelname = dt.ToString("MM月");
          }
          break;
        case "W":
          if (dt.ToString("yyyy年") != dtbk.ToString("yyyy年"))
          {
            labelname = dt.ToString("MM月" + Steema.TeeChart.Utils.NewLine + "yyyy年");
          }
          else if (dt.ToString("yyyy年MM月") !=
            dtbk.ToString("yyyy年MM月"))
          {
            // For weekly bars a month label is added only if more than 9 bars have passed since
            // the highest-indexed existing label, since ordering by Key and taking `Last` yields
            // the largest index.
            if (BottomLabels.Count > 0)
            {
              if (BottomLabels.OrderBy(x => x.Key).Last().Key + (9) < i)
              {
                labelname = dt.ToString("MM月");
              }
            }
          }
          break;
        case "M":
          if (dt.ToString("yyyy年") != dtbk.ToString("yyyy年"))
          {
            labelname = dt.ToString("yyyy年");
          }
          break;
        case "T":
          if (dt.ToString("MM/dd") != dtbk.ToString("MM/dd"))
          {
            labelname = dt.ToString("HH:mm" +
              Steema.TeeChart.Utils.NewLine + "MM/dd");
          }
          else if (dt.ToString("HH") != dtbk.ToString("HH"))
          {
            labelname = dt.ToString("HH:mm");
          }
          else if (dt.ToString("HH:mm") != dtbk.ToString("HH:mm"))
          {
            // Within the same hour, tick bars get a label only on minutes divisible by 10, such as
            // 10:20 but not 10:25.
            if (dt.Minute % 10 == 0)
            {
              labelname = dt.ToString("HH:mm");
            }
          }
          break;
        case "1":
          if (dt.ToString("MM/dd") != dtbk.ToString("MM/dd"))
          {
            labelname = dt.ToString("HH:mm" +
              Steema.TeeChart.Utils.NewLine + "MM/dd");
          }
          else if (dt.ToString("HH") != dtbk.ToString("HH"))
          {
            labelname = dt.ToString("HH:mm");
          }
          else if (dt.Minute % 15 == 0)
          {
            labelname = dt.ToString("HH:mm");
          }
          else if (BottomLabels.Count > 0)
          {
            // When none of the day, hour or quarter-hour rules applies, a label is still added
            // once more than 15 bars have passed since the last one.
            if (BottomLabels.OrderBy(x => x.Key).Last().Key + (15) < i)
            {
              labelname = dt.ToString("HH:mm");
            }
          }
          break;
        case "5":
          if (dt.ToString("MM/dd") != dtbk.ToString("MM/dd"))
          {
            labelname = dt.ToString("HH:mm" +
              Steema.TeeChart.Utils.NewLine + "MM/dd");
          }
          else if (dt.ToString("HH") != dtbk.ToString("HH"))
          {
            labelname = dt.ToString("HH:mm");
          }
          break;
        case "F":
        case "S":
          if (dt.ToString("MM/dd") != dtbk.ToString("MM/dd"))
          {
            labelname = dt.ToString("HH:mm" +
              Steema.TeeChart.Utils.NewLine + "MM/dd");
          }
          else if (dt.ToString("HH") != dtbk.ToString("HH"))
          {
            // For F and S, an hour change is labelled only on hours divisible by 6, that is 0, 6,
            // 12 and 18.
            if (dt.Hour % 6 == 0)
            {
              labelname = dt.ToString("HH:mm");
            }
          }
          break;
        case "H":
          if (dt.ToString("MM") != dtbk.ToString("MM"))
          {
            labelname = dt.ToString("MM/dd");
          }
          else if (dt.ToString("MM/dd") != dtbk.ToString("MM/dd"))
          {
            if (BottomLabels.Count > 0)
            {
              // A day change within the same month is labelled only when more than `width` bars
              // separate it from the last label.
              if (BottomLabels.OrderBy(x => x.Key).Last().Key + width < i)
              {
                labelname = dt.ToString("MM/dd");
              }
            }
          }
          break;
        case "P":
        case "Q":
          // P and Q use the same month and day rules as H.
          if (dt.ToString("MM") != dtbk.ToString("MM"))
          {
            labelname = dt.ToString("MM/dd");
          }
          else if (dt.ToString("MM/dd") != dtbk.ToString("MM/dd"))
          {
            if (BottomLabels.Count > 0)
            {
              if (BottomLabels.OrderBy(x => x.Key).Last().Key + width < i)
              {
                labelname = dt.ToString("MM/dd");
              }
            }
          }
          break;
      }
      if (labelname != "")
      {
        // `TryAdd` keeps any label that already exists at index i, so the first label set for an
        // index wins.
        BottomLabels.TryAdd(i, labelname);
      }
    }
    /// <summary>
    /// パラメータ初期化
    /// </summary>
    private void SetInitLoad(Chartinf.AsiType asiType = Chartinf.AsiType.candleStick)
    {
      // For point and figure, renko and kagi, the point count comes from `NONTIMEInf` cast to the
      // matching set type; a count of 0 returns without changing the window or the scroll bar.
      int upCount = 0;

      if (asiType == Chartinf.AsiType.paf)
      {
        upCount = ((PnfSet)NONTIMEInf).pnfList.Count;
        if (upCount == 0) return;

        // Example: 120 points and AsiCount 50 give `PosMax` 119 and `PosMin` 70.
        PosMax = upCount - 1;
        PosMin = upCount - frmInf.AsiCount;
      }
      else if (asiType == Chartinf.AsiType.renko)
      {

        upCount = ((RenkoSet)NONTIMEInf).bricks == null ? 0 : ((RenkoSet)NONTIMEInf).bricks.Count;
        if (upCount == 0) return;

        PosMax = upCount - 1;
        PosMin = upCount - frmInf.AsiCount;
      }
      else if (asiType == Chartinf.AsiType.kagi)
      {

        upCount = ((KagiSet)NONTIMEInf).GetPointListCnt();
        if (upCount == 0) return;

        PosMax = upCount - 1;
        PosMin = upCount - frmInf.AsiCount;
      }
      else
      {
        // For time-based charts the window ends at the axis's largest X value, e.g. 199 with
        // AsiCount 50 gives 150..199.
        PosMax = (int)chartPnl.Axes.Bottom.MaxXValue;
        PosMin = PosMax - frmInf.AsiCount + 1;
      }
      // With fewer points than AsiCount the window keeps its full width, e.g. 30 points and
      // AsiCount 50 give `PosMax` 49 and `PosMin` clamped to 0.
      if (PosMax < frmInf.AsiCount)
      {
        PosMax = frmInf.AsiCount - 1;
      }
      if (PosMin < 0)
      {
        PosMin = 0;
      }

      // The axis must be set first because `SetHorScrollBar` reads its Minimum and Maximum.
      SetMinMaxBottom(PosMin, PosMax);

      SetHorScrollBar();
    }

    /// <summary>
    /// スクロールバーセット
    /// </summary>
    private void SetHorScrollBar()
    {
      // The range is chosen by `frmInf.Asi`, not by the asiType passed to `SetInitLoad`. Non-time
      // charts take their maximum from the point count and their minimum from the first element's
      // index.
      if (frmInf.Asi == Chartinf.AsiType.paf)
      {
        hScrollBar1.Maximum = ((PnfSet)NONTIMEInf).pnfList.Count - 1;
        hScrollBar1.Minimum = ((PnfSet)NONTIMEInf).pnfList[0].ColIndex;
      }
      else if (frmInf.Asi == Chartinf.AsiType.renko)
      {
        // An absent or empty brick list sets the range to 0..0.
        if (((RenkoSet)NONTIMEInf).bricks == null || ((RenkoSet)NONTIMEInf).bricks.Count == 0)
        {
          hScrollBar1.Maximum = 0;
          hScrollBar1.Minimum = 0;
        }
        else
        {
          hScrollBar1.Maximum = ((RenkoSet)NONTIMEInf).bricks.Count - 1;
          hScrollBar1.Minimum =
          ((RenkoSet)NONTIMEInf).renko.BoxLabels[0].Index;
        }
      }
      else if (frmInf.Asi == Chartinf.AsiType.kagi)
      {
        hScrollBar1.Maximum = ((KagiSet)NONTIMEInf).GetPointListCnt() - 1;
        hScrollBar1.Minimum = ((KagiSet)NONTIMEInf).kagi.PointsGroup[0].BoxIdx;
      }
      else
      {
        hScrollBar1.Maximum = (int)chartPnl.Axes.Bottom.MaxXValue;
        hScrollBar1.Minimum = (int)chartPnl.Axes.Bottom.MinXValue;
      }
      // These guards leave `Value` and `LargeChange` unchanged when the axis range is negative,
      // the data lies outside the visible range, or `PosMin` falls outside the scroll bar's range.
      // A WinForms `ScrollBar` throws if `Value` is set outside Minimum..Maximum.
      if (chartPnl.Axes.Bottom.Maximum < 0 &&
        chartPnl.Axes.Bottom.Minimum < 0)
      {
        return;
      }
      if (chartPnl.Axes.Bottom.MaxXValue <
        chartPnl.Axes.Bottom.Minimum)
      {
        return;
      }
      if (chartPnl.Axes.Bottom.MinXValue >
        chartPnl.Axes.Bottom.Maximum)
      {
        return;
      }
      if (hScrollBar1.Minimum > PosMin)
      {
        return;
      }
      if (hScrollBar1.Maximum < PosMin)
      {
        return;
      }
      hScrollBar1.Value = PosMin;
      // Setting `LargeChange` to AsiCount makes a page click scroll by one full window.
      hScrollBar1.LargeChange = frmInf.AsiCount;
    }

    /// <summary>
    /// siriesのＹ軸の最小値／最大値を求める関数
    /// </summary>
    /// <param name="firstPoint"></param>
    /// <param name="lastPoint"></param>
    private void FindMinMax(Steema.TeeChart.Styles.Series s, int firstPoint, int lastPoint,
                              out double min, out double max)
    {
      // The out values start at these constants and are replaced only by a lower low or a higher
      // high, so with no points in range they come back unchanged.
      min = AXIS_MIN;
      max = AXIS_MAX;

      int count = 0;
      //2021/07/20 修正 s. メインチャート判断用フラグ
      //判断のみだったが、メインチャートと同一のものはなかったので、ラベルと混在していたものを分けられない
      //サブチャートはないはずだが、処理はそのままにしておきましょう
      //メインチャートの最大値、最小値にはラベルがあるので、これをあてる
      bool mainF = false;
      // Only when the series is `mainSeries` are the indexes of the extremes written to the
      // annotation tags.
      if (mainSeries != null && s == mainSeries)
      {
        mainF = true;
      }
//2021/07/20 修正 e.
      if (s as Steema.TeeChart.Styles.Candle != null)
      {
        var candle = s as Steema.TeeChart.Styles.Candle;
        count = candle.XValues.Count;
        // Point index to value maps for the low and high arrays, used for the lookup by index in
        // the loop below.
        var lowW = candle.LowValues.Value
          .Select((v, i) => new { Val = v, Idx = i })
          .ToDictionary(x => x.Idx, x => x.Val);
        var highW = candle.HighValues.Value
          .Select((v, i) => new { Val = v, Idx = i })
          .ToDictionary(x => x.Idx, x => x.Val);

        // Picks the indexes of points whose X value lies in firstPoint..lastPoint, both ends
        // inclusive.
        foreach (int i in candle.XValues.Value
                          .Select((v, i) => new { Val = v, Idx = i })
                          .Where(x => x.Val >= firstPoint &&
                                      x.Val <= lastPoint)
                          .Select(x => x.Idx))
        {
          // Null points are skipped, and `count > i` keeps the index within the X value count.
          if (!candle.IsNull(i) && count > i)
          {
            if (lowW[i] < min)
            {
              min = lowW[i];
//2021/07/20 修正 s.
              if (mainF)
              {
                // Because the test is a strict less-than, the tag ends on the first point that
                // holds the overall minimum.
                annoMin.Tag = i;
              }
//2021/07/20 修正 e.
            }
            if (highW[i] > max)
            {
              max = highW[i];
//2021/07/20 修正 s.
              if (mainF)
              {
                annoMax.Tag = i;
              }
//2021/07/20 修正 e.
            }
          }
        }
      }
      else
      {
        // Series that are not candles use their single Y value for both the minimum and the
        // maximum.
        count = s.XValues.Count;
        var w = s.YValues.Value
          .Select((v, i) => new { Val = v, Idx = i })
          .ToDictionary(x => x.Idx, x => x.Val);

        foreach (int i in s.XValues.Value
                            .Select((v, i) => new { Val = v, Idx = i })
                            .Where(x => x.Val >= firstPoint &&
                                        x.Val <= lastPoint)
                            .Select(x => x.Idx))
        {
          if (!s.IsNull(i) && count > i)
          {
            if (w[i] < min)
            {
              min = w[i];
//2021/07/20 修正 s.
              if (mainF)
              {
                annoMin.Tag = i;
              }
//2021/07/20 修正 e.
            }
            if (w[i] > max)
            {
              max = w[i];
//2021/07/20 修正 s.
              if (mainF)
              {
                annoMax.Tag = i;
              }
//2021/07/20 修正 e.
            }
          }
        }
      }
    }
  }
}
