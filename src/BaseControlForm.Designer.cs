namespace RalvaVik
{
    partial class BaseControlForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.LblHeader = new System.Windows.Forms.Label();
            this.BtnClose = new System.Windows.Forms.Button();
            this.BarInput = new System.Windows.Forms.TextBox();
            this.LblDateTime = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.Message = new System.Windows.Forms.TextBox();
            this.MainMenu = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.ManualSearchMenuItem = new System.Windows.Forms.MenuItem();
            this.ZoneExitMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.AdminPanelMenuItem = new System.Windows.Forms.MenuItem();
            this.GateNameMenuItem = new System.Windows.Forms.MenuItem();
            this.PartialUsingTicketMenuItem = new System.Windows.Forms.MenuItem();
            this.MessageFirstLine = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // LblHeader
            // 
            this.LblHeader.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.LblHeader.Location = new System.Drawing.Point(76, 0);
            this.LblHeader.Name = "LblHeader";
            this.LblHeader.Size = new System.Drawing.Size(100, 34);
            this.LblHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // BtnClose
            // 
            this.BtnClose.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.BtnClose.Location = new System.Drawing.Point(181, 4);
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(56, 25);
            this.BtnClose.TabIndex = 1;
            this.BtnClose.Text = "Wyłącz";
            this.BtnClose.Click += new System.EventHandler(this.BtnCloseClick);
            // 
            // BarInput
            // 
            this.BarInput.AcceptsReturn = true;
            this.BarInput.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.BarInput.Location = new System.Drawing.Point(73, 7);
            this.BarInput.Name = "BarInput";
            this.BarInput.Size = new System.Drawing.Size(0, 21);
            this.BarInput.TabIndex = 3;
            this.BarInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.BarInput_KeyPress);
            // 
            // LblDateTime
            // 
            this.LblDateTime.BackColor = System.Drawing.Color.White;
            this.LblDateTime.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.LblDateTime.Location = new System.Drawing.Point(4, 4);
            this.LblDateTime.Name = "LblDateTime";
            this.LblDateTime.Size = new System.Drawing.Size(62, 25);
            this.LblDateTime.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.LblHeader);
            this.panel1.Controls.Add(this.BarInput);
            this.panel1.Controls.Add(this.BtnClose);
            this.panel1.Controls.Add(this.LblDateTime);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 34);
            // 
            // Message
            // 
            this.Message.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Message.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Message.HideSelection = false;
            this.Message.Location = new System.Drawing.Point(0, 70);
            this.Message.Multiline = true;
            this.Message.Name = "Message";
            this.Message.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.Message.Size = new System.Drawing.Size(240, 224);
            this.Message.TabIndex = 2;
            // 
            // MainMenu
            // 
            this.MainMenu.MenuItems.Add(this.menuItem1);
            this.MainMenu.MenuItems.Add(this.PartialUsingTicketMenuItem);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.ManualSearchMenuItem);
            this.menuItem1.MenuItems.Add(this.ZoneExitMenuItem);
            this.menuItem1.MenuItems.Add(this.menuItem3);
            this.menuItem1.MenuItems.Add(this.AdminPanelMenuItem);
            this.menuItem1.MenuItems.Add(this.GateNameMenuItem);
            this.menuItem1.Text = "Menu";
            // 
            // ManualSearchMenuItem
            // 
            this.ManualSearchMenuItem.Text = "Ręczne wysz. biletów";
            this.ManualSearchMenuItem.Click += new System.EventHandler(this.MenuItemClick);
            // 
            // ZoneExitMenuItem
            // 
            this.ZoneExitMenuItem.Text = "Wyjście ze strefy";
            this.ZoneExitMenuItem.Click += new System.EventHandler(this.MenuItemClick);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "-";
            // 
            // AdminPanelMenuItem
            // 
            this.AdminPanelMenuItem.Text = "Panel administracyjny";
            this.AdminPanelMenuItem.Click += new System.EventHandler(this.MenuItemClick);
            // 
            // GateNameMenuItem
            // 
            this.GateNameMenuItem.Enabled = false;
            this.GateNameMenuItem.Text = "Bramka:";
            // 
            // PartialUsingTicketMenuItem
            // 
            this.PartialUsingTicketMenuItem.Enabled = false;
            this.PartialUsingTicketMenuItem.Text = "Cz.wyk.biletów";
            this.PartialUsingTicketMenuItem.Click += new System.EventHandler(this.MenuItemClick);
            // 
            // MessageFirstLine
            // 
            this.MessageFirstLine.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.MessageFirstLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.MessageFirstLine.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.MessageFirstLine.HideSelection = false;
            this.MessageFirstLine.Location = new System.Drawing.Point(0, 34);
            this.MessageFirstLine.Multiline = true;
            this.MessageFirstLine.Name = "MessageFirstLine";
            this.MessageFirstLine.Size = new System.Drawing.Size(240, 36);
            this.MessageFirstLine.TabIndex = 4;
            // 
            // BaseControlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.Message);
            this.Controls.Add(this.MessageFirstLine);
            this.Controls.Add(this.panel1);
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.MainMenu;
            this.Name = "BaseControlForm";
            this.Text = "Kontrola biletowa";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label LblHeader;
        private System.Windows.Forms.Button BtnClose;
        private System.Windows.Forms.TextBox BarInput;
        private System.Windows.Forms.Label LblDateTime;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox Message;
        private System.Windows.Forms.MainMenu MainMenu;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem PartialUsingTicketMenuItem;
        private System.Windows.Forms.MenuItem ManualSearchMenuItem;
        private System.Windows.Forms.MenuItem AdminPanelMenuItem;
        private System.Windows.Forms.MenuItem GateNameMenuItem;
        private System.Windows.Forms.MenuItem ZoneExitMenuItem;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.TextBox MessageFirstLine;
    }
}
