namespace zenlezo
{
    partial class OperationBlockForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.picLoadingImage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picLoadingImage)).BeginInit();
            this.SuspendLayout();
            // 
            // picLoadingImage
            // 
            this.picLoadingImage.BackColor = System.Drawing.Color.Transparent;
            this.picLoadingImage.Image = global::zenlezo.Properties.Resources.loading;
            this.picLoadingImage.Location = new System.Drawing.Point(301, 134);
            this.picLoadingImage.Name = "picLoadingImage";
            this.picLoadingImage.Size = new System.Drawing.Size(101, 98);
            this.picLoadingImage.TabIndex = 0;
            this.picLoadingImage.TabStop = false;
            // 
            // OperationBlockForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.ControlBox = false;
            this.Controls.Add(this.picLoadingImage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "OperationBlockForm";
            this.Opacity = 0.5D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.picLoadingImage)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox picLoadingImage;
    }
}
