/*
 * Lets the user pick a stock type, a stock, a delivery month, an optional date range and one of
 * four non-time chart styles with their parameters, then hands that choice to the owning chart
 * window. The constructors fill the type combo, stock list and month combo through StockSelectFrm
 * helpers. They then either seed default amounts from the selected stock or restore a previous
 * StockSelectInfo. Each selection handler recomputes the date span, the default amounts and the
 * minimums kept in PafMin, RenkoMin and KagiMin, with ListStockFlg stopping nested handler runs.
 * OK validates against those minimums, builds a one-entry infoList and passes it to a ChartFrm
 * owner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static zenlezo.Commons;

namespace zenlezo {
    /// <summary>
    /// 銘柄選択非時系列画面
    /// </summary>
    public partial class StockSelectNonTimeFrm : Form {

        /// <summary>Ｐ＆Ｆ転換枠初期値</summary>
        private const string PAFAMT_FRAME = "3";
        /// <summary>新値足表示数初期値</summary>
        private const string SHIN_COUNT = "3";
        /// <summary>非時系列データ期間初期値</summary>
        private const string SPANDATECOUNT = "2";

        /// <summary>Ｐ＆Ｆ転換額最小値</summary>
        private decimal PafMin;
        /// <summary>練行足転換幅最小値</summary>
        private decimal RenkoMin;
        /// <summary>カギ足転換幅最小値</summary>
        private decimal KagiMin;

        /// <summary>銘柄選択情報リスト</summary>
        public List<Master.StockSelectInfo> infoList = new List<Master.StockSelectInfo>();
        /// <summary>リストフラグ</summary>
        private bool ListStockFlg = true;
        /// <summary>取引単位種別</summary>
        private string Chttyp = "D";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StockSelectNonTimeFrm() {
            // Must run first: every control field is null until the designer code creates it, and
            // the constructors below use them through this().
            InitializeComponent();
            // 欧文フォント（Mono のカレンダーは CJK フォントでは日付を描かない）
            dateStart.CalendarFont = dateEnd.CalendarFont = new System.Drawing.Font("Tahoma", 8F);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StockSelectNonTimeFrm( Form form) : this() {
            // Owner is what btnOk_Click later tests for ChartFrm, so the selection is only pushed
            // back when a chart opened the dialog.
            this.Owner = form;
            // The flag is lowered while the lists are filled, so any selection handler that runs
            // during the refill returns early instead of recomputing half-built state; it is
            // raised again at the end.
            this.ListStockFlg = false;
            StockSelectFrm.Init( ref this.StockType );
            // The field is replaced by the list box the helper returns, so later code works on
            // whatever instance StockTypeChange hands back.
            this.ListStock = StockSelectFrm.StockTypeChange( this.StockType, this.ListStock, ref this.cbDataTypeGen );

            // チャートでの銘柄が決まっていないときはボタンを押せなくしておく
            if( ListStock.Items.Count == 0 ) {
                // No else branch is needed here because the designer leaves btnOk enabled by
                // default.
                this.btnOk.Enabled = false;
            }

            StockSelectFrm.Dlvminfo( this.StockType, this.ListStock, ref this.cbDataTypeGen );
            // SelectedItem is null when the list is empty; only SetDateSpan is guarded by the
            // count check, and the three Get…Init calls still run with that value.
            MasterStorage.MstRefcd tmpMstRefcd = (MasterStorage.MstRefcd)this.ListStock.SelectedItem;
            if( ListStock.Items.Count != 0 ) {
                StockSelectFrm.SetDateSpan( tmpMstRefcd, cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.cbDateSet, ref this.dateStart, ref this.dateEnd );
            }
            // Each Get…Init call returns the default text for its box and takes the matching
            // minimum by ref, so the call can set the field that ValidateCheck later uses as the
            // lower bound.
            this.txtPAFAmt.Text = GetPAFAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.PafMin );
            this.txtRenkoAmt.Text = GetRenkoAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.RenkoMin );
            this.txtKagiAmt.Text = GetKagiAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.KagiMin );
            this.ListStockFlg = true;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StockSelectNonTimeFrm( Form form, List<Master.StockSelectInfo> infoList, string chttyp ) : this() {
            this.Owner = form;
            this.ListStockFlg = false;
            this.infoList = infoList;
            // Replaces the default "D" that the parameterless path keeps; every later Get…Init and
            // SetDateSpan call passes this value.
            this.Chttyp = chttyp;
            // Only the first entry of the list is read to restore the state, so an empty list
            // throws ArgumentOutOfRangeException here.
            StockSelectFrm.Init( ref this.StockType, this.infoList[0] );
            this.ListStock = StockSelectFrm.StockTypeChange( this.StockType, this.ListStock, ref this.cbDataTypeGen, this.infoList[0] );
            if( ListStock.Items.Count == 0 ) {
                this.btnOk.Enabled = false;
            } else {
                this.btnOk.Enabled = true;
            }

            StockSelectFrm.Dlvminfo( this.StockType, this.ListStock, ref this.cbDataTypeGen, this.infoList[0] );
            MasterStorage.MstRefcd tmpMstRefcd = (MasterStorage.MstRefcd)this.ListStock.SelectedItem;
            if( ListStock.Items.Count != 0 ) {
                StockSelectFrm.SetDateSpan( tmpMstRefcd, cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.cbDateSet, ref this.dateStart, ref this.dateEnd, this.infoList[0] );
            }
            // DispStyle holds the radio button's Name as saved by btnOk_Click, and the designer
            // sets each Name equal to its field name, so nameof matches it; renaming a control
            // must keep both in step.
            if( infoList[0].DispStyle == nameof( rbNonTimePAFAmt ) ) {
                // Setting Checked raises rbNonTime_CheckedChanged, which enables only this style's
                // text boxes.
                this.rbNonTimePAFAmt.Checked = true;
                this.txtPAFAmtFrame.Text = infoList[0].Option1;
                this.txtPAFAmt.Text = infoList[0].Option2;
                // A saved minimum of "" or "0" means none was stored. Because
                // PafMin.ToString("#0.#########") of 0m gives "0", a zero minimum saved by OK is
                // always recomputed here rather than restored.
                if( string.IsNullOrEmpty( infoList[0].Option3 ) || "0".Equals( infoList[0].Option3 ) ) {
                    PafMin = GetPAFAmtMin( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.PafMin );
                } else {
                    // Parses the string written by btnOk_Click; for example a saved "0.5" gives
                    // PafMin 0.5m, and a non-numeric string throws FormatException.
                    PafMin = Convert.ToDecimal( infoList[0].Option3 );
                }
                // The styles that are not active get fresh stock defaults, so only the saved
                // style's values survive reopening.
                this.txtRenkoAmt.Text = GetRenkoAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.RenkoMin );
                this.txtKagiAmt.Text = GetKagiAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.KagiMin );
            } else if( infoList[0].DispStyle == nameof( rbNonTimeShin ) ) {
                this.rbNonTimeShin.Checked = true;
                // New-value bars store no minimum, so only the count is restored and no *Min field
                // is touched in this branch.
                this.txtShinCount.Text = infoList[0].Option1;
                this.txtPAFAmt.Text = GetPAFAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.PafMin );
                this.txtRenkoAmt.Text = GetRenkoAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.RenkoMin );
                this.txtKagiAmt.Text = GetKagiAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.KagiMin );
            } else if( infoList[0].DispStyle == nameof( rbNonTimeRenko ) ) {
                this.rbNonTimeRenko.Checked = true;
                this.txtRenkoAmt.Text = infoList[0].Option1;
                // Renko and Kagi keep their minimum in Option2, one slot earlier than P&F, because
                // their Option1 holds the single width value.
                if( string.IsNullOrEmpty( infoList[0].Option2 ) || "0".Equals( infoList[0].Option2 ) ) {
                    RenkoMin = GetRenkoAmtMin( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.RenkoMin );
                } else {
                    RenkoMin = Convert.ToDecimal( infoList[0].Option2 );
                }
                this.txtPAFAmt.Text = GetPAFAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.PafMin );
                this.txtKagiAmt.Text = GetKagiAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.KagiMin );
            } else if( infoList[0].DispStyle == nameof( rbNonTimeKagi ) ) {
                this.rbNonTimeKagi.Checked = true;
                this.txtKagiAmt.Text = infoList[0].Option1;
                if( string.IsNullOrEmpty( infoList[0].Option2 ) || "0".Equals( infoList[0].Option2 ) ) {
                    KagiMin = GetKagiAmtMin( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.KagiMin );
                } else {
                    KagiMin = Convert.ToDecimal( infoList[0].Option2 );
                }
                this.txtPAFAmt.Text = GetPAFAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.PafMin );
                this.txtRenkoAmt.Text = GetRenkoAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.RenkoMin );
            } 
            this.ListStockFlg = true;
        }

        /// <summary>
        /// 銘柄コンボボックス選択リスト入替させる
        /// </summary>
        private void StockType_SelectionChangeCommitted( object sender, EventArgs e ) {
            //アラートダイアログ表示
            if( !this.parentForm().ConnectCheck() ) {
                // When the connection check fails the dialog closes as cancelled before any
                // control is changed.
                this.DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            if( !this.ListStockFlg ) {
                return;
            }
            // Refilling the stock list can change its selection, so ListStock_SelectedIndexChanged
            // returns early while the flag is false instead of repeating this work.
            this.ListStockFlg = false;
            this.ListStock = StockSelectFrm.StockTypeChange( this.StockType, this.ListStock, ref this.cbDataTypeGen );
            if( ListStock.Items.Count == 0 ) {
                this.btnOk.Enabled = false;
            } else {
                this.btnOk.Enabled = true;
            }
            StockSelectFrm.Dlvminfo( this.StockType, this.ListStock, ref this.cbDataTypeGen );
            // Unlike the constructors, all defaults here are refreshed only when a stock exists,
            // so the amount boxes keep their old text for an empty list.
            if( ListStock.Items.Count != 0 ) {
                MasterStorage.MstRefcd tmpMstRefcd = (MasterStorage.MstRefcd)this.ListStock.SelectedItem;
                StockSelectFrm.SetDateSpan( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.cbDateSet, ref this.dateStart, ref this.dateEnd );
                this.txtPAFAmt.Text = GetPAFAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.PafMin );
                this.txtRenkoAmt.Text = GetRenkoAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.RenkoMin );
                this.txtKagiAmt.Text = GetKagiAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.KagiMin );
            }
            this.ListStockFlg = true;
        }
        /// <summary>
        /// 銘柄リスト選択変更させる
        /// </summary>
        private void ListStock_SelectedIndexChanged( object sender, EventArgs e ) {
            //アラートダイアログ表示
            if( !this.parentForm().ConnectCheck() ) {
                this.DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            if( !this.ListStockFlg ) {
                return;
            }
            this.ListStockFlg = false;
            
            // 限月コンボボックスの中身を変更
            StockSelectFrm.Dlvminfo( this.StockType, this.ListStock, ref this.cbDataTypeGen );
            MasterStorage.MstRefcd tmpMstRefcd = (MasterStorage.MstRefcd)this.ListStock.SelectedItem;
            if( ListStock.Items.Count != 0 ) {
                StockSelectFrm.SetDateSpan( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.cbDateSet, ref this.dateStart, ref this.dateEnd );
            }
            this.txtPAFAmt.Text = GetPAFAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.PafMin );
            this.txtRenkoAmt.Text = GetRenkoAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.RenkoMin );
            this.txtKagiAmt.Text = GetKagiAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.KagiMin );
            this.ListStockFlg = true;
        }
        /// <summary>
        /// 限月コンボボックス選択変更させる
        /// </summary>
        private void cbDataTypeGen_SelectionChangeCommitted( object sender, EventArgs e ) {
            //アラートダイアログ表示
            if( !this.parentForm().ConnectCheck() ) {
                this.DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            if( !this.ListStockFlg ) {
                return;
            }
            this.ListStockFlg = false;
            MasterStorage.MstRefcd tmpMstRefcd = (MasterStorage.MstRefcd)this.ListStock.SelectedItem;
            if( ListStock.Items.Count != 0 ) {
                // Passes the same selected item as tmpMstRefcd, cast again.
                StockSelectFrm.SetDateSpan( (MasterStorage.MstRefcd)this.ListStock.SelectedItem, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.cbDateSet, ref this.dateStart, ref this.dateEnd );
            }
            this.txtPAFAmt.Text = GetPAFAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.PafMin );
            this.txtRenkoAmt.Text = GetRenkoAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.RenkoMin );
            this.txtKagiAmt.Text = GetKagiAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.KagiMin );
            this.ListStockFlg = true;
        }

        /// <summary>
        /// 限月コンボボックス編集後にデータ期間を設定する
        /// </summary>
        private void cbDataTypeGen_Leave( object sender, EventArgs e ) {
            //アラートダイアログ表示
            if( !this.parentForm().ConnectCheck() ) {
                this.DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            // This handler does not return early on the flag; it only lowers it, so a selection
            // handler that runs during the refresh skips its own work.
            this.ListStockFlg = false;
            MasterStorage.MstRefcd tmpMstRefcd = (MasterStorage.MstRefcd)this.ListStock.SelectedItem;
            if( ListStock.Items.Count != 0 ) {
                // The month combo has no DropDownStyle set, so it stays editable; this path takes
                // the raw SelectedValue and the stock code after the user types a month, instead
                // of the SetDateSpan overload used elsewhere.
                StockSelectFrm.SetDateSpanOut( ((MasterStorage.MstRefcd)this.ListStock.SelectedItem).refcd, cbDataTypeGen.SelectedValue, ref this.dateStart, ref this.dateEnd );
            }
            this.txtPAFAmt.Text = GetPAFAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.PafMin );
            this.txtRenkoAmt.Text = GetRenkoAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.RenkoMin );
            this.txtKagiAmt.Text = GetKagiAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.KagiMin );
            this.ListStockFlg = true;
        }
        /// <summary>
        /// データ期間チェックボックスイベント
        /// </summary>
        private void cbDateSet_CheckedChanged( object sender, EventArgs e ) {
            // Only cbDateSet is wired to this handler, so the cast always sees a CheckBox; the two
            // pickers follow its checked state.
            CheckBox clickedCheck = (CheckBox)sender;
            this.dateStart.Enabled = clickedCheck.Checked;
            this.dateEnd.Enabled = clickedCheck.Checked;
        }
        /// <summary>
        /// ok押下イベント
        /// </summary>
        private void btnOk_Click( object sender, EventArgs e ) {
            //アラートダイアログ表示
            if( !this.parentForm().ConnectCheck() ) {
                // A failed connection check closes the dialog as cancelled, and no selection is
                // sent to the owner.
                this.DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            //エラーチェック
            if( !ValidateCheck() ) {
                // Validation reports its own message; returning keeps the dialog open so the user
                // can correct the input.
                return;
            }

            //アラートDLSの情報をフォームへ送る
            StockSelectFrm.SendTextDLS( this.infoList );

            // 選択情報をメンバに設定
            Master.StockSelectInfo info = StockSelectFrm.ReturnStockInfo( ((Master.KeyValue<string, string>)this.StockType.SelectedItem).Key, (MasterStorage.MstRefcd)this.ListStock.SelectedItem,
                                                                            this.cbDataTypeGen, this.dateStart.Value, this.dateEnd.Value, this.cbDateSet.Checked );
            // 再描画判定を行う
            var flag = false;
            // A redraw is flagged only when a previous selection exists and its stock code
            // differs. For example old Refcd "A" and new "B" give true, while an empty list or the
            // same code gives false.
            if( this.infoList.Count != 0 && !this.infoList[0].Refcd.Equals( info.Refcd ) ) {
                flag = true;
            }
            // A fresh list means the list passed into the constructor is not changed; the field
            // now holds exactly one entry.
            this.infoList = new List<Master.StockSelectInfo>();
            // Only the active style's options are stored. P&F uses three slots (frame, amount,
            // minimum), Renko and Kagi use two, and new-value bars use one.
            if( rbNonTimePAFAmt.Checked ) {
                info.DispStyle = rbNonTimePAFAmt.Name;
                info.Option1 = txtPAFAmtFrame.Text;
                info.Option2 = txtPAFAmt.Text;
                // The format drops trailing zeros and keeps up to nine decimals: 0.50m becomes
                // "0.5" and 10m becomes "10", which the constructor reads back with
                // Convert.ToDecimal.
                info.Option3 = PafMin.ToString( "#0.#########" );
            } else if( rbNonTimeShin.Checked ) {
                info.DispStyle = rbNonTimeShin.Name;
                info.Option1 = txtShinCount.Text;
            } else if( rbNonTimeRenko.Checked ) {
                info.DispStyle = rbNonTimeRenko.Name;
                info.Option1 = txtRenkoAmt.Text;
                info.Option2 = RenkoMin.ToString( "#0.#########" );
            } else if( rbNonTimeKagi.Checked ) {
                info.DispStyle = rbNonTimeKagi.Name;
                info.Option1 = txtKagiAmt.Text;
                info.Option2 = KagiMin.ToString( "#0.#########" );
            }
            infoList.Add( info );

            // 親フォームへ設定銘柄を通知する
            if( Owner != null ) {
                // Owners of any other type receive only the DialogResult, not the selection.
                if( Owner is ChartFrm cf ) {
                    cf.SetStockDialog( this.infoList, flag );
                }
            }
            // Callers using ShowDialog read this OK result; the list itself is also available
            // through the public infoList field.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// キャンセルボタンクリック時にフォームを閉じて処理を中断する
        /// </summary>
        private void btnCancel_Click( object sender, EventArgs e ) {
            // This mirrors the designer's CancelButton and DialogResult settings, so Esc and the
            // button both end as Cancel.
            this.DialogResult = DialogResult.Cancel;
            Close();
        }
        /// <summary>
        /// 初期設定に戻すボタンクリック時に設定値を戻す
        /// </summary>
        private void btnInit_Click( object sender, EventArgs e ) {
            // Resets every style's inputs, not just the active one, and switches back to P&F,
            // which is also the designer's default selection.
            MasterStorage.MstRefcd tmpMstRefcd = (MasterStorage.MstRefcd)this.ListStock.SelectedItem;
            this.rbNonTimePAFAmt.Checked = true;
            // The constant "3" matches the designer's initial text, so a reset shows the same
            // value as a freshly opened dialog.
            this.txtPAFAmtFrame.Text = PAFAMT_FRAME;
            // Recomputing the defaults also resets PafMin, RenkoMin and KagiMin through their ref
            // arguments, discarding any minimum restored from saved settings.
            this.txtPAFAmt.Text = GetPAFAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.PafMin );
            this.txtShinCount.Text = SHIN_COUNT;
            this.txtRenkoAmt.Text = GetRenkoAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.RenkoMin );
            this.txtKagiAmt.Text = GetKagiAmtInit( tmpMstRefcd, this.cbDataTypeGen.SelectedValue.ToString(), this.Chttyp, ref this.KagiMin );
        }
        /// <summary>
        /// 非時系列チャートの表示形式変更時に表示を切り替える
        /// </summary>
        private void rbNonTime_CheckedChanged( object sender, EventArgs e ) {
            // All four states are recalculated from scratch each time. Switching styles fires this
            // once for the button losing its check and once for the one gaining it, and both runs
            // give the same result.
            this.txtPAFAmtFrame.Enabled = rbNonTimePAFAmt.Checked;
            this.txtPAFAmt.Enabled = rbNonTimePAFAmt.Checked;
            this.txtShinCount.Enabled = rbNonTimeShin.Checked;
            this.txtRenkoAmt.Enabled = rbNonTimeRenko.Checked;
            this.txtKagiAmt.Enabled = rbNonTimeKagi.Checked;
        }
        /// <summary>
        /// バリデーションチェック
        /// </summary>
        private bool ValidateCheck() {
            // The checks run in order and stop at the first failure, so only one message is shown
            // per OK press.
            if( !ChkReq( this.ListStock, "照会データ区分" ) ) {
                return false;
            }
            if( !ChkReq( this.StockType, "銘柄" ) ) {
                return false;
            }
            if( !ChkReq( this.cbDataTypeGen, "限月" ) ) {
                return false;
            }
            //表示小数点、最小変動幅より単位数を求める
            MasterStorage.MstRefcd tmpMstRefcd = (MasterStorage.MstRefcd)this.ListStock.SelectedItem;
            // The unit comes from the stock's display decimals and minimum move, and ChkDecimal
            // below uses it to test the entered amounts.
            decimal TransUnit = GetTransUnit( tmpMstRefcd.dispdecp, tmpMstRefcd.minmove );

            if( rbNonTimePAFAmt.Checked ) {
                //Ｐ＆Ｆ転換枠チェック
                if( !ChkReqNumMin( this.txtPAFAmtFrame, "Ｐ＆Ｆ(額)転換枠", rbNonTimePAFAmt.Checked, startNum: 1 ) ) {
                    return false;
                }
                //Ｐ＆Ｆ転換額チェック
                if( !ChkReqDblMin( this.txtPAFAmt, "Ｐ＆Ｆ(額)転換額", rbNonTimePAFAmt.Checked, startNum: PafMin ) ) {
                    return false;
                }
                if( !ChkDecimal( this.txtPAFAmt, "Ｐ＆Ｆ(額)転換額", TransUnit ) ) {
                    return false;
                }
            } else if( rbNonTimeShin.Checked ) {
                //新値足本数チェック
                if( !ChkReqNumMin( this.txtShinCount, "新値足本数", rbNonTimeShin.Checked, startNum: 1 ) ) {
                    return false;
                }
            } else if( rbNonTimeRenko.Checked ) {
                //練行足転換幅チェック
                if( !ChkReqDblMin( this.txtRenkoAmt, "練行足転換幅", rbNonTimeRenko.Checked, startNum: RenkoMin ) ) {
                    return false;
                }
                if( !ChkDecimal( this.txtRenkoAmt, "練行足転換幅", TransUnit ) ) {
                    return false;
                }
            } else if( rbNonTimeKagi.Checked ) {
                //カギ足転換幅
                if( !ChkReqDblMin( this.txtKagiAmt, "カギ足転換幅", rbNonTimeKagi.Checked, startNum: KagiMin ) ) {
                    return false;
                }
                if( !ChkDecimal( this.txtKagiAmt, "カギ足転換幅", TransUnit ) ) {
                    return false;
                }
            }

            // 日付
            if( !ChkReq( this.dateEnd, "開始日付" ) ) {
                return false;
            }
            if( !ChkReq( this.dateStart, "終了日付" ) ) {
                return false;
            }
            // The end date is checked against the start date's value. The trailing true is passed
            // through to ChkDateMaxMin, whose handling of equal dates is not shown.
            if( !ChkDateMaxMin( this.dateEnd, this.dateStart.Value, "終了日付", "開始日付", true ) ) {
                return false;
            }
            //限月妥当性
            if( !ChkDlvmMst( cbDataTypeGen, this.ListStock.SelectedValue.ToString() ) ) {
                return false;
            }
            return true;
        }
    }
}
