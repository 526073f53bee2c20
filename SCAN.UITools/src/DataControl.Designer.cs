namespace SCAN.UITools
{
    partial class DataControl
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                labelText.SizeChanged -= new System.EventHandler(this.labelText_SizeChanged);
                hexTextBox1.ValueChanged -= new System.EventHandler(OnHexTextValueChanged);
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.labelText = new System.Windows.Forms.Label();
            this.hexTextBox1 = new SCAN.UITools.HexTextBox();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.AutoSize = true;
            this.labelText.Location = new System.Drawing.Point(3, 4);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(32, 12);
            this.labelText.TabIndex = 2;
            this.labelText.Text = "Label";
            this.labelText.SizeChanged += new System.EventHandler(this.labelText_SizeChanged);
            // 
            // hexTextBox1
            // 
            this.hexTextBox1.Location = new System.Drawing.Point(41, 1);
            this.hexTextBox1.Name = "hexTextBox1";
            this.hexTextBox1.Size = new System.Drawing.Size(100, 19);
            this.hexTextBox1.TabIndex = 3;
            this.hexTextBox1.Text = "00";
            this.hexTextBox1.Value = new byte[] {
        ((byte)(0))};
            this.hexTextBox1.ValueChanged += new System.EventHandler(this.OnHexTextValueChanged);
            // 
            // DataControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.hexTextBox1);
            this.Controls.Add(this.labelText);
            this.Name = "DataControl";
            this.Size = new System.Drawing.Size(144, 23);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelText;
        private HexTextBox hexTextBox1;
    }
}
