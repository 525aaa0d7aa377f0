using System;
using System.Windows.Forms;

namespace zenlezo
{
    partial class WsSelectFrm
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WsSelectFrm));
            this.lbxWorkspace = new System.Windows.Forms.ListBox();
            this.lblWsName = new System.Windows.Forms.Label();
            this.btnAction = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.txtWsName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbxWorkspace
            // 
            this.lbxWorkspace.FormattingEnabled = true;
            this.lbxWorkspace.ItemHeight = 12;
            this.lbxWorkspace.Location = new System.Drawing.Point(14, 24);
            this.lbxWorkspace.Name = "lbxWorkspace";
            this.lbxWorkspace.Size = new System.Drawing.Size(317, 232);
            this.lbxWorkspace.TabIndex = 0;
            this.lbxWorkspace.SelectedIndexChanged += new System.EventHandler(this.lbxWorkspace_SelectedIndexChanged);
            this.lbxWorkspace.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbxWorkspace_MouseDoubleClick);
            // 
            // lblWsName
            // 
            this.lblWsName.AutoSize = true;
            this.lblWsName.Location = new System.Drawing.Point(12, 9);
            this.lblWsName.Name = "lblWsName";
            this.lblWsName.Size = new System.Drawing.Size(94, 12);
            this.lblWsName.TabIndex = 1;
            this.lblWsName.Text = "ワークスペース一覧";
            // 
            // btnAction
            // 
            this.btnAction.Location = new System.Drawing.Point(14, 316);
            this.btnAction.Name = "btnAction";
            this.btnAction.Size = new System.Drawing.Size(101, 30);
            this.btnAction.TabIndex = 1;
            this.btnAction.Text = "開く(&O)";
            this.btnAction.UseVisualStyleBackColor = true;
            this.btnAction.Click += new System.EventHandler(this.btnAction_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(230, 316);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(101, 30);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "ｷｬﾝｾﾙ(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(122, 316);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(101, 30);
            this.btnDelete.TabIndex = 2;
            this.btnDelete.Text = "削除(&D)";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // txtWsName
            // 
            this.txtWsName.Location = new System.Drawing.Point(14, 282);
            this.txtWsName.Name = "txtWsName";
            this.txtWsName.ReadOnly = true;
            this.txtWsName.Size = new System.Drawing.Size(317, 19);
            this.txtWsName.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 267);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 12);
            this.label1.TabIndex = 5;
            this.label1.Text = "ワークスペース名称";
            // 
            // WsSelectFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(346, 359);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtWsName);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnAction);
            this.Controls.Add(this.lblWsName);
            this.Controls.Add(this.lbxWorkspace);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WsSelectFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "サーバーのワークスペースを開く";
            this.Load += new System.EventHandler(this.WsSelectFrm_Load);
            this.Shown += new System.EventHandler(this.WsSelectFrm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListBox lbxWorkspace;
        private System.Windows.Forms.Label lblWsName;
        private System.Windows.Forms.Button btnAction;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.TextBox txtWsName;
        private System.Windows.Forms.Label label1;
    }
}
