/*
 * Declares, for the quote window, the column layouts for its price tables, the item codes those
 * layouts refer to, the context-menu codes, several delegate types and the control setup. Each
 * layout is a static list of TDraw.TypeAlloc entries. An entry holds a header text, an alignment
 * letter, a width and an item code cast from QUOTE_ITEMS, so drawing code can tie each column to a
 * field through that integer. The lists are static, so every QuoteForm instance shares the same
 * objects. InitializeComponent builds the controls and wires their events to handlers defined
 * elsewhere in the partial class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace zenlezo
{
    public partial class QuoteForm : EpForm, QuoteFormIf
    {
        /// <summary>
        /// Values count up from 0, so DLVM is 0, PREV 10, SUMVOL 11, TTS 12 and TTB 13. The
        /// explicit FOREX = 14 is the value it would get anyway, so inserting a member above it
        /// would make TTB equal 14 as well. The tables store these values as int, so renumbering
        /// changes which field each column reads. SUMVOL and FOREX appear in none of the layouts
        /// below.
        /// </summary>
        public enum QUOTE_ITEMS
        {
            DLVM,           //限月
            LATEST,         //最新
            CHG,            //増減
            ASK,            //売気配
            BID,            //買気配
            OPEN,           //始値
            HIGH,           //高値
            LOW,            //安値
            VOL,            //出来高
            SETT,           //帳入値
            PREV,           //前日値
            SUMVOL,         //総出来高
            TTS,            //対顧客電信相場（売）
            TTB,            //対顧客電信相場（買）
            FOREX = 14            //現在値
        }

        /// <summary>
        /// The widest layout, with eleven columns running from DLVM to PREV in enum order. DLVM is
        /// centred ("C") and every other column is right-aligned ("R"). LATEST shares DLVM's width
        /// of 11, and VOL is narrower at 8.
        /// </summary>
        private static List<TDraw.TypeAlloc> QT_Q1 = new List<TDraw.TypeAlloc>() {
            new TDraw.TypeAlloc() { text = "限月",        alignment = "C", width = 11, item = (int)QUOTE_ITEMS.DLVM  }, // 限月
            new TDraw.TypeAlloc() { text = "最新値",          alignment = "R", width = 11, item = (int)QUOTE_ITEMS.LATEST  }, // 最新
            new TDraw.TypeAlloc() { text = "前日比",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.CHG  }, // 増減
            new TDraw.TypeAlloc() { text = "売気配",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.ASK  }, // 売気配
            new TDraw.TypeAlloc() { text = "買気配",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.BID  }, // 買気配
            new TDraw.TypeAlloc() { text = "始値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.OPEN  }, // 始値
            new TDraw.TypeAlloc() { text = "高値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.HIGH  }, // 高値
            new TDraw.TypeAlloc() { text = "安値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.LOW  }, // 安値
            new TDraw.TypeAlloc() { text = "出来高",        alignment = "R", width = 8, item = (int)QUOTE_ITEMS.VOL  }, // 出来高
            new TDraw.TypeAlloc() { text = "帳入値",         alignment = "R", width = 10, item = (int)QUOTE_ITEMS.SETT }, // 帳入値
            new TDraw.TypeAlloc() { text = "前日値",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.PREV  } // 前日値
        };

        /// <summary>
        /// The same columns as QT_Q1 without ASK and BID, which leaves nine columns.
        /// </summary>
        private static List<TDraw.TypeAlloc> QT_Q2 = new List<TDraw.TypeAlloc>() {
            new TDraw.TypeAlloc() { text = "限月",        alignment = "C", width = 11, item = (int)QUOTE_ITEMS.DLVM  }, // 限月
            new TDraw.TypeAlloc() { text = "最新値",          alignment = "R", width = 11, item = (int)QUOTE_ITEMS.LATEST  }, // 最新
            new TDraw.TypeAlloc() { text = "前日比",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.CHG  }, // 増減
            new TDraw.TypeAlloc() { text = "始値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.OPEN  }, // 始値
            new TDraw.TypeAlloc() { text = "高値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.HIGH  }, // 高値
            new TDraw.TypeAlloc() { text = "安値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.LOW  }, // 安値
            new TDraw.TypeAlloc() { text = "出来高",        alignment = "R", width = 8, item = (int)QUOTE_ITEMS.VOL  }, // 出来高
            new TDraw.TypeAlloc() { text = "帳入値",         alignment = "R", width = 10, item = (int)QUOTE_ITEMS.SETT  }, // 帳入値
            new TDraw.TypeAlloc() { text = "前日値",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.PREV  } // 前日値
};

        /// <summary>
        /// QT_Q1 without DLVM and SETT, so this layout starts at LATEST and has nine columns.
        /// </summary>
        private static List<TDraw.TypeAlloc> QT_Q3 = new List<TDraw.TypeAlloc>() {
            new TDraw.TypeAlloc() { text = "最新値",          alignment = "R", width = 11, item = (int)QUOTE_ITEMS.LATEST  }, // 最新
            new TDraw.TypeAlloc() { text = "前日比",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.CHG  }, // 増減
            new TDraw.TypeAlloc() { text = "売気配",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.ASK  }, // 売気配
            new TDraw.TypeAlloc() { text = "買気配",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.BID  }, // 買気配
            new TDraw.TypeAlloc() { text = "始値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.OPEN  }, // 始値
            new TDraw.TypeAlloc() { text = "高値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.HIGH  }, // 高値
            new TDraw.TypeAlloc() { text = "安値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.LOW  }, // 安値
            new TDraw.TypeAlloc() { text = "出来高",        alignment = "R", width = 8, item = (int)QUOTE_ITEMS.VOL  }, // 出来高
            new TDraw.TypeAlloc() { text = "前日値",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.PREV  } // 前日値
        };
        
        /// <summary>
        /// QT_Q3 without VOL, which leaves eight columns.
        /// </summary>
        private static List<TDraw.TypeAlloc> QT_Q4 = new List<TDraw.TypeAlloc>() {
            new TDraw.TypeAlloc() { text = "最新値",          alignment = "R", width = 11, item = (int)QUOTE_ITEMS.LATEST  }, // 最新
            new TDraw.TypeAlloc() { text = "前日比",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.CHG  }, // 増減
            new TDraw.TypeAlloc() { text = "売気配",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.ASK  }, // 売気配
            new TDraw.TypeAlloc() { text = "買気配",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.BID  }, // 買気配
            new TDraw.TypeAlloc() { text = "始値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.OPEN  }, // 始値
            new TDraw.TypeAlloc() { text = "高値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.HIGH  }, // 高値
            new TDraw.TypeAlloc() { text = "安値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.LOW  }, // 安値
            new TDraw.TypeAlloc() { text = "前日値",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.PREV  } // 前日値
        };

        /// <summary>
        /// QT_Q2 without DLVM and SETT, giving seven columns. VOL has width 10 here, while it is 8
        /// in every other layout that includes it.
        /// </summary>
        private static List<TDraw.TypeAlloc> QT_Q5 = new List<TDraw.TypeAlloc>() {
            new TDraw.TypeAlloc() { text = "最新値",          alignment = "R", width = 11, item = (int)QUOTE_ITEMS.LATEST  }, // 最新
            new TDraw.TypeAlloc() { text = "前日比",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.CHG  }, // 増減
            new TDraw.TypeAlloc() { text = "始値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.OPEN  }, // 始値
            new TDraw.TypeAlloc() { text = "高値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.HIGH  }, // 高値
            new TDraw.TypeAlloc() { text = "安値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.LOW  }, // 安値
            new TDraw.TypeAlloc() { text = "出来高", alignment = "R", width = 10, item = (int)QUOTE_ITEMS.VOL  }, // 出来高
            new TDraw.TypeAlloc() { text = "前日値",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.PREV  } // 前日値
        };

        /// <summary>
        /// QT_Q5 without VOL, which makes this the smallest price layout at six columns.
        /// </summary>
        private static List<TDraw.TypeAlloc> QT_Q6 = new List<TDraw.TypeAlloc>()
        {
            new TDraw.TypeAlloc() { text = "最新値",          alignment = "R", width = 11, item = (int)QUOTE_ITEMS.LATEST  }, // 最新
            new TDraw.TypeAlloc() { text = "前日比",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.CHG  }, // 増減
            new TDraw.TypeAlloc() { text = "始値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.OPEN  }, // 始値
            new TDraw.TypeAlloc() { text = "高値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.HIGH  }, // 高値
            new TDraw.TypeAlloc() { text = "安値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.LOW  }, // 安値
            new TDraw.TypeAlloc() { text = "前日値",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.PREV  } // 前日値
        };

        /// <summary>
        /// Holds only the TTS and TTB columns, and their header texts are the member names
        /// themselves. This layout has no DLVM or LATEST column.
        /// </summary>
        private static List<TDraw.TypeAlloc> QT_Q7 = new List<TDraw.TypeAlloc>() {
            new TDraw.TypeAlloc() { text = "TTS",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.TTS},
            new TDraw.TypeAlloc() { text = "TTB",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.TTB}
        };
        /// <summary>
        /// The same nine columns as QT_Q3, except that BID comes before ASK. Only the list order
        /// differs, and each entry's item code is unchanged.
        /// </summary>
        private static List<TDraw.TypeAlloc> QT_G3 = new List<TDraw.TypeAlloc>() {
            new TDraw.TypeAlloc() { text = "最新値",          alignment = "R", width = 11, item = (int)QUOTE_ITEMS.LATEST  }, // 最新
            new TDraw.TypeAlloc() { text = "前日比",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.CHG  }, // 増減
            new TDraw.TypeAlloc() { text = "買気配",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.BID  }, // 買気配
            new TDraw.TypeAlloc() { text = "売気配",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.ASK  }, // 売気配
            new TDraw.TypeAlloc() { text = "始値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.OPEN  }, // 始値
            new TDraw.TypeAlloc() { text = "高値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.HIGH  }, // 高値
            new TDraw.TypeAlloc() { text = "安値",           alignment = "R", width = 10, item = (int)QUOTE_ITEMS.LOW  }, // 安値
            new TDraw.TypeAlloc() { text = "出来高",        alignment = "R", width = 8, item = (int)QUOTE_ITEMS.VOL  }, // 出来高
            new TDraw.TypeAlloc() { text = "前日値",          alignment = "R", width = 10, item = (int)QUOTE_ITEMS.PREV  } // 前日値
        };

        /// <summary>
        /// Sixteen members, numbered 0 to 15 in declaration order. SP01, SP02 and SP03 split the
        /// names into groups: PREV to NEXT, MARKET to BRAND, DLVM to OPENINT, then COPY. Any code
        /// that relies on these ordinals is affected if members are inserted or reordered.
        /// </summary>
        private enum Q_CONTEXT
        {
            PREV,
            LATEST,
            NEXT,
            SP01,
            MARKET,
            CHART,
            VIEW_CHART,
            BRAND,
            SP02,
            DLVM,
            PRICE,
            SAYA_BLOCK,
            VOLUME,
            OPENINT,
            SP03,
            COPY,
        };

        #region デリゲート
        // ビューチャートクローズデリゲート
        private delegate void ViewChartCloseDelegate(Form frm);
        /// <summary>
        /// ResizeDelegate has the same (object, EventArgs) shape as EventHandler, so any
        /// resize-style handler fits it. setTargetDateDelegate, SnapCompleteDelegate and
        /// CreateDlvmMenuDelegate take no arguments.
        /// </summary>
        private delegate void ResizeDelegate(object sender, EventArgs e);
        private delegate void setTargetDateDelegate();
        private delegate void SnapCompleteDelegate();
        private delegate void CreateDlvmMenuDelegate();
        /// <summary>
        /// The optional parameters apply only when the delegate is called directly, as in d(refcd).
        /// Passing arguments as an object array through Control.Invoke needs all four values
        /// supplied.
        /// </summary>
        private delegate void setInitialDelegate(string refcd, string tdate="", bool is4print=false, bool dayChange=false);
        #endregion

        /// <summary>
        /// Creates the five child controls and sets the form's own properties between SuspendLayout
        /// and ResumeLayout(false)/PerformLayout, so layout runs once at the end rather than after
        /// each property. chkExchange, lblTargetDate and lblRefname all start with Visible = false,
        /// and each shows a hand cursor and has a Click or CheckedChanged handler. cmsQuote is
        /// created empty and set as the form's ContextMenuStrip, and its Opening handler runs
        /// before each display. pnlQuote sits at (0,31) with size 621×421, and pnlHeader at
        /// (637,31) with size 123×389; both are anchored on all four sides. pnlHeader is added to
        /// Controls first, which puts it at the top of the z-order.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuoteForm));
            this.chkExchange = new System.Windows.Forms.CheckBox();
            this.lblTargetDate = new System.Windows.Forms.Label();
            this.lblRefname = new System.Windows.Forms.Label();
            this.cmsQuote = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pnlQuote = new DoubleBufferingPanel();
            this.pnlHeader = new DoubleBufferingPanel();
            this.SuspendLayout();
            // 
            // chkExchange
            // 
            this.chkExchange.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chkExchange.AutoSize = true;
            this.chkExchange.Cursor = System.Windows.Forms.Cursors.Hand;
            this.chkExchange.Location = new System.Drawing.Point(81, 7);
            this.chkExchange.Name = "chkExchange";
            this.chkExchange.Size = new System.Drawing.Size(72, 16);
            this.chkExchange.TabIndex = 1;
            this.chkExchange.TabStop = false;
            this.chkExchange.Text = "通貨換算";
            this.chkExchange.UseVisualStyleBackColor = true;
            this.chkExchange.Visible = false;
            this.chkExchange.CheckedChanged += new System.EventHandler(this.chkExchange_CheckedChanged);
            // 
            // lblTargetDate
            // 
            this.lblTargetDate.AutoSize = true;
            this.lblTargetDate.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lblTargetDate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTargetDate.UseCompatibleTextRendering = true;   // Mono: Fixed3D の枠付きラベルは TextRenderer では文字が出ない
            this.lblTargetDate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblTargetDate.Location = new System.Drawing.Point(10, 6);
            this.lblTargetDate.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
            this.lblTargetDate.Name = "lblTargetDate";
            this.lblTargetDate.Size = new System.Drawing.Size(76, 14);
            this.lblTargetDate.TabIndex = 2;
            this.lblTargetDate.Text = "lblTargetDate";
            this.lblTargetDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTargetDate.Visible = false;
            this.lblTargetDate.Click += new System.EventHandler(this.lblTargetDate_Click);
            // 
            // lblRefname
            // 
            this.lblRefname.AutoSize = true;
            this.lblRefname.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblRefname.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblRefname.Location = new System.Drawing.Point(266, 8);
            this.lblRefname.Name = "lblRefname";
            this.lblRefname.Size = new System.Drawing.Size(57, 12);
            this.lblRefname.TabIndex = 3;
            this.lblRefname.Text = "銘柄名称";
            this.lblRefname.UseMnemonic = false;
            this.lblRefname.Visible = false;
            this.lblRefname.Click += new System.EventHandler(this.lblRefname_Click);
            // 
            // cmsQuote
            // 
            this.cmsQuote.Name = "cmsQuote";
            this.cmsQuote.Size = new System.Drawing.Size(61, 4);
            this.cmsQuote.Opening += new System.ComponentModel.CancelEventHandler(this.cmsQuote_Opening);
            // 
            // pnlQuote
            // 
            this.pnlQuote.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlQuote.Location = new System.Drawing.Point(0, 31);
            this.pnlQuote.Name = "pnlQuote";
            this.pnlQuote.Size = new System.Drawing.Size(621, 421);
            this.pnlQuote.TabIndex = 4;
            this.pnlQuote.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pnlQuote_MouseClick);
            this.pnlQuote.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnlQuote_MouseMove);
            this.pnlQuote.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlQuote_Paint);
            // 
            // pnlHeader
            // 
            this.pnlHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlHeader.Location = new System.Drawing.Point(637, 31);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(123, 389);
            this.pnlHeader.TabIndex = 5;
            this.pnlHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlHeader_Paint);
            // 
            // QuoteForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.ContextMenuStrip = this.cmsQuote;
            this.Controls.Add(this.pnlHeader);
            this.Controls.Add(this.pnlQuote);
            this.Controls.Add(this.lblRefname);
            this.Controls.Add(this.chkExchange);
            this.Controls.Add(this.lblTargetDate);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "QuoteForm";
            this.Text = "QuoteForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.QuoteForm_FormClosed);
            this.Resize += new System.EventHandler(this.QuoteForm_Resize);
            this.ResizeBegin += new System.EventHandler(this.QuoteForm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.QuoteForm_ResizeEnd);
            this.Move += new System.EventHandler(this.QuoteForm_Move);
            this.Shown += new System.EventHandler(this.QuoteForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
