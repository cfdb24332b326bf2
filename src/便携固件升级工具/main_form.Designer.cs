namespace 便携固件升级工具
{
    partial class main_form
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
            this.components = new System.ComponentModel.Container();
            this.cmb_port = new System.Windows.Forms.ComboBox();
            this.btn_open = new System.Windows.Forms.Button();
            this.cmb_cmd = new System.Windows.Forms.ComboBox();
            this.txt_payload = new System.Windows.Forms.TextBox();
            this.btn_send = new System.Windows.Forms.Button();
            this.btn_upgrade = new System.Windows.Forms.Button();
            this.btn_export = new System.Windows.Forms.Button();
            this.list_value = new System.Windows.Forms.ListView();
            this.col_cmd = new System.Windows.Forms.ColumnHeader();
            this.col_value = new System.Windows.Forms.ColumnHeader();
            this.timer_read = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.cmb_port.Location = new System.Drawing.Point(12, 12);
            this.cmb_port.Size = new System.Drawing.Size(160, 23);
            this.btn_open.Location = new System.Drawing.Point(180, 11);
            this.btn_open.Size = new System.Drawing.Size(90, 25);
            this.btn_open.Text = "打开端口";
            this.btn_open.Click += new System.EventHandler(this.btn_open_Click);
            this.cmb_cmd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_cmd.Location = new System.Drawing.Point(12, 44);
            this.cmb_cmd.Size = new System.Drawing.Size(220, 23);
            this.txt_payload.Location = new System.Drawing.Point(240, 44);
            this.txt_payload.Size = new System.Drawing.Size(170, 23);
            this.btn_send.Location = new System.Drawing.Point(418, 43);
            this.btn_send.Size = new System.Drawing.Size(90, 25);
            this.btn_send.Text = "发送命令";
            this.btn_send.Click += new System.EventHandler(this.btn_send_Click);
            this.btn_upgrade.Location = new System.Drawing.Point(320, 11);
            this.btn_upgrade.Size = new System.Drawing.Size(90, 25);
            this.btn_upgrade.Text = "升级固件";
            this.btn_upgrade.Click += new System.EventHandler(this.btn_upgrade_Click);
            this.btn_export.Location = new System.Drawing.Point(418, 11);
            this.btn_export.Size = new System.Drawing.Size(90, 25);
            this.btn_export.Text = "导出Excel";
            this.btn_export.Click += new System.EventHandler(this.btn_export_Click);
            this.list_value.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.list_value.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.col_cmd, this.col_value });
            this.list_value.FullRowSelect = true;
            this.list_value.Location = new System.Drawing.Point(12, 76);
            this.list_value.Size = new System.Drawing.Size(496, 480);
            this.list_value.View = System.Windows.Forms.View.Details;
            this.col_cmd.Text = "命令";
            this.col_cmd.Width = 220;
            this.col_value.Text = "数值";
            this.col_value.Width = 250;
            this.timer_read.Interval = 50;
            this.timer_read.Tick += new System.EventHandler(this.timer_read_Tick);
            this.ClientSize = new System.Drawing.Size(520, 568);
            this.Controls.Add(this.cmb_port);
            this.Controls.Add(this.btn_open);
            this.Controls.Add(this.cmb_cmd);
            this.Controls.Add(this.txt_payload);
            this.Controls.Add(this.btn_send);
            this.Controls.Add(this.btn_upgrade);
            this.Controls.Add(this.btn_export);
            this.Controls.Add(this.list_value);
            this.Text = "便携固件升级工具";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.ComboBox cmb_port;
        private System.Windows.Forms.Button btn_open;
        internal System.Windows.Forms.ComboBox cmb_cmd;
        internal System.Windows.Forms.TextBox txt_payload;
        private System.Windows.Forms.Button btn_send;
        private System.Windows.Forms.Button btn_upgrade;
        private System.Windows.Forms.Button btn_export;
        internal System.Windows.Forms.ListView list_value;
        private System.Windows.Forms.ColumnHeader col_cmd;
        private System.Windows.Forms.ColumnHeader col_value;
        private System.Windows.Forms.Timer timer_read;
    }
}
