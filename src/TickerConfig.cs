/*
 * Defines master records for brands and delivery months, display items for brand prices and news
 * headlines, and a Ticker that keeps an ordered, optionally bounded list of those items and picks
 * which one to show next. Items raise PropertyChanged when a shown value changes, and they take
 * their text color from a TickerConfig through SetColor. Ticker.AddItem numbers each item with a
 * rising Seq and colors it. NextItem then walks that Seq forward or backward, wrapping at the
 * ends. NextBehavior cycles direction and speed and re-anchors CurrentSeq from the labels on the
 * panel. TickerConfig holds colors, master lists and user-level checks read from
 * Program.masterStorage.
 */
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System;
using System.Data;
using System.Collections;

namespace zenlezo
{
	/// <summary>
	/// Plain code/name/parent record; TickerConfig.CategoryMst stores instances of this type
	/// directly.
	/// </summary>
	public class TickerMstBase
	{
		public string Code { get; set; }
		public string Name { get; set; }
		public string ParentCode { get; set; }
	}

	public class TickerBrandMst : TickerMstBase
	{
		/// <summary>
		/// RefCode, BrandName and CategoryCode are aliases over Code, Name and ParentCode, so
		/// writing either name changes the same value.
		/// </summary>
		public string RefCode {
			get { return this.Code; }
			set { this.Code = value; }
		}
		public virtual string BrandName {
			get { return this.Name; }
			set { this.Name = value; }
		}
		public string CategoryCode {
			get { return this.ParentCode; }
			set { this.ParentCode = value; }
		}
		public virtual char DecimalCode { get; set; }
		public int Pips { get; set; }
		public char TblType { get; set; }
		public string DispType { get; set; }
		public bool TcmSpot { get; set; }
		public TickerBrandMst()
		{
		}
		public TickerBrandMst(TickerBrandMst obj)
		{
			this.CopyValue(obj);
		}
		/// <summary>
		/// Copies through the alias and virtual properties, so a subclass override of BrandName or
		/// DecimalCode takes part in the copy.
		/// </summary>
		public void CopyValue(TickerBrandMst obj)
		{
			this.RefCode = obj.RefCode;
			this.BrandName = obj.BrandName;
			this.CategoryCode = obj.CategoryCode;
			this.DecimalCode = obj.DecimalCode;
			this.Pips = obj.Pips;
			this.TblType = obj.TblType;
			this.DispType = obj.DispType;
			this.TcmSpot = obj.TcmSpot;
		}
	}

	public class TickerDlvmMst : TickerMstBase
	{
		public int DlvmNum { get; set; }
		public string FirstTrade { get; set; }
	}

	public class DisplayItem
	{
		private DateTime? _reportDate = null;
		private DateTime? _reportTime = null;
		private Color _textColor;
		/// <summary>
		/// Stays -1 until Ticker.AddItem assigns a positive sequence number.
		/// </summary>
		public int Seq { get; set; } = -1;
		public virtual bool Available { get; } = true;
		public DateTime? ReportDate {
			get { return this._reportDate; }
			set {
				// The equality check keeps an unchanged value from raising a notification. Date
				// and time both report "Text" because subclasses format them into Text.
				if (value == this._reportDate) {
					return;
				}
				this._reportDate = value;
				this.NotifyPropertyChanged("Text");
			}
		}
		public DateTime? ReportTime {
			get { return this._reportTime; }
			set {
				if (value == this._reportTime) {
					return;
				}
				this._reportTime = value;
				this.NotifyPropertyChanged("Text");
			}
		}
		public virtual string Text { get { return ""; } }
		public Color TextColor {
			get { return this._textColor; }
			set {
				if (value == this._textColor) {
					return;
				}
				this._textColor = value;
				this.NotifyPropertyChanged("TextColor");
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises the event only when at least one handler is attached.
		/// </summary>
		protected void NotifyPropertyChanged(string propertyName = "")
		{
			if (this.PropertyChanged != null) {
				this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		public virtual void SetColor(TickerConfig tc)
		{
		}
	}

	public class BrandItem : DisplayItem
	{
		/// <summary>
		/// Int32.MaxValue, although stored in a long, is the sentinel for a price not yet received.
		/// </summary>
		private long _price = Int32.MaxValue;
		private long _prevPrice = Int32.MaxValue;
		public TickerBrand Brand { get; set; }
		public bool Waiting { get; set; } = true;
		public long Price {
			get { return this._price; }
			set {
				if (value == this._price) {
					return;
				}
				this._price = value;
				this.NotifyPropertyChanged("Text");
			}
		}
		public long PrevPrice {
			get { return this._prevPrice; }
			set {
				if (value == this._prevPrice) {
					return;
				}
				this._prevPrice = value;
				this.NotifyPropertyChanged("Text");
			}
		}
		public long Diff {
			get {
				// If either price is still the sentinel, the sentinel is returned. Otherwise the
				// change is the difference, e.g. 10050 - 10000 = 50.
				if (this.Price == Int32.MaxValue || this.PrevPrice == Int32.MaxValue) {
					return Int32.MaxValue;
				}
				return this.Price - this.PrevPrice;
			}
		}
		public override bool Available {
			get {
				// Items start Waiting, so a new BrandItem is skipped by Ticker.NextItem until
				// Waiting is cleared.
				if (this.Waiting || this.Brand.InvalidDlvm)
					return false;
				return true;
			}
		}
		public override string Text {
			get {
				// With a known change the text has four parts (name, price, change, time); without
				// one the change is left out. A missing price prints "----" and a missing time
				// prints "---".
				if (this.Diff != Int32.MaxValue) {
					return String.Format("{0} {1} {2} ({3})",
						Brand.DispName,
						this.Price != Int32.MaxValue ? Commons.EditPrice(this.Brand.RefCode, Commons.PTYPE.PRICE, this.Brand.DecimalCode, this.Price) : "----",
						Commons.EditPrice(this.Brand.RefCode, Commons.PTYPE.CHG, this.Brand.DecimalCode, this.Diff),
						this.ReportTime.HasValue ? this.ReportTime.Value.ToString("HH:mm:ss") : "---");
				} else {
					return String.Format("{0} {1} ({2})",
						Brand.DispName,
						this.Price != Int32.MaxValue ? Commons.EditPrice(this.Brand.RefCode, Commons.PTYPE.PRICE, this.Brand.DecimalCode, this.Price) : "----",
						this.ReportTime.HasValue ? this.ReportTime.Value.ToString("HH:mm:ss") : "---");
				}
			}
		}
		public BrandItem(TickerBrand obj)
		{
			// Holds a TickerBrand built from obj through its copy constructor rather than storing
			// obj itself.
			this.Brand = new TickerBrand(obj);
		}
		public override void SetColor(TickerConfig tc)
		{
			// The bounds are inclusive. With AlertValue 100, a price of exactly 100 already takes
			// the upper or lower color. Any other case falls back to the normal color.
			if (this.Brand.AlertType == TickerAlertTypes.Upper && this.Price >= this.Brand.AlertValue) {
				this.TextColor = tc.BrandUpperColor;
				return;
			} else if (this.Brand.AlertType == TickerAlertTypes.Lower && this.Price <= this.Brand.AlertValue) {
				this.TextColor = tc.BrandLowerColor;
				return;
			}
			this.TextColor = tc.BrandNormalColor;
		}
	}

	public class NewsItem : DisplayItem
	{
		public string RefCode { get; set; }
		public string Title { get; set; }
		public override string Text {
			get {
				// A null date or time formats as an empty field. The hour is printed without a
				// leading zero.
				return String.Format("{0:MM/dd} {1:H:mm} {2}",
					this.ReportDate,
					this.ReportTime,
					this.Title);
			}
		}
		public override void SetColor(TickerConfig tc)
		{
			this.TextColor = tc.NewsColor;
		}
	}

	public class Ticker
	{
		/// <summary>
		/// The value of Direction: -1 scrolls left, 1 scrolls right and 0 stops.
		/// </summary>
		public const int DIRECTION_LEFT = -1;
		public const int DIRECTION_RIGHT = 1;
		public const int DIRECTION_STOP = 0;
		private const string BUTTON_LL = "<";
		private const string BUTTON_LH = "<<";
		private const string BUTTON_RL = ">";
		private const string BUTTON_RH = ">>";
		private const string BUTTON_ST = "||";
		/// <summary>
		/// Slow and fast intervals; Interval2 is kept at twice Interval1 in every branch that
		/// changes it.
		/// </summary>
		private const int INTERVAL_L = 36;
		private const int INTERVAL_H = 16;
		private TickerConfig Tc;
		private Panel Tp;
		/// <summary>
		/// Only ever increases, even across ClearItems, so a Seq is not reused.
		/// </summary>
		private int ItemSeq = 0;
		public int Direction { get; private set; } = DIRECTION_LEFT;
		public int Interval1 { get; private set; } = INTERVAL_L;
		public int Interval2 { get; private set; } = INTERVAL_L * 2;
		public int CurrentSeq { get; set; }
		public string ButtonText { get; private set; } = BUTTON_LL;
		public int MinSeq {
			get {
				if (this.ItemList.Count < 1)
					return 0;
				return this.ItemList.Min(e => e.Seq);
			}
		}
		public int ItemCount {
			get {
				return this.ItemList.Count();
			}
		}
		public int MaxCount { get; set; }
		public List<DisplayItem> ItemList = new List<DisplayItem>();

		public Ticker(TickerConfig tc, Panel panel)
		{
			this.Tc = tc;
			this.Tp = panel;
		}
		/// <summary>
		/// Each call moves one step through the cycle: left slow, left fast, right slow, right
		/// fast, stop, then back to left slow. Turning right anchors CurrentSeq at the item of the
		/// leftmost label, and leaving stop anchors it at the rightmost one. This lets scrolling
		/// resume from the visible edge. Going from right fast to stop leaves the intervals at the
		/// fast values.
		/// </summary>
		public void NextBehavior()
		{
			if (this.Direction == DIRECTION_LEFT) {
				if (this.Interval1 == INTERVAL_L) {
					this.Interval1 = INTERVAL_H;
					this.Interval2 = this.Interval1 * 2;
					this.ButtonText = BUTTON_LH;
				} else {
					this.Interval1 = INTERVAL_L;
					this.Interval2 = this.Interval1 * 2;
					this.Direction = DIRECTION_RIGHT;
					this.ButtonText = BUTTON_RL;
					var leftmostItem = this.GetEdgeLabel(DIRECTION_LEFT);
					if (leftmostItem != null)
						this.CurrentSeq = leftmostItem.Item.Seq;
				}
			} else if (this.Direction == DIRECTION_RIGHT) {
				if (this.Interval1 == INTERVAL_L) {
					this.Interval1 = INTERVAL_H;
					this.Interval2 = this.Interval1 * 2;
					this.ButtonText = BUTTON_RH;
				} else {
					this.Direction = DIRECTION_STOP;
					this.ButtonText = BUTTON_ST;
				}
			} else {
				this.Interval1 = INTERVAL_L;
				this.Interval2 = this.Interval1 * 2;
				this.Direction = DIRECTION_LEFT;
				this.ButtonText = BUTTON_LL;
				var rightmostItem = this.GetEdgeLabel(DIRECTION_RIGHT);
				if (rightmostItem != null)
					this.CurrentSeq = rightmostItem.Item.Seq;
			}
		}
		/// <summary>
		/// Casts every panel control to ItemLabel, so the panel may hold only ItemLabels. Returns
		/// null when the panel is empty.
		/// </summary>
		private ItemLabel GetEdgeLabel(int direction)
		{
			IOrderedEnumerable<ItemLabel> wkLabels;
			if (direction == DIRECTION_LEFT)
				wkLabels = this.Tp.Controls.Cast<ItemLabel>().OrderBy(e => e.Left);
			else
				wkLabels = this.Tp.Controls.Cast<ItemLabel>().OrderByDescending(e => e.Left);
			return wkLabels.FirstOrDefault();
		}
		/// <summary>
		/// Scrolling left picks the lowest available Seq above CurrentSeq and wraps to the lowest
		/// available one. For example, with Seqs 3, 4 and 5 and CurrentSeq 5, it returns 3.
		/// Scrolling right mirrors this with the highest Seq below CurrentSeq. If nothing is
		/// available, it falls back to the current item even when that item is unavailable.
		/// </summary>
		public DisplayItem NextItem()
		{
			if (this.ItemList.Count == 0)
				return null;
			if (this.Direction == DIRECTION_STOP)
				return null;
			DisplayItem targetItem = null;
			if (this.Direction == DIRECTION_LEFT) {
				targetItem = this.ItemList.OrderBy(e => e.Seq).FirstOrDefault(e => e.Seq > this.CurrentSeq && e.Available);
				if (targetItem == null) {
					targetItem = this.ItemList.OrderBy(e => e.Seq).FirstOrDefault(e => e.Available);
				}
			} else if (this.Direction == DIRECTION_RIGHT) {
				targetItem = this.ItemList.OrderByDescending(e => e.Seq).FirstOrDefault(e => e.Seq < this.CurrentSeq && e.Available);
				if (targetItem == null) {
					targetItem = this.ItemList.OrderByDescending(e => e.Seq).FirstOrDefault(e => e.Available);
				}
			}
			if (targetItem == null)
				targetItem = this.ItemList.FirstOrDefault(e => e.Seq == this.CurrentSeq);
			if (targetItem == null)
				return null;
			this.CurrentSeq = targetItem.Seq;
			return targetItem;
		}
		public void AddItem(DisplayItem item)
		{
			// A MaxCount of zero or less means unbounded. Otherwise, with MaxCount 3 and three
			// items, the entry at index 0 is dropped before the new one is added.
			if (this.MaxCount > 0 && this.ItemList.Count >= this.MaxCount) {
				this.ItemList.RemoveAt(0);
			}
			// Pre-increment makes the first Seq 1. The color is set from Tc before the item joins
			// the list.
			item.Seq = ++this.ItemSeq;
			item.SetColor(this.Tc);
			this.ItemList.Add(item);
		}
		public void AddItem(IEnumerable<DisplayItem> items)
		{
			foreach (var item in items) {
				this.AddItem(item);
			}
		}
		public void RemoveItem(IEnumerable<DisplayItem> items)
		{
			// Removal matches by reference, since DisplayItem does not override equality.
			this.ItemList.RemoveAll(r => items.Any(s => s == r));
		}
		public void ClearItems()
		{
			this.ItemList.Clear();
			// Clears the panel labels too, so no label keeps showing an item that has been
			// removed.
			this.Tp.Controls.Clear();
		}
		public void SetItemColor()
		{
			this.ItemList.ForEach(item => { item.SetColor(Tc); });
		}
	}

	public class TickerConfig
	{
		public enum NewsTypes
		{
			None,
			News,
			Market
		}
		public Color BgColor { get; set; } = Color.Blue;
		public Color PriceColor { get; set; } = Color.White;
		public Color BrandBgColor { get; set; } = Color.Blue;
		public Color NewsBgColor { get; set; } = Color.Blue;
		public Color BrandNormalColor { get; set; } = Color.White;
		public Color BrandUpperColor { get; set; } = Color.Red;
		public Color BrandLowerColor { get; set; } = Color.Green;
		public Color NewsColor { get; set; } = Color.White;

		public List<BrandItem> BrandItemList = new List<BrandItem>();
		public List<BrandItem> HeadItemList = new List<BrandItem>();
		public List<TickerMstBase> CategoryMst = new List<TickerMstBase>();
		public List<TickerBrandMst> BrandMst = new List<TickerBrandMst>();
		public List<TickerDlvmMst> DlvmMst = new List<TickerDlvmMst>();
		public NewsTypes NewsType { get; set; }

		/// <summary>
		/// Level "AA" counts as CX, FX and SX at once.
		/// </summary>
		public bool IsCx {
			get {
				return Program.masterStorage.userlevel == "CX" || Program.masterStorage.userlevel == "AA";
			}
		}
		public bool IsFx {
			get {
				return Program.masterStorage.userlevel == "FX" || Program.masterStorage.userlevel == "AA";
			}
		}
		public bool IsSx {
			get {
				return Program.masterStorage.userlevel == "SX" || Program.masterStorage.userlevel == "AA";
			}
		}
		public bool IsAa {
			get {
				return Program.masterStorage.userlevel == "AA";
			}
		}
		/// <summary>
		/// True only for level "FX" (not "AA") whose user group is "CJ" or "SW".
		/// </summary>
		public bool IsInternalFx {
			get {
				if (Program.masterStorage.userlevel == "FX") {
					string[] list = new string[] { "CJ", "SW" };
					return list.Any(v => v == Program.masterStorage.mstUsrId.usergroup);
				}
				return false;
			}
		}
	}
}
