/*
 * Drives a modal stock-selection dialog: a category combo filters the master reference list, the
 * chosen reference fills a delivery-month combo, and that month sets a default date range fetched
 * from the data server. Constructors and event handlers run the same chain of Init,
 * StockTypeChange, Dlvminfo and SetDateSpan, each step reading the selection left by the one
 * before it. ListStockFlg guards that chain so the DataSource and selection changes it makes do
 * not re-enter the handlers. Most handlers first check the connection through the parent form and
 * close the dialog with Cancel if it fails. On OK the selection is packed into a StockSelectInfo,
 * stored as the only entry of infoList and handed to an owning ChartFrm. The static helpers take
 * the controls as parameters, so other forms can drive their own controls with them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading.Tasks;


namespace zenlezo
{
    public partial class StockSelectFrm : EpForm
    {
		/// <summary>
		/// Holds the caller's current selection on entry; on OK it is replaced by a new one-element
		/// list holding the new selection, which the caller can read after the dialog closes.
		/// </summary>
		public List<Master.StockSelectInfo> infoList = new List<Master.StockSelectInfo>();

		/// <summary>
		/// Static, so it is shared by every instance; SetDateSpan blocks on it until the server
		/// answers.
		/// </summary>
		private static Task<bool> DataReqTask;
		/// <summary>
		/// False while a refresh chain is running; handlers return early while it is false, so
		/// changes made by the chain do not start a second, nested refresh.
		/// </summary>
		private bool ListStockFlg = true;
		/// <summary>
		/// Index of the category combo when its list was opened, compared in DropDownClosed.
		/// </summary>
		private int selIdx;
		/// <summary>
		/// Set once SelectionChangeCommitted has refreshed the list, so DropDownClosed does not
		/// repeat the same refresh.
		/// </summary>
		private bool compFlg;
		/// <summary>
		/// Chart type passed to SetDateSpan; "D" unless the three-argument constructor supplies
		/// another.
		/// </summary>
		private string Chttyp = "D"; 

		// 親フォームを取得（存在しなければnull）
		public static mdiParent parentForm(Form form){
			// When the owner is a ChartFrm, the MDI parent is one level further up, so the chart's
			// MdiParent is returned; any other owner is cast to mdiParent directly.
			if( form != null && form.Owner != null ){
				ChartFrm tform;
				tform = form.Owner as ChartFrm;
				if(tform != null){
					return (mdiParent)((ChartFrm)form.Owner).MdiParent;
				}
				return (mdiParent)form.Owner;
			}
			return (mdiParent)form.MdiParent;
		}

		public StockSelectFrm()
		{
			InitializeComponent();
			// 欧文フォント（Mono のカレンダーは CJK フォントでは日付を描かない）
			dateStart.CalendarFont = dateEnd.CalendarFont = new System.Drawing.Font("Tahoma", 8F);
		}

		/// <summary>
		/// Fills the dialog with defaults (first category, first matching reference) for an owner
		/// with no prior selection; ListStockFlg stays false so events raised by the bindings are
		/// ignored.
		/// </summary>
		public StockSelectFrm(Form form) : this() {
			Owner = form;
			ListStockFlg = false;
			Init(ref StockType, null);
			ListStock = StockTypeChange(StockType,ListStock,ref cbDataTypeGen,null);
			// With no chart references in the category, OK is disabled, because the later steps
			// need a selected list item.
			if(ListStock.Items.Count == 0){
				btnOk.Enabled = false;
			}
			Dlvminfo(StockType, ListStock, ref cbDataTypeGen,null);
			// SetDateSpan casts SelectedItem, so it is skipped when the list is empty.
			if(ListStock.Items.Count != 0){
				SetDateSpan((MasterStorage.MstRefcd)ListStock.SelectedItem,cbDataTypeGen.SelectedValue.ToString(),Chttyp,ref cbDateSet,ref dateStart,ref dateEnd,null);
			}
			ListStockFlg = true;
		}

		/// <summary>
		/// Restores a previous selection from infoList[0], so the list must hold at least one
		/// entry; its category, reference, month and, when Span is set, its saved dates are
		/// reapplied.
		/// </summary>
		public StockSelectFrm(Form form, List<Master.StockSelectInfo> infoList, string chttyp) : this() {
			Owner = form;
			ListStockFlg = false;
			Chttyp = chttyp;
			this.infoList = infoList;
			Init(ref StockType, infoList[0]);
			ListStock = StockTypeChange(StockType, ListStock, ref cbDataTypeGen, infoList[0]);
			if (ListStock.Items.Count == 0) {
				btnOk.Enabled = false;
			} else {
				btnOk.Enabled = true;
			}
			Dlvminfo(StockType, ListStock, ref cbDataTypeGen, infoList[0]);
			if(ListStock.Items.Count != 0){
				SetDateSpan((MasterStorage.MstRefcd)ListStock.SelectedItem, cbDataTypeGen.SelectedValue.ToString(), Chttyp, ref cbDateSet, ref dateStart, ref dateEnd, infoList[0]);
			}
			ListStockFlg = true;
		}

        private void StockType_SelectionChangeCommitted(object sender, EventArgs e)
        {
			if (!parentForm(this).ConnectCheck(false)){
				DialogResult = DialogResult.Cancel;
				Close();
				return;
			}

			// Connection is checked first; the guard then drops calls that come from the chain's
			// own control updates.
			if(ListStockFlg == false) return;
			ListStockFlg = false;

			ListStock = StockTypeChange(StockType, ListStock, ref cbDataTypeGen, null);
			if(ListStock.Items.Count == 0){
				btnOk.Enabled = false;
			} else {
				btnOk.Enabled = true;
			}
			Dlvminfo(StockType, ListStock, ref cbDataTypeGen, null);
			if(ListStock.Items.Count != 0){
				SetDateSpan((MasterStorage.MstRefcd)ListStock.SelectedItem,cbDataTypeGen.SelectedValue.ToString(),Chttyp,ref cbDateSet,ref dateStart,ref dateEnd,null);
			}
			ListStockFlg = true;

			// Tells DropDownClosed that this change has already been handled.
			compFlg = true;
        }

		//キー操作による選択を処理する
		private void StockType_DropDown(object sender, EventArgs e)
		{
			if (!parentForm(this).ConnectCheck(false))
			{
				DialogResult = DialogResult.Cancel;
				Close();
				return;
			}

			// Saved so DropDownClosed can tell whether the chosen item changed while the list was
			// open.
			selIdx = ((ComboBox)sender).SelectedIndex;
			compFlg = false;
		}


		//キー操作による選択を処理する
		private void StockType_DropDownClosed(object sender, EventArgs e)
		{
			// Cancel here means a connection check has already closed the dialog.
			if (DialogResult == DialogResult.Cancel) return;
			// For example, opened at index 0 and closed on index 2 with no commit: 0 differs from
			// 2 and compFlg is false, so the refresh runs; if a commit already ran, compFlg is
			// true and nothing repeats.
			if ((selIdx == ((ComboBox)sender).SelectedIndex) || (compFlg == true)) return;

			if (!parentForm(this).ConnectCheck(false))
			{
				DialogResult = DialogResult.Cancel;
				Close();
				return;
			}
			StockType_SelectionChangeCommitted(sender, e);
		}

		/// <summary>
		/// A new reference refreshes the month list and the date range but leaves the category
		/// alone.
		/// </summary>
		private void ListStock_SelectedIndexChanged(object sender, EventArgs e)
        {
			if (!parentForm(this).ConnectCheck(false)){
				DialogResult = DialogResult.Cancel;
				Close();
				return;
			}
			if(ListStockFlg == false) return;
			ListStockFlg = false;

			Dlvminfo(StockType, ListStock, ref cbDataTypeGen,null);
			if(ListStock.Items.Count != 0){
				SetDateSpan((MasterStorage.MstRefcd)ListStock.SelectedItem,cbDataTypeGen.SelectedValue.ToString(),Chttyp,ref cbDateSet,ref dateStart,ref dateEnd,null);
			}
			ListStockFlg = true;
		}

		/// <summary>
		/// A new month only changes the date range, since the reference and its month list stay the
		/// same.
		/// </summary>
		private void CbDataTypeGen_SelectionChangeCommitted(object sender, EventArgs e)
        {
			if (!parentForm(this).ConnectCheck(false)){
				DialogResult = DialogResult.Cancel;
				Close();
				return;
			}
			if(ListStockFlg == false) return;
			ListStockFlg = false;
			if(ListStock.Items.Count != 0){
				SetDateSpan((MasterStorage.MstRefcd)ListStock.SelectedItem,
							cbDataTypeGen.SelectedValue.ToString(),
							Chttyp,
							ref cbDateSet,
							ref dateStart,
							ref dateEnd,
							null);
			}
			ListStockFlg = true;
		}

		private void CbDataTypeGen_Leave(object sender, EventArgs e){
			if(ListStock.Items.Count != 0){
				// Passes the selected reference code and the month combo's raw SelectedValue,
				// which is null when a month was typed rather than picked.
				SetDateSpanOut(((MasterStorage.MstRefcd)ListStock.SelectedItem).refcd,cbDataTypeGen.SelectedValue,ref dateStart,ref dateEnd);
			}
		}

        private void CbDateSet_CheckedChanged(object sender, EventArgs e)
        {
			CheckBox chk = (CheckBox)sender;
			// The pickers keep their values while disabled; ReturnStockInfo still reads them and
			// records the checkbox state as Span.
			dateStart.Enabled = chk.Checked;
			dateEnd.Enabled = chk.Checked;
		}

		private void ListStock_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// A double-click goes through the same connection check and validation as the OK
			// button.
			BtnOk_Click(null, null);
		}

		private void BtnOk_Click(object sender, EventArgs e)
        {
			if (!parentForm(this).ConnectCheck(false)){
				DialogResult = DialogResult.Cancel;
				Close();
				return;
			}
			if (!ValidateCheck() ){
				return;
			}
			// サーバにデータ要求（リアルタイムチャートで表示する銘柄のみ）
			SendTextDLS(infoList);
			Master.StockSelectInfo stockInfo =  ReturnStockInfo(((Master.KeyValue<string, string>)StockType.SelectedItem).Key,
											  (MasterStorage.MstRefcd)ListStock.SelectedItem,
											  cbDataTypeGen, dateStart.Value,
											  dateEnd.Value,
											  cbDateSet.Checked);
			stockInfo.DispStyle = "candle";
			// リセットフラグ(銘柄切り替え)
			bool resetFlg = false;
			// 現在の選択がなし以外
			if (infoList.Count != 0 && !infoList[0].Refcd.Equals(stockInfo.Refcd))
            {
				resetFlg = true;
			}
			infoList = new List<Master.StockSelectInfo> { stockInfo };

			// 親がチャートフォーム
			if(Owner != null && Owner.Name == "ChartFrm")
            {
				// チャートフォームがわに選択情報を渡す
				((ChartFrm)Owner).SetStockDialog(infoList,resetFlg);
            }

			DialogResult = DialogResult.OK;
			Close();
		}

        private void BtnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private bool ValidateCheck(){
			// Each check stops validation at the first failure, so the user sees one message at a
			// time.
			if (!Commons.ChkReq(ListStock, "照会データ区分")){
				return false;
			}

			if (!Commons.ChkReq(StockType, "銘柄")){
				return false;
			}

			if (!Commons.ChkReq(cbDataTypeGen, "限月")){
				return false;
			}
			if (!Commons.ChkReq(dateEnd, "開始日付")){
				return false;
			}

			if (!Commons.ChkReq(dateStart, "終了日付")){
				return false;
			}

			// Compares the end picker against the start date value.
			if (!Commons.ChkDateMaxMin(dateEnd, dateStart.Value, "終了日付", "開始日付", true)){
				return false;
			}

			// ListStock.SelectedValue is the reference code, because StockTypeChange sets
			// ValueMember to "refcd".
			if (!Commons.ChkDlvmMst(cbDataTypeGen,ListStock.SelectedValue.ToString())){
				return false;
			}

			return true;
		}

		// システムバインド系
		public static void Init( ref ComboBox stockType, Master.StockSelectInfo info = null)
		{
			// Binds Master.RefType as key/value pairs, then restores info.RefType or falls back to
			// the first category.
			stockType.ValueMember    = "Key";
			stockType.DisplayMember  = "Value";
			stockType.DataSource     = Master.RefType;
			if (info != null){
				stockType.SelectedValue = info.RefType;
			}
            else
            {
				stockType.SelectedIndex = 0;
			}
		}

		public static ListBox StockTypeChange( ComboBox stockType, ListBox listStock, ref ComboBox dataTypeGen, Master.StockSelectInfo info = null, bool is4print = false)
		{
			Master.KeyValue<string, string> sel = (Master.KeyValue<string, string>)stockType.SelectedItem;
			// DataSource is cleared before ValueMember and DisplayMember are set; on the early
			// return below the list is left empty and the month combo's Enabled state is
			// unchanged.
			listStock.DataSource = null;
			listStock.ValueMember    = "refcd";
			listStock.DisplayMember  = "refshort";
			List<MasterStorage.MstRefcd> refList = null;
			if (!is4print)
			{
				// Keeps references whose reftyp, as a string, equals the category key and that
				// have chtday set; the print variant also requires prtchart.
				refList = Program.masterStorage.GetRefMst().FindAll(x => x.reftyp.ToString() == sel.Key && x.chtday == true);
			}
			else
			{
				refList = Program.masterStorage.GetRefMst().FindAll(x => x.reftyp.ToString() == sel.Key && x.chtday == true && x.prtchart == true);
			}
			if (sel == null || sel.Key == null || refList == null || refList.Count == 0)return listStock;

			// Only categories "1" and "2" allow choosing a delivery month.
			if( sel.Key == "1" || sel.Key == "2" ){
				dataTypeGen.Enabled = true;
			}else{
				dataTypeGen.Enabled = false;
			}
			listStock.DataSource = refList;
			if (info != null){
				listStock.SelectedValue = info.Refcd;
			}else{
				listStock.SelectedIndex = 0;
			}
			// Returns the same ListBox instance it was given, now rebound.
			return listStock;

		}

		/// <summary>
		/// Builds the month list from the months OpenDlvm reports as open today for the selected
		/// reference. Spot references list only those months and lock the combo; categories other
		/// than "1" and "2" get DlvmNonList; with no open months DlvmList alone is used; otherwise
		/// the open months are appended after DlvmList. Each value is the raw dlvm code;
		/// isLimitType swaps the formatted month label for an ordinal, so two open months become
		/// "1番限" and "2番限".
		/// </summary>
		public static void Dlvminfo( ComboBox stockType, ListBox listStock, ref ComboBox dataTypeGen, Master.StockSelectInfo info = null,bool isLimitType = false)
		{
			// Cleared before the empty-list return, so an empty reference list leaves the combo
			// with no items.
			dataTypeGen.DataSource = null;
			dataTypeGen.ValueMember    = "Key";
			dataTypeGen.DisplayMember  = "Value";
			if (listStock.Items.Count == 0){
				return;
			}

			MasterStorage m = Program.masterStorage;
			List<MasterStorage.MstDlvm> mstDlvm = m.OpenDlvm(((MasterStorage.MstRefcd)listStock.SelectedItem).refcd, DateTime.Now.ToString("yyyyMMdd"), true);
			
			if( ((Master.KeyValue<string, string>)stockType.SelectedItem).Key == "1" || ((Master.KeyValue<string, string>)stockType.SelectedItem).Key == "2" ){
				dataTypeGen.Enabled = true;
			}else{
				dataTypeGen.Enabled = false;
			}


			if(((MasterStorage.MstRefcd)listStock.SelectedItem).tcmspot){
				List<Master.KeyValue<string, string>> spotList = new List<Master.KeyValue<string, string>>();
				int n = 0;
				foreach (var item in mstDlvm)
				{
					n++;
					if (!isLimitType)
					{
						spotList.Add(new Master.KeyValue<string, string>(item.dlvm, Commons.DlvmFormatYYYYMM("　", item.dlvm)));
					}
					else
					{
						spotList.Add(new Master.KeyValue<string, string>(item.dlvm, string.Format("　", n)));
					}
				}
				dataTypeGen.DataSource = spotList;
				if (info != null)
				{
					dataTypeGen.SelectedValue = info.DeliveryMonth;
				}
				// When info's month is not among the open months, the first item is selected.
				if (dataTypeGen.SelectedIndex == -1 && dataTypeGen.Items.Count > 0)
				{
					dataTypeGen.SelectedIndex = 0;
				}
				dataTypeGen.Enabled = false;
				return;
			}

			if( dataTypeGen.Enabled == false){
				// A new list built from the master list is bound, so the combo does not bind
				// Master.DlvmNonList itself.
				dataTypeGen.DataSource = new List<Master.KeyValue<string, string>>(Master.DlvmNonList);
				dataTypeGen.SelectedIndex = 0;
				dataTypeGen.Enabled = false;
				return;
			}

			if(mstDlvm.Count == 0){
				dataTypeGen.DataSource = new List<Master.KeyValue<string, string>>(Master.DlvmList);
				dataTypeGen.SelectedIndex = 0;
				return;
			}

			if(mstDlvm.Count != 0){
				List<Master.KeyValue<string, string>> dlvmInfo = 
					new List<Master.KeyValue<string, string>>(Master.DlvmList);
				int n = 0;
				foreach (var item in mstDlvm)
				{
					n++;
					if (!isLimitType)
					{
						dlvmInfo.Add(new Master.KeyValue<string, string>(item.dlvm, Commons.DlvmFormatYYYYMM("{0}/{1}", item.dlvm)));
					}
					else
                    {
						dlvmInfo.Add(new Master.KeyValue<string, string>(item.dlvm, string.Format("{0}番限",n)));

					}
				}
				dataTypeGen.DataSource = dlvmInfo;
				if (info != null){
					dataTypeGen.SelectedValue = info.DeliveryMonth;
				}
				// A saved month that is no longer open falls back to index 0, which is a DlvmList
				// entry.
				if (dataTypeGen.SelectedIndex == -1){
					dataTypeGen.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Runs the main overload, then for non-spot references with an enabled combo and open
		/// months rebuilds the list with labels chosen by labeltype: 0 and unknown values use the
		/// formatted month, 1 the ordinal alone, 2 the ordinal plus the code, as in
		/// "2番限(&lt;code&gt;)".
		/// </summary>
		public static void Dlvminfo(ComboBox stockType, ListBox listStock, ref ComboBox dataTypeGen, Master.StockSelectInfo info,int labeltype)
		{
			Dlvminfo(stockType, listStock, ref dataTypeGen, info, false);
			if (listStock.Items.Count == 0) return;
			List<MasterStorage.MstDlvm> mstDlvm = Program.masterStorage.OpenDlvm(((MasterStorage.MstRefcd)listStock.SelectedItem).refcd, DateTime.Now.ToString("yyyyMMdd"), true);
			if (((MasterStorage.MstRefcd)listStock.SelectedItem).tcmspot == false && dataTypeGen.Enabled == true && mstDlvm.Count > 0)
			{
				List<Master.KeyValue<string, string>> dlvmInfo = new List<Master.KeyValue<string, string>>(Master.DlvmList);
				int n = 0;
				foreach (var item in mstDlvm)
				{
					n++;
					if (labeltype == 0)
					{
						dlvmInfo.Add(new Master.KeyValue<string, string>(item.dlvm, Commons.DlvmFormatYYYYMM("{0}/{1}", item.dlvm)));
					}
					else if(labeltype == 1)
					{
						dlvmInfo.Add(new Master.KeyValue<string, string>(item.dlvm, string.Format("{0}番限", n)));
					}
					else if (labeltype == 2)
					{
						dlvmInfo.Add(new Master.KeyValue<string, string>(item.dlvm, string.Format("{0}番限({1})", n, item.dlvm)));
					}
					else
					{
						dlvmInfo.Add(new Master.KeyValue<string, string>(item.dlvm, Commons.DlvmFormatYYYYMM("{0}/{1}", item.dlvm)));
					}
				}
				dataTypeGen.DataSource = dlvmInfo;
			}
		}


		public static void SetDateSpan(MasterStorage.MstRefcd mstRef, string dataTypeGen, string chttyp, ref CheckBox cbDateSet, ref DateTimePicker dateTimeStart, ref DateTimePicker dateTimeEnd, Master.StockSelectInfo info = null)
		{

			// A saved selection with Span set restores its range and ticks the box without asking
			// the server.
			if (info != null && info.Span)
			{
				cbDateSet.Checked = true;
				dateTimeStart.Value = info.Start;
				dateTimeEnd.Value = info.End;
				return;
			}
			string mth = Commons.GetHistDlvm(mstRef.refcd, dataTypeGen, mstRef.tngrefcd);
			// Types "P" and "Q" request the same server data as "H".
			if (chttyp == "P" || chttyp == "Q") chttyp = "H";
			DataReqTask = Task.Run(() => Program.dataStorage.requestChartMinMaxDate(mstRef.refcd, mth, chttyp));
			cbDateSet.Checked = false;
			// The request runs on a pool thread but is awaited synchronously, so the UI is blocked
			// until it completes; on failure the pickers keep their old values while the box is
			// still cleared.
			DataReqTask.Wait();
			if (!DataReqTask.Result) return;

			DataStorage.MIN_MAX_DATE req = new DataStorage.MIN_MAX_DATE();
			// Results are cached under reference code + month + chart type; a missing key leaves
			// an empty MIN_MAX_DATE, which falls into the branch below.
			if (Program.dataStorage.dicChartDate.ContainsKey(mstRef.refcd + mth + chttyp))
			{
				req = Program.dataStorage.dicChartDate[mstRef.refcd + mth + chttyp];
			}

			DateTime tdate = DateTime.Now.Date;    //ﾃﾞﾌｫﾙﾄ設定用の今日
			DateTime mdate;
			if (string.IsNullOrEmpty(mstRef.tdate))
			{
				mdate = tdate;
			}
			else
			{
				mdate = Commons.StrToDateTime(mstRef.tdate);
			}

			// Without a server range, the span runs from the earlier to the later of today and the
			// reference's tdate; with one, it starts at min_date and ends at the later of max_date
			// and tdate.
			if (string.IsNullOrEmpty(req.max_date) || string.IsNullOrEmpty(req.min_date))
			{
				if (tdate > mdate)
				{
					dateTimeStart.Value = mdate;
					dateTimeEnd.Value = tdate;
				}
				else
				{
					dateTimeStart.Value = tdate;
					dateTimeEnd.Value = mdate;
				}
			}
			else
			{
				dateTimeStart.Value = Commons.StrToDateTime(req.min_date);
				if (Commons.StrToDateTime(req.max_date) > mdate)
				{
					dateTimeEnd.Value = Commons.StrToDateTime(req.max_date);
				}
				else
				{
					dateTimeEnd.Value = mdate;
				}
			}

			// For a specific month, the start becomes that month's first trade date, replacing the
			// server's min date.
			if( dataTypeGen != Commons.DLVM_TUNAGI ){
				var all = Program.masterStorage.OpenDlvm(mstRef.refcd, DateTime.Now.ToString("yyyyMMdd"), true);
				// 開いている限月に無い（限月のない銘柄の 000000、入力した納会限月）ときはサーバーの開始日のまま
				var open = all.Find(x => x.dlvm == dataTypeGen.ToString());
				if (open.firsttrade != null) dateTimeStart.Value = Commons.StrToDateTime(open.firsttrade);
			}

		}

        public static void SetDateSpanOut(string refcd, object dataTypeGen , ref DateTimePicker dateTimeStart, ref DateTimePicker dateTimeEnd)
        {
		}

		/// <summary>
		/// リアルタイムチャートで表示する銘柄のみDLS要求を行う
		/// </summary>
		/// <param name="infoList">リアルチャートで表示する銘柄</param>
		public static void SendTextDLS(List<Master.StockSelectInfo> infoList)
		{
			// 表示銘柄がない
			if (infoList == null || infoList.Count == 0) return;
			List<CommManage.SYMBOLS> symList = new List<CommManage.SYMBOLS>();
			// 要求データ銘柄を抽出
			for (int i = 0; i < infoList.Count; i++)
			{
				// Only entries whose ReqSymbol has reqFlg set are requested, and only their
				// reference code and month are copied.
				if (infoList[i].ReqSymbol.reqFlg)
				{
					CommManage.SYMBOLS temp = new CommManage.SYMBOLS();
					temp.refcd = infoList[i].ReqSymbol.refcd;
					temp.dlvm = infoList[i].ReqSymbol.dlvm;
					symList.Add(temp);
				}
			}
			// 要求データあり
			if (symList.Count > 0) Program.commManage.SendText("DLS", symList);
		}

		public static Master.StockSelectInfo ReturnStockInfo( string stockType,
																MasterStorage.MstRefcd listStock,
																ComboBox dataTypeGen, 
																DateTime dateStart, 
																DateTime dateEnd,
																bool dateSet)
		{

			Master.StockSelectInfo info = new Master.StockSelectInfo
			{
				RefType = stockType,
				Refcd = listStock.refcd,
				TngRefcd = listStock.tngrefcd,
				TblTyp = listStock.tbltyp,
				Datadisp = listStock.datadisp
			};
			if ((Master.KeyValue<string, string>)dataTypeGen.SelectedItem == null)
			{
				// SelectedItem is null when the month was typed; the text with slashes removed
				// becomes the month code, so "YYYY/MM" gives "YYYYMM".
				info.DeliveryMonth = dataTypeGen.Text.Replace("/","");
			}
			else
            {
				info.DeliveryMonth = ((Master.KeyValue<string, string>)dataTypeGen.SelectedItem).Key;
			}
			info.Caption = Commons.GetCaption(info.DeliveryMonth, listStock, false, false);
			info.Start = dateStart;
			info.End = dateEnd;
			// Span tells SetDateSpan, when this info is passed back in, to reuse Start and End
			// instead of querying the server.
			info.Span = dateSet;
			return info;
		}

		//ｺﾝﾊﾟｲﾙ警告対策
		protected override void Dispose(bool disposing)
		{
			// Releases the designer's component container before the base form cleanup.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
