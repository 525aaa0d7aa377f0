namespace zenlezo
{
    partial class mdiParent
    {
        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// このメソッドはデザイナーのサポートに必要です。
        /// メソッドの内容をコード エディターで変更してはいけません。
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(zenlezo.mdiParent));
            this.cmsWorkSpace = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tspMainToolbar32 = new System.Windows.Forms.ToolStrip();
            this.tlsPrint32 = new System.Windows.Forms.ToolStripButton();
            this.tlsPrintPreview32 = new System.Windows.Forms.ToolStripButton();
            this.tlsSeparator01 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsRegistPrint32 = new System.Windows.Forms.ToolStripButton();
            this.tlsSeparator02 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsCopy32 = new System.Windows.Forms.ToolStripButton();
            this.tlsSeparator03 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsFontSetting32 = new System.Windows.Forms.ToolStripButton();
            this.tlsFontBig32 = new System.Windows.Forms.ToolStripButton();
            this.tlsFontSmall32 = new System.Windows.Forms.ToolStripButton();
            this.tlsSeparator04 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsCalendar32 = new System.Windows.Forms.ToolStripButton();
            this.tlsPrevDay32 = new System.Windows.Forms.ToolStripButton();
            this.tlsNextDay32 = new System.Windows.Forms.ToolStripButton();
            this.tlsNewest32 = new System.Windows.Forms.ToolStripButton();
            this.tlsSeparator05 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsArrowUp32 = new System.Windows.Forms.ToolStripButton();
            this.tlsArrowDown32 = new System.Windows.Forms.ToolStripButton();
            this.tlsArrowLeft32 = new System.Windows.Forms.ToolStripButton();
            this.tlsArrowRight32 = new System.Windows.Forms.ToolStripButton();
            this.tlsSeparator06 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsFourPrice32 = new System.Windows.Forms.ToolStripButton();
            this.tlsSaya32 = new System.Windows.Forms.ToolStripButton();
            this.tlsVolume32 = new System.Windows.Forms.ToolStripButton();
            this.tlsOpenInterest32 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsChart32 = new System.Windows.Forms.ToolStripButton();
            this.tlsNonTimeSeriese32 = new System.Windows.Forms.ToolStripButton();
            this.tlsSayaChart32 = new System.Windows.Forms.ToolStripButton();
            this.tlsSeparator07 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsSetting32 = new System.Windows.Forms.ToolStripButton();
            this.tspMainToolbar16 = new System.Windows.Forms.ToolStrip();
            this.tlsPrint16 = new System.Windows.Forms.ToolStripButton();
            this.tlsPrintPreview16 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsRegistPrint16 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsCopy16 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsFontSetting16 = new System.Windows.Forms.ToolStripButton();
            this.tlsFontBig16 = new System.Windows.Forms.ToolStripButton();
            this.tlsFontSmall16 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsCalendar16 = new System.Windows.Forms.ToolStripButton();
            this.tlsPrevDay16 = new System.Windows.Forms.ToolStripButton();
            this.tlsNextDay16 = new System.Windows.Forms.ToolStripButton();
            this.tlsNewest16 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsArrowUp16 = new System.Windows.Forms.ToolStripButton();
            this.tlsArrowDown16 = new System.Windows.Forms.ToolStripButton();
            this.tlsArrowLeft16 = new System.Windows.Forms.ToolStripButton();
            this.tlsArrowRight16 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsFourPrice16 = new System.Windows.Forms.ToolStripButton();
            this.tlsSaya16 = new System.Windows.Forms.ToolStripButton();
            this.tlsVolume16 = new System.Windows.Forms.ToolStripButton();
            this.tlsOpenInterest16 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsChart16 = new System.Windows.Forms.ToolStripButton();
            this.tlsNonTimeSeriese16 = new System.Windows.Forms.ToolStripButton();
            this.tlsSayaChart16 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.tlsSetting16 = new System.Windows.Forms.ToolStripButton();
            this.pnlWsBase = new System.Windows.Forms.Panel();
            this.lblMessage = new System.Windows.Forms.Label();
            this.lblSymbolCount = new System.Windows.Forms.Label();
            this.tabWorkSpace = new TabControlEx(this);
            this.tspMainToolbar32.SuspendLayout();
            this.tspMainToolbar16.SuspendLayout();
            this.pnlWsBase.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmsWorkSpace
            // 
            this.cmsWorkSpace.Name = "cmsWorkSpace";
            this.cmsWorkSpace.Size = new System.Drawing.Size(61, 4);
            this.cmsWorkSpace.Opening += new System.ComponentModel.CancelEventHandler(this.cmsWorkSpace_Opening);
            // 
            // tspMainToolbar32
            // 
            this.tspMainToolbar32.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tspMainToolbar32.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.tspMainToolbar32.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsPrint32,
            this.tlsPrintPreview32,
            this.tlsSeparator01,
            this.tlsRegistPrint32,
            this.tlsSeparator02,
            this.tlsCopy32,
            this.tlsSeparator03,
            this.tlsFontSetting32,
            this.tlsFontBig32,
            this.tlsFontSmall32,
            this.tlsSeparator04,
            this.tlsCalendar32,
            this.tlsPrevDay32,
            this.tlsNextDay32,
            this.tlsNewest32,
            this.tlsSeparator05,
            this.tlsArrowUp32,
            this.tlsArrowDown32,
            this.tlsArrowLeft32,
            this.tlsArrowRight32,
            this.tlsSeparator06,
            this.tlsFourPrice32,
            this.tlsSaya32,
            this.tlsVolume32,
            this.tlsOpenInterest32,
            this.toolStripSeparator8,
            this.tlsChart32,
            this.tlsNonTimeSeriese32,
            this.tlsSayaChart32,
            this.tlsSeparator07,
            this.tlsSetting32});
            this.tspMainToolbar32.Location = new System.Drawing.Point(0, 0);
            this.tspMainToolbar32.Name = "tspMainToolbar32";
            this.tspMainToolbar32.Size = new System.Drawing.Size(1211, 39);
            this.tspMainToolbar32.TabIndex = 5;
            // 
            // tlsPrint32
            // 
            this.tlsPrint32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsPrint32.Image = ((System.Drawing.Image)(resources.GetObject("tlsPrint32.Image")));
            this.tlsPrint32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsPrint32.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.tlsPrint32.Name = "tlsPrint32";
            this.tlsPrint32.Size = new System.Drawing.Size(36, 36);
            this.tlsPrint32.Text = "印刷";
            this.tlsPrint32.ToolTipText = "印刷";
            // 
            // tlsPrintPreview32
            // 
            this.tlsPrintPreview32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsPrintPreview32.Image = ((System.Drawing.Image)(resources.GetObject("tlsPrintPreview32.Image")));
            this.tlsPrintPreview32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsPrintPreview32.Name = "tlsPrintPreview32";
            this.tlsPrintPreview32.Size = new System.Drawing.Size(36, 36);
            this.tlsPrintPreview32.Text = "印刷プレビュー";
            this.tlsPrintPreview32.ToolTipText = "印刷プレビュー";
            // 
            // tlsSeparator01
            // 
            this.tlsSeparator01.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.tlsSeparator01.Name = "tlsSeparator01";
            this.tlsSeparator01.Size = new System.Drawing.Size(6, 39);
            // 
            // tlsRegistPrint32
            // 
            this.tlsRegistPrint32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsRegistPrint32.Image = ((System.Drawing.Image)(resources.GetObject("tlsRegistPrint32.Image")));
            this.tlsRegistPrint32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsRegistPrint32.Name = "tlsRegistPrint32";
            this.tlsRegistPrint32.Size = new System.Drawing.Size(36, 36);
            this.tlsRegistPrint32.Text = "登録印刷";
            this.tlsRegistPrint32.ToolTipText = "登録印刷";
            // 
            // tlsSeparator02
            // 
            this.tlsSeparator02.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.tlsSeparator02.Name = "tlsSeparator02";
            this.tlsSeparator02.Size = new System.Drawing.Size(6, 39);
            // 
            // tlsCopy32
            // 
            this.tlsCopy32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsCopy32.Image = ((System.Drawing.Image)(resources.GetObject("tlsCopy32.Image")));
            this.tlsCopy32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsCopy32.Name = "tlsCopy32";
            this.tlsCopy32.Size = new System.Drawing.Size(36, 36);
            this.tlsCopy32.Text = "コピー";
            this.tlsCopy32.ToolTipText = "コピー";
            // 
            // tlsSeparator03
            // 
            this.tlsSeparator03.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.tlsSeparator03.Name = "tlsSeparator03";
            this.tlsSeparator03.Size = new System.Drawing.Size(6, 39);
            // 
            // tlsFontSetting32
            // 
            this.tlsFontSetting32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsFontSetting32.Image = ((System.Drawing.Image)(resources.GetObject("tlsFontSetting32.Image")));
            this.tlsFontSetting32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsFontSetting32.Name = "tlsFontSetting32";
            this.tlsFontSetting32.Size = new System.Drawing.Size(36, 36);
            this.tlsFontSetting32.Text = "フォント設定";
            this.tlsFontSetting32.ToolTipText = "フォント設定";
            // 
            // tlsFontBig32
            // 
            this.tlsFontBig32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsFontBig32.Image = ((System.Drawing.Image)(resources.GetObject("tlsFontBig32.Image")));
            this.tlsFontBig32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsFontBig32.Name = "tlsFontBig32";
            this.tlsFontBig32.Size = new System.Drawing.Size(36, 36);
            this.tlsFontBig32.Text = "フォント大";
            this.tlsFontBig32.ToolTipText = "フォント大";
            // 
            // tlsFontSmall32
            // 
            this.tlsFontSmall32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsFontSmall32.Image = ((System.Drawing.Image)(resources.GetObject("tlsFontSmall32.Image")));
            this.tlsFontSmall32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsFontSmall32.Name = "tlsFontSmall32";
            this.tlsFontSmall32.Size = new System.Drawing.Size(36, 36);
            this.tlsFontSmall32.Text = "フォント小";
            this.tlsFontSmall32.ToolTipText = "フォント小";
            // 
            // tlsSeparator04
            // 
            this.tlsSeparator04.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.tlsSeparator04.Name = "tlsSeparator04";
            this.tlsSeparator04.Size = new System.Drawing.Size(6, 39);
            // 
            // tlsCalendar32
            // 
            this.tlsCalendar32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsCalendar32.Image = ((System.Drawing.Image)(resources.GetObject("tlsCalendar32.Image")));
            this.tlsCalendar32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsCalendar32.Name = "tlsCalendar32";
            this.tlsCalendar32.Size = new System.Drawing.Size(36, 36);
            this.tlsCalendar32.Text = "カレンダー";
            this.tlsCalendar32.ToolTipText = "カレンダー";
            // 
            // tlsPrevDay32
            // 
            this.tlsPrevDay32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsPrevDay32.Image = ((System.Drawing.Image)(resources.GetObject("tlsPrevDay32.Image")));
            this.tlsPrevDay32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsPrevDay32.Name = "tlsPrevDay32";
            this.tlsPrevDay32.Size = new System.Drawing.Size(36, 36);
            this.tlsPrevDay32.Text = "前日";
            this.tlsPrevDay32.ToolTipText = "前日";
            // 
            // tlsNextDay32
            // 
            this.tlsNextDay32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsNextDay32.Image = ((System.Drawing.Image)(resources.GetObject("tlsNextDay32.Image")));
            this.tlsNextDay32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsNextDay32.Name = "tlsNextDay32";
            this.tlsNextDay32.Size = new System.Drawing.Size(36, 36);
            this.tlsNextDay32.Text = "翌日";
            this.tlsNextDay32.ToolTipText = "翌日";
            // 
            // tlsNewest32
            // 
            this.tlsNewest32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsNewest32.Image = ((System.Drawing.Image)(resources.GetObject("tlsNewest32.Image")));
            this.tlsNewest32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsNewest32.Name = "tlsNewest32";
            this.tlsNewest32.Size = new System.Drawing.Size(36, 36);
            this.tlsNewest32.Text = "最新";
            this.tlsNewest32.ToolTipText = "最新";
            // 
            // tlsSeparator05
            // 
            this.tlsSeparator05.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.tlsSeparator05.Name = "tlsSeparator05";
            this.tlsSeparator05.Size = new System.Drawing.Size(6, 39);
            // 
            // tlsArrowUp32
            // 
            this.tlsArrowUp32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsArrowUp32.Image = ((System.Drawing.Image)(resources.GetObject("tlsArrowUp32.Image")));
            this.tlsArrowUp32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsArrowUp32.Name = "tlsArrowUp32";
            this.tlsArrowUp32.Size = new System.Drawing.Size(36, 36);
            this.tlsArrowUp32.Text = "同一取引所他銘柄前";
            this.tlsArrowUp32.ToolTipText = "同一取引所他銘柄前";
            // 
            // tlsArrowDown32
            // 
            this.tlsArrowDown32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsArrowDown32.Image = ((System.Drawing.Image)(resources.GetObject("tlsArrowDown32.Image")));
            this.tlsArrowDown32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsArrowDown32.Name = "tlsArrowDown32";
            this.tlsArrowDown32.Size = new System.Drawing.Size(36, 36);
            this.tlsArrowDown32.Text = "同一取引所他銘柄次";
            this.tlsArrowDown32.ToolTipText = "同一取引所他銘柄次";
            // 
            // tlsArrowLeft32
            // 
            this.tlsArrowLeft32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsArrowLeft32.Image = ((System.Drawing.Image)(resources.GetObject("tlsArrowLeft32.Image")));
            this.tlsArrowLeft32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsArrowLeft32.Name = "tlsArrowLeft32";
            this.tlsArrowLeft32.Size = new System.Drawing.Size(36, 36);
            this.tlsArrowLeft32.Text = "他取引所同一銘柄前";
            this.tlsArrowLeft32.ToolTipText = "他取引所同一銘柄前";
            // 
            // tlsArrowRight32
            // 
            this.tlsArrowRight32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsArrowRight32.Image = ((System.Drawing.Image)(resources.GetObject("tlsArrowRight32.Image")));
            this.tlsArrowRight32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsArrowRight32.Name = "tlsArrowRight32";
            this.tlsArrowRight32.Size = new System.Drawing.Size(36, 36);
            this.tlsArrowRight32.Text = "他取引所同一銘柄次";
            this.tlsArrowRight32.ToolTipText = "他取引所同一銘柄次";
            // 
            // tlsSeparator06
            // 
            this.tlsSeparator06.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.tlsSeparator06.Name = "tlsSeparator06";
            this.tlsSeparator06.Size = new System.Drawing.Size(6, 39);
            // 
            // tlsFourPrice32
            // 
            this.tlsFourPrice32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsFourPrice32.Image = ((System.Drawing.Image)(resources.GetObject("tlsFourPrice32.Image")));
            this.tlsFourPrice32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsFourPrice32.Name = "tlsFourPrice32";
            this.tlsFourPrice32.Size = new System.Drawing.Size(36, 36);
            this.tlsFourPrice32.Text = "４本値";
            this.tlsFourPrice32.ToolTipText = "４本値";
            // 
            // tlsSaya32
            // 
            this.tlsSaya32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsSaya32.Image = ((System.Drawing.Image)(resources.GetObject("tlsSaya32.Image")));
            this.tlsSaya32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsSaya32.Name = "tlsSaya32";
            this.tlsSaya32.Size = new System.Drawing.Size(36, 36);
            this.tlsSaya32.Text = "サヤ";
            this.tlsSaya32.ToolTipText = "サヤ";
            // 
            // tlsVolume32
            // 
            this.tlsVolume32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsVolume32.Image = ((System.Drawing.Image)(resources.GetObject("tlsVolume32.Image")));
            this.tlsVolume32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsVolume32.Name = "tlsVolume32";
            this.tlsVolume32.Size = new System.Drawing.Size(36, 36);
            this.tlsVolume32.Text = "出来高";
            this.tlsVolume32.ToolTipText = "出来高";
            // 
            // tlsOpenInterest32
            // 
            this.tlsOpenInterest32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsOpenInterest32.Image = ((System.Drawing.Image)(resources.GetObject("tlsOpenInterest32.Image")));
            this.tlsOpenInterest32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsOpenInterest32.Name = "tlsOpenInterest32";
            this.tlsOpenInterest32.Size = new System.Drawing.Size(36, 36);
            this.tlsOpenInterest32.Text = "取組高";
            this.tlsOpenInterest32.ToolTipText = "取組高";
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 39);
            // 
            // tlsChart32
            // 
            this.tlsChart32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsChart32.Image = ((System.Drawing.Image)(resources.GetObject("tlsChart32.Image")));
            this.tlsChart32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsChart32.Name = "tlsChart32";
            this.tlsChart32.Size = new System.Drawing.Size(36, 36);
            this.tlsChart32.Text = "チャート";
            // 
            // tlsNonTimeSeriese32
            // 
            this.tlsNonTimeSeriese32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsNonTimeSeriese32.Image = ((System.Drawing.Image)(resources.GetObject("tlsNonTimeSeriese32.Image")));
            this.tlsNonTimeSeriese32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsNonTimeSeriese32.Name = "tlsNonTimeSeriese32";
            this.tlsNonTimeSeriese32.Size = new System.Drawing.Size(36, 36);
            this.tlsNonTimeSeriese32.Text = "非時系列";
            // 
            // tlsSayaChart32
            // 
            this.tlsSayaChart32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsSayaChart32.Image = ((System.Drawing.Image)(resources.GetObject("tlsSayaChart32.Image")));
            this.tlsSayaChart32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsSayaChart32.Name = "tlsSayaChart32";
            this.tlsSayaChart32.Size = new System.Drawing.Size(36, 36);
            this.tlsSayaChart32.Text = "サヤチャート";
            // 
            // tlsSeparator07
            // 
            this.tlsSeparator07.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.tlsSeparator07.Name = "tlsSeparator07";
            this.tlsSeparator07.Size = new System.Drawing.Size(6, 39);
            this.tlsSeparator07.Visible = false;
            // 
            // tlsSetting32
            // 
            this.tlsSetting32.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsSetting32.Image = ((System.Drawing.Image)(resources.GetObject("tlsSetting32.Image")));
            this.tlsSetting32.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsSetting32.Name = "tlsSetting32";
            this.tlsSetting32.Size = new System.Drawing.Size(36, 36);
            this.tlsSetting32.Text = "カスタマイズボタン設定";
            this.tlsSetting32.ToolTipText = "カスタマイズボタン設定";
            this.tlsSetting32.Visible = false;
            // 
            // tspMainToolbar16
            // 
            this.tspMainToolbar16.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tspMainToolbar16.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlsPrint16,
            this.tlsPrintPreview16,
            this.toolStripSeparator1,
            this.tlsRegistPrint16,
            this.toolStripSeparator2,
            this.tlsCopy16,
            this.toolStripSeparator3,
            this.tlsFontSetting16,
            this.tlsFontBig16,
            this.tlsFontSmall16,
            this.toolStripSeparator4,
            this.tlsCalendar16,
            this.tlsPrevDay16,
            this.tlsNextDay16,
            this.tlsNewest16,
            this.toolStripSeparator5,
            this.tlsArrowUp16,
            this.tlsArrowDown16,
            this.tlsArrowLeft16,
            this.tlsArrowRight16,
            this.toolStripSeparator6,
            this.tlsFourPrice16,
            this.tlsSaya16,
            this.tlsVolume16,
            this.tlsOpenInterest16,
            this.toolStripSeparator9,
            this.tlsChart16,
            this.tlsNonTimeSeriese16,
            this.tlsSayaChart16,
            this.toolStripSeparator7,
            this.tlsSetting16});
            this.tspMainToolbar16.Location = new System.Drawing.Point(0, 39);
            this.tspMainToolbar16.Name = "tspMainToolbar16";
            this.tspMainToolbar16.Size = new System.Drawing.Size(1211, 25);
            this.tspMainToolbar16.TabIndex = 7;
            // 
            // tlsPrint16
            // 
            this.tlsPrint16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsPrint16.Image = ((System.Drawing.Image)(resources.GetObject("tlsPrint16.Image")));
            this.tlsPrint16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsPrint16.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.tlsPrint16.Name = "tlsPrint16";
            this.tlsPrint16.Size = new System.Drawing.Size(23, 22);
            this.tlsPrint16.Text = "印刷";
            this.tlsPrint16.ToolTipText = "印刷";
            // 
            // tlsPrintPreview16
            // 
            this.tlsPrintPreview16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsPrintPreview16.Image = ((System.Drawing.Image)(resources.GetObject("tlsPrintPreview16.Image")));
            this.tlsPrintPreview16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsPrintPreview16.Name = "tlsPrintPreview16";
            this.tlsPrintPreview16.Size = new System.Drawing.Size(23, 22);
            this.tlsPrintPreview16.Text = "印刷プレビュー";
            this.tlsPrintPreview16.ToolTipText = "印刷プレビュー";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tlsRegistPrint16
            // 
            this.tlsRegistPrint16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsRegistPrint16.Image = ((System.Drawing.Image)(resources.GetObject("tlsRegistPrint16.Image")));
            this.tlsRegistPrint16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsRegistPrint16.Name = "tlsRegistPrint16";
            this.tlsRegistPrint16.Size = new System.Drawing.Size(23, 22);
            this.tlsRegistPrint16.Text = "登録印刷";
            this.tlsRegistPrint16.ToolTipText = "登録印刷";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tlsCopy16
            // 
            this.tlsCopy16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsCopy16.Image = ((System.Drawing.Image)(resources.GetObject("tlsCopy16.Image")));
            this.tlsCopy16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsCopy16.Name = "tlsCopy16";
            this.tlsCopy16.Size = new System.Drawing.Size(23, 22);
            this.tlsCopy16.Text = "コピー";
            this.tlsCopy16.ToolTipText = "コピー";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // tlsFontSetting16
            // 
            this.tlsFontSetting16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsFontSetting16.Image = ((System.Drawing.Image)(resources.GetObject("tlsFontSetting16.Image")));
            this.tlsFontSetting16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsFontSetting16.Name = "tlsFontSetting16";
            this.tlsFontSetting16.Size = new System.Drawing.Size(23, 22);
            this.tlsFontSetting16.Text = "フォント設定";
            this.tlsFontSetting16.ToolTipText = "フォント設定";
            // 
            // tlsFontBig16
            // 
            this.tlsFontBig16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsFontBig16.Image = ((System.Drawing.Image)(resources.GetObject("tlsFontBig16.Image")));
            this.tlsFontBig16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsFontBig16.Name = "tlsFontBig16";
            this.tlsFontBig16.Size = new System.Drawing.Size(23, 22);
            this.tlsFontBig16.Text = "フォント大";
            this.tlsFontBig16.ToolTipText = "フォント大";
            // 
            // tlsFontSmall16
            // 
            this.tlsFontSmall16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsFontSmall16.Image = ((System.Drawing.Image)(resources.GetObject("tlsFontSmall16.Image")));
            this.tlsFontSmall16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsFontSmall16.Name = "tlsFontSmall16";
            this.tlsFontSmall16.Size = new System.Drawing.Size(23, 22);
            this.tlsFontSmall16.Text = "フォント小";
            this.tlsFontSmall16.ToolTipText = "フォント小";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // tlsCalendar16
            // 
            this.tlsCalendar16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsCalendar16.Image = ((System.Drawing.Image)(resources.GetObject("tlsCalendar16.Image")));
            this.tlsCalendar16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsCalendar16.Name = "tlsCalendar16";
            this.tlsCalendar16.Size = new System.Drawing.Size(23, 22);
            this.tlsCalendar16.Text = "カレンダー";
            this.tlsCalendar16.ToolTipText = "カレンダー";
            // 
            // tlsPrevDay16
            // 
            this.tlsPrevDay16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsPrevDay16.Image = ((System.Drawing.Image)(resources.GetObject("tlsPrevDay16.Image")));
            this.tlsPrevDay16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsPrevDay16.Name = "tlsPrevDay16";
            this.tlsPrevDay16.Size = new System.Drawing.Size(23, 22);
            this.tlsPrevDay16.Text = "前日";
            this.tlsPrevDay16.ToolTipText = "前日";
            // 
            // tlsNextDay16
            // 
            this.tlsNextDay16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsNextDay16.Image = ((System.Drawing.Image)(resources.GetObject("tlsNextDay16.Image")));
            this.tlsNextDay16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsNextDay16.Name = "tlsNextDay16";
            this.tlsNextDay16.Size = new System.Drawing.Size(23, 22);
            this.tlsNextDay16.Text = "翌日";
            this.tlsNextDay16.ToolTipText = "翌日";
            // 
            // tlsNewest16
            // 
            this.tlsNewest16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsNewest16.Image = ((System.Drawing.Image)(resources.GetObject("tlsNewest16.Image")));
            this.tlsNewest16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsNewest16.Name = "tlsNewest16";
            this.tlsNewest16.Size = new System.Drawing.Size(23, 22);
            this.tlsNewest16.Text = "最新";
            this.tlsNewest16.ToolTipText = "最新";
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // tlsArrowUp16
            // 
            this.tlsArrowUp16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsArrowUp16.Image = ((System.Drawing.Image)(resources.GetObject("tlsArrowUp16.Image")));
            this.tlsArrowUp16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsArrowUp16.Name = "tlsArrowUp16";
            this.tlsArrowUp16.Size = new System.Drawing.Size(23, 22);
            this.tlsArrowUp16.Text = "同一取引所他銘柄前";
            this.tlsArrowUp16.ToolTipText = "同一取引所他銘柄前";
            // 
            // tlsArrowDown16
            // 
            this.tlsArrowDown16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsArrowDown16.Image = ((System.Drawing.Image)(resources.GetObject("tlsArrowDown16.Image")));
            this.tlsArrowDown16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsArrowDown16.Name = "tlsArrowDown16";
            this.tlsArrowDown16.Size = new System.Drawing.Size(23, 22);
            this.tlsArrowDown16.Text = "同一取引所他銘柄後";
            // 
            // tlsArrowLeft16
            // 
            this.tlsArrowLeft16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsArrowLeft16.Image = ((System.Drawing.Image)(resources.GetObject("tlsArrowLeft16.Image")));
            this.tlsArrowLeft16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsArrowLeft16.Name = "tlsArrowLeft16";
            this.tlsArrowLeft16.Size = new System.Drawing.Size(23, 22);
            this.tlsArrowLeft16.Text = "他取引所同一銘柄前";
            // 
            // tlsArrowRight16
            // 
            this.tlsArrowRight16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsArrowRight16.Image = ((System.Drawing.Image)(resources.GetObject("tlsArrowRight16.Image")));
            this.tlsArrowRight16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsArrowRight16.Name = "tlsArrowRight16";
            this.tlsArrowRight16.Size = new System.Drawing.Size(23, 22);
            this.tlsArrowRight16.Tag = "";
            this.tlsArrowRight16.Text = "他取引所同一銘柄次";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // tlsFourPrice16
            // 
            this.tlsFourPrice16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsFourPrice16.Image = ((System.Drawing.Image)(resources.GetObject("tlsFourPrice16.Image")));
            this.tlsFourPrice16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsFourPrice16.Name = "tlsFourPrice16";
            this.tlsFourPrice16.Size = new System.Drawing.Size(23, 22);
            this.tlsFourPrice16.Text = "４本値";
            // 
            // tlsSaya16
            // 
            this.tlsSaya16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsSaya16.Image = ((System.Drawing.Image)(resources.GetObject("tlsSaya16.Image")));
            this.tlsSaya16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsSaya16.Name = "tlsSaya16";
            this.tlsSaya16.Size = new System.Drawing.Size(23, 22);
            this.tlsSaya16.Text = "サヤ";
            // 
            // tlsVolume16
            // 
            this.tlsVolume16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsVolume16.Image = ((System.Drawing.Image)(resources.GetObject("tlsVolume16.Image")));
            this.tlsVolume16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsVolume16.Name = "tlsVolume16";
            this.tlsVolume16.Size = new System.Drawing.Size(23, 22);
            this.tlsVolume16.Text = "出来高";
            // 
            // tlsOpenInterest16
            // 
            this.tlsOpenInterest16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsOpenInterest16.Image = ((System.Drawing.Image)(resources.GetObject("tlsOpenInterest16.Image")));
            this.tlsOpenInterest16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsOpenInterest16.Name = "tlsOpenInterest16";
            this.tlsOpenInterest16.Size = new System.Drawing.Size(23, 22);
            this.tlsOpenInterest16.Text = "取組高";
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(6, 25);
            // 
            // tlsChart16
            // 
            this.tlsChart16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsChart16.Image = ((System.Drawing.Image)(resources.GetObject("tlsChart16.Image")));
            this.tlsChart16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsChart16.Name = "tlsChart16";
            this.tlsChart16.Size = new System.Drawing.Size(23, 22);
            this.tlsChart16.Text = "チャート";
            // 
            // tlsNonTimeSeriese16
            // 
            this.tlsNonTimeSeriese16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsNonTimeSeriese16.Image = ((System.Drawing.Image)(resources.GetObject("tlsNonTimeSeriese16.Image")));
            this.tlsNonTimeSeriese16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsNonTimeSeriese16.Name = "tlsNonTimeSeriese16";
            this.tlsNonTimeSeriese16.Size = new System.Drawing.Size(23, 22);
            this.tlsNonTimeSeriese16.Text = "非時系列";
            // 
            // tlsSayaChart16
            // 
            this.tlsSayaChart16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsSayaChart16.Image = ((System.Drawing.Image)(resources.GetObject("tlsSayaChart16.Image")));
            this.tlsSayaChart16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsSayaChart16.Name = "tlsSayaChart16";
            this.tlsSayaChart16.Size = new System.Drawing.Size(23, 22);
            this.tlsSayaChart16.Text = "サヤチャート";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            this.toolStripSeparator7.Visible = false;
            // 
            // tlsSetting16
            // 
            this.tlsSetting16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tlsSetting16.Image = ((System.Drawing.Image)(resources.GetObject("tlsSetting16.Image")));
            this.tlsSetting16.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlsSetting16.Name = "tlsSetting16";
            this.tlsSetting16.Size = new System.Drawing.Size(23, 22);
            this.tlsSetting16.Text = "カスタマイズボタン設定";
            this.tlsSetting16.Visible = false;
            // 
            // pnlWsBase
            // 
            this.pnlWsBase.ContextMenuStrip = this.cmsWorkSpace;
            this.pnlWsBase.Controls.Add(this.lblMessage);
            this.pnlWsBase.Controls.Add(this.lblSymbolCount);
            this.pnlWsBase.Controls.Add(this.tabWorkSpace);
            this.pnlWsBase.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlWsBase.Location = new System.Drawing.Point(0, 239);
            this.pnlWsBase.Name = "pnlWsBase";
            this.pnlWsBase.Size = new System.Drawing.Size(1211, 22);
            this.pnlWsBase.TabIndex = 3;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblMessage.ForeColor = System.Drawing.Color.Red;
            this.lblMessage.Location = new System.Drawing.Point(1032, 4);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(89, 12);
            this.lblMessage.TabIndex = 9;
            this.lblMessage.Text = "Message Area";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblSymbolCount
            // 
            this.lblSymbolCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSymbolCount.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSymbolCount.Location = new System.Drawing.Point(1124, 0);
            this.lblSymbolCount.Name = "lblSymbolCount";
            this.lblSymbolCount.Size = new System.Drawing.Size(85, 21);
            this.lblSymbolCount.TabIndex = 1;
            this.lblSymbolCount.Text = "99/99, 999/999";
            this.lblSymbolCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tabWorkSpace
            // 
            this.tabWorkSpace.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabWorkSpace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tabWorkSpace.ContextMenuStrip = this.cmsWorkSpace;
            this.tabWorkSpace.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.tabWorkSpace.Location = new System.Drawing.Point(0, 0);
            this.tabWorkSpace.Margin = new System.Windows.Forms.Padding(0);
            this.tabWorkSpace.Name = "tabWorkSpace";
            this.tabWorkSpace.Padding = new System.Drawing.Point(0, 0);
            this.tabWorkSpace.SelectedIndex = 0;
            this.tabWorkSpace.Size = new System.Drawing.Size(1124, 22);
            this.tabWorkSpace.TabIndex = 0;
            this.tabWorkSpace.SelectedIndexChanged += new System.EventHandler(this.tabWorkSpace_SelectedIndexChanged);
            this.tabWorkSpace.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabWorkSpace_Selecting);
            this.tabWorkSpace.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tabWorkSpace_MouseDoubleClick);
            // 
            // mdiParent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1211, 261);
            this.Controls.Add(this.pnlWsBase);
            this.Controls.Add(this.tspMainToolbar16);
            this.Controls.Add(this.tspMainToolbar32);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.Name = "mdiParent";
            this.Text = "zenlezo+";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.mdiParent_FormClosing);
            this.Load += new System.EventHandler(this.mdiParent_Load);
            this.Move += new System.EventHandler(this.mdiParent_Move);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mdiParent_KeyDown);
            this.Resize += new System.EventHandler(this.mdiParent_Resize);
            this.tspMainToolbar32.ResumeLayout(false);
            this.tspMainToolbar32.PerformLayout();
            this.tspMainToolbar16.ResumeLayout(false);
            this.tspMainToolbar16.PerformLayout();
            this.pnlWsBase.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ContextMenuStrip cmsWorkSpace;
        public System.Windows.Forms.ToolStrip tspMainToolbar32;
        private System.Windows.Forms.ToolStripButton tlsPrint32;
        private System.Windows.Forms.ToolStripButton tlsPrintPreview32;
        private System.Windows.Forms.ToolStripSeparator tlsSeparator01;
        private System.Windows.Forms.ToolStripButton tlsRegistPrint32;
        private System.Windows.Forms.ToolStripSeparator tlsSeparator02;
        private System.Windows.Forms.ToolStripButton tlsCopy32;
        private System.Windows.Forms.ToolStripSeparator tlsSeparator03;
        private System.Windows.Forms.ToolStripButton tlsFontSetting32;
        private System.Windows.Forms.ToolStripButton tlsFontBig32;
        private System.Windows.Forms.ToolStripButton tlsFontSmall32;
        private System.Windows.Forms.ToolStripSeparator tlsSeparator04;
        private System.Windows.Forms.ToolStripButton tlsCalendar32;
        private System.Windows.Forms.ToolStripButton tlsPrevDay32;
        private System.Windows.Forms.ToolStripButton tlsNextDay32;
        private System.Windows.Forms.ToolStripButton tlsNewest32;
        private System.Windows.Forms.ToolStripSeparator tlsSeparator05;
        private System.Windows.Forms.ToolStripButton tlsArrowUp32;
        private System.Windows.Forms.ToolStripButton tlsArrowDown32;
        private System.Windows.Forms.ToolStripButton tlsArrowLeft32;
        private System.Windows.Forms.ToolStripButton tlsArrowRight32;
        private System.Windows.Forms.ToolStripSeparator tlsSeparator06;
        private System.Windows.Forms.ToolStripButton tlsFourPrice32;
        private System.Windows.Forms.ToolStripButton tlsSaya32;
        private System.Windows.Forms.ToolStripButton tlsVolume32;
        private System.Windows.Forms.ToolStripButton tlsOpenInterest32;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton tlsChart32;
        private System.Windows.Forms.ToolStripButton tlsNonTimeSeriese32;
        private System.Windows.Forms.ToolStripButton tlsSayaChart32;
        private System.Windows.Forms.ToolStripSeparator tlsSeparator07;
        private System.Windows.Forms.ToolStripButton tlsSetting32;
        public System.Windows.Forms.ToolStrip tspMainToolbar16;
        private System.Windows.Forms.ToolStripButton tlsPrint16;
        private System.Windows.Forms.ToolStripButton tlsPrintPreview16;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tlsRegistPrint16;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tlsCopy16;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton tlsFontSetting16;
        private System.Windows.Forms.ToolStripButton tlsFontBig16;
        private System.Windows.Forms.ToolStripButton tlsFontSmall16;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton tlsCalendar16;
        private System.Windows.Forms.ToolStripButton tlsPrevDay16;
        private System.Windows.Forms.ToolStripButton tlsNextDay16;
        private System.Windows.Forms.ToolStripButton tlsNewest16;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton tlsArrowUp16;
        private System.Windows.Forms.ToolStripButton tlsArrowDown16;
        private System.Windows.Forms.ToolStripButton tlsArrowLeft16;
        private System.Windows.Forms.ToolStripButton tlsArrowRight16;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton tlsFourPrice16;
        private System.Windows.Forms.ToolStripButton tlsSaya16;
        private System.Windows.Forms.ToolStripButton tlsVolume16;
        private System.Windows.Forms.ToolStripButton tlsOpenInterest16;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripButton tlsChart16;
        private System.Windows.Forms.ToolStripButton tlsNonTimeSeriese16;
        private System.Windows.Forms.ToolStripButton tlsSayaChart16;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton tlsSetting16;
        public System.Windows.Forms.Panel pnlWsBase;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label lblSymbolCount;
        public zenlezo.TabControlEx tabWorkSpace;
    }
}
