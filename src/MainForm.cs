/*
 * Hosts a web browser under a header panel that shows the clock, a title and a close button, plus
 * a zero-width text box that takes typed input. Pressing Enter in that box loads Url with the
 * trimmed text as the "bid" query parameter. A 100 ms timer refreshes the clock and, at most every
 * m_FocusTimeout seconds, asks CheckIfSetFocus whether to refocus the input box or close the form.
 * The same check runs after each page finishes loading. Closing from a page or from the menu
 * leaves DialogResult as None, while the close button sets Abort.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RalvaVik
{
    public class MainForm : Form
    {
    	private static readonly NLog.Logger m_Log = NLog.LogManager.GetLogger("RalvaVik.MainForm");
        /// <summary>
        /// Minimum seconds between page checks in TimerTick.
        /// </summary>
        private const int m_FocusTimeout = 2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.WebBrowser webBrowser;
		private System.Windows.Forms.Label LblDateTime;
		private System.Windows.Forms.Button BtnClose;
		private System.Windows.Forms.TextBox BarInput;
		private System.Windows.Forms.Label LblHeader;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem ReturnMenuItem;
		private System.ComponentModel.IContainer components = null;
		private readonly Timer m_Timer;
		/// <summary>
		/// Starts at DateTime.MinValue so the first tick runs the page check at once.
		/// </summary>
		private DateTime m_LastFocusChanged;
		private string m_Url;
		private string m_BarcodeId;
		
		public MainForm()
        {
        	m_Log.Trace("MainForm()");
            InitializeComponent();
            
            BarcodeId = string.Empty;
            LblHeader.Text = RalvaVik.Properties.Resources.HeaderLabel;
            m_LastFocusChanged = DateTime.MinValue;
            m_Timer = new Timer();
            m_Timer.Tick += new System.EventHandler(this.TimerTick);
        	m_Timer.Interval = 100;
        	m_Timer.Enabled = true;
        	webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WebBrowser_DocumentCompleted);
        }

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
            this.panel1 = new System.Windows.Forms.Panel();
            this.LblHeader = new System.Windows.Forms.Label();
            this.BarInput = new System.Windows.Forms.TextBox();
            this.BtnClose = new System.Windows.Forms.Button();
            this.LblDateTime = new System.Windows.Forms.Label();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.ReturnMenuItem = new System.Windows.Forms.MenuItem();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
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
            // LblHeader
            // 
            this.LblHeader.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.LblHeader.Location = new System.Drawing.Point(76, 0);
            this.LblHeader.Name = "LblHeader";
            this.LblHeader.Size = new System.Drawing.Size(100, 34);
            this.LblHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;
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
            // LblDateTime
            // 
            this.LblDateTime.BackColor = System.Drawing.Color.White;
            this.LblDateTime.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.LblDateTime.Location = new System.Drawing.Point(4, 4);
            this.LblDateTime.Name = "LblDateTime";
            this.LblDateTime.Size = new System.Drawing.Size(62, 25);
            this.LblDateTime.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // webBrowser
            // 
            this.webBrowser.Location = new System.Drawing.Point(0, 34);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(240, 259);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.ReturnMenuItem);
            // 
            // ReturnMenuItem
            // 
            this.ReturnMenuItem.Text = "Powrót";
            this.ReturnMenuItem.Click += new System.EventHandler(this.ReturnMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.panel1);
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "MainForm";
            this.Text = "Kontrola biletowa";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public string Url { 
        	get { return m_Url; } 
        	set {
        		// Assigning the same string again does not reload the page.
        		if(m_Url == value) return;
        		m_Url = value;
        		webBrowser.Url = new Uri(Url);
        	}
        }
        
        public string BarcodeId { 
        	get { return m_BarcodeId; }
        	private set {
        		m_BarcodeId = value;
        	}
        }

        /// <summary>
        /// The timer is off while the tick runs so slow work cannot overlap the next tick, and
        /// finally turns it back on. When a close is requested, the timer is turned off again
        /// outside the try, before Close.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
        	int check = 0;
        	try {
        		m_Timer.Enabled = false;
        		
		        var dateTimeStr = System.DateTime.Now.ToString("HH:mm:ss yyyy.MM.dd");
		        if (LblDateTime != null && LblDateTime.Text != dateTimeStr) LblDateTime.Text = dateTimeStr;	
		        
		        // For example, a check at 10:00:00 allows the next one only after 10:00:02.
		        if(m_LastFocusChanged.AddSeconds(m_FocusTimeout) < DateTime.Now) {
					m_LastFocusChanged = System.DateTime.Now;
			        check = CheckIfSetFocus();
			        if(check == 1) BarInput.Focus();
		        }
        	} catch(Exception ex) {
        		m_Log.Error(ex);
        	} finally {
        		m_Timer.Enabled = true;
        	}
	        if (check != 2) return;
	        m_Timer.Enabled = false;
	        this.Close();
        }
        
        /// <summary>
        /// Returns 0 to do nothing, 1 to focus BarInput, or 2 to close. Only path segments ending
        /// in ".aspx" set the flags, and a later one overwrites an earlier one until default.aspx
        /// or exitzone.aspx stops the scan. For example, ".../exitzone.aspx" gives 1,
        /// ".../default.aspx?bid=42" stores "42" in BarcodeId and gives 2, a path with no .aspx
        /// segment gives 2, and any other page gives 0. A null Url gives 1.
        /// </summary>
        private int CheckIfSetFocus() {
        	m_Log.Trace("CheckIfSetFocus()");
        	if(webBrowser.Url == null) return 1;
        	string[] segments = webBrowser.Url.Segments;
        	var breakFlg = false;
        	var skipFlg = false;
        	var noAspxFlg = true;
			for (var i = 0; i < segments.Length; i++) {
				if (!segments[i].Trim().ToLower().EndsWith(".aspx")) continue;
				noAspxFlg = false;
				breakFlg = segments[i].Trim().ToLower() == "default.aspx";
				skipFlg =segments[i].Trim().ToLower() == "exitzone.aspx";
				if (breakFlg || skipFlg) break;
			}
			if(breakFlg || noAspxFlg){
				DialogResult = DialogResult.None;
				var parameters = HttpUtility.GetUrlParams(webBrowser.Url);
				if(parameters.Contains("bid")) BarcodeId = parameters["bid"].ToString();
				return 2;
			}
			return (skipFlg ? 1 : 0);
		}
	
		void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
			m_Log.Trace("WebBrowser_DocumentCompleted(sender, e)");
			if(CheckIfSetFocus() == 1) BarInput.Focus();
        }		
        
		void BtnCloseClick(object sender, EventArgs e)
		{
			m_Log.Trace("BtnCloseClick(sender, e)");
			// Abort lets the caller tell this close apart from the None set on other closes.
			DialogResult = DialogResult.Abort;
			Close();
		}

        void BarInput_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Only Enter acts, and blank input is ignored.
            if (e.KeyChar != '\r') return;
            m_Log.Trace("BarInput_KeyPress(sender, e)");
            if (BarInput.Text.Trim().Length == 0) return;
            webBrowser.Url = new Uri(string.Format("{0}?bid={1}", this.Url, HttpUtility.UrlEncode(BarInput.Text.Trim())));
            // Clearing the box keeps the next input from being appended to this one.
            BarInput.Text = string.Empty;
        }

        private void ReturnMenuItem_Click(object sender, EventArgs e)
        {
	    m_Log.Trace("ReturnMenuItem_Click(sender, e)");
            DialogResult = DialogResult.None;
	    Close();
        }
		
		void MainForm_Closing(object sender, CancelEventArgs e)
		{
			m_Log.Trace("MainForm_Closing(sender, e)");
			// Stops ticks from running while the form closes.
			if(m_Timer != null) m_Timer.Enabled = false;
		}
    }
}
