/*
 * Shows a maximized form where the user picks a gate from the list the ticket control service
 * returns, with a clock in the header panel. The constructor stores the current gate, fills the
 * combo box with a placeholder followed by the service gates, and starts a 100 ms timer that
 * refreshes the clock. The close button, the return menu item and the select button each set
 * DialogResult and close the form. The close button keeps the gate passed in, the return item
 * takes the selected gate, and the select button also saves that gate's Id through StartForm.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalvaVik.TicketControlService;

namespace RalvaVik
{
    /// <summary>
    /// Formatka panelu administratora.
    /// </summary>
    public class AdminPanelForm : Form
    {

        private static readonly NLog.Logger m_Log = NLog.LogManager.GetLogger("RalvaVik.AdminPanelForm");

        #region Implementacja obslugi okreslenia czasu.

        /// <summary>
        /// Timer data/time.
        /// </summary>
        private readonly Timer m_Timer;

        #endregion

        /// <summary>
        /// Bramka wybrana przez użytkownika.
        /// </summary>
        private Gate m_Gate;

        /// <summary>
        /// Menu formatki.
        /// </summary>
        private MainMenu mainMenu1;

        /// <summary>
        /// Pozycja menu powrotu.
        /// </summary>
        private MenuItem ReturnMenuItem;

        private Panel panel1;
        private Button BtnClose;
        private Label LblDateTime;
        private Label LblSelectGate;

        private Label LblHeader;
        private ComboBox CbSelectGate;
        private Button BtnSelectGate;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Konstruktor formatki.
        /// </summary>
        public AdminPanelForm( Gate gate, TicketControl ticketControl )
        {
            m_Log.Trace("AdminPanelForm(gate = {0}, ticketControl)",gate);

            InitializeComponent();

            LblHeader.Text = Properties.Resources.HeaderLabel;
            // Must be set before LoadGateList, whose loop reads Gate.Id to preselect the matching
            // entry.
            this.Gate = gate;

            LoadGateList( ticketControl );

            m_Timer = new Timer();
            m_Timer.Tick += new System.EventHandler(TimerTick);
            m_Timer.Interval = 100;
            m_Timer.Enabled = true;
        }

        private void LoadGateList( TicketControl ticketControl )
        {
            m_Log.Trace("LoadGateList(ticketControl)");

            TicketControlService.Gate[] gates = ticketControl.GetGateList();

            CbSelectGate.Items.Add( new Gate() );

            // The placeholder stays selected for an unset gate (-1) and for one that is not listed.
            CbSelectGate.SelectedIndex = 0;

            for ( int index = 0; index < gates.Length; ++index )
            {
                CbSelectGate.Items.Add(new Gate(gates[index]));
                // The combo index is one ahead of the array index because of the placeholder: for
                // service Ids 3, 7, 9 and a current Id of 7, array index 1 gives SelectedIndex 2.
                // If Ids repeat, the last match stays selected.
                if (Gate.Id == gates[index].Id) CbSelectGate.SelectedIndex = index + 1;
            }

        }

        /// <summary>
        /// Zwraca wybraną bramkę.
        /// </summary>
        public Gate Gate
        {
            get { return m_Gate; }
            private set { m_Gate = value; }
        }

        private void TimerTick(object sender, System.EventArgs e)
        {
            try
            {
                // The timer is paused during the tick and restarted in finally, so a failing
                // update is only logged and the clock keeps running.
                m_Timer.Enabled = false;
                string dateTime = System.DateTime.Now.ToString("HH:mm:ss yyyy.MM.dd");
                // The label is written only when the text differs, so with 100 ms ticks and a
                // format down to seconds it changes about once per second.
                if( LblDateTime != null && LblDateTime.Text != dateTime ) LblDateTime.Text = dateTime;
            }
            catch(Exception ex)
            {
                m_Log.Error(ex);
            }
            finally
            {
                m_Timer.Enabled = true;
            }
        }

        private void BtnCloseClick(object sender, EventArgs e)
        {
            m_Log.Trace("BtnCloseClick(sender, e)");

            // The gate passed to the constructor is kept and the combo box selection is ignored.
            DialogResult = DialogResult.Abort;
            Close();
        }

        private void ReturnMenuItem_Click(object sender, EventArgs e)
        {
            m_Log.Trace("ReturnMenuItem_Click(sender, e)");

            DialogResult = DialogResult.None;
            Gate = (Gate)CbSelectGate.SelectedItem;
            Close();
        }

        #region implementacja obslugi tworzenia panelu i przyciskow

        private void BtnSelectGate_Click(object sender, EventArgs e)
        {
            m_Log.Trace("BtnSelectGate_Click(sender, e)");
            DialogResult = DialogResult.None;
            // When the placeholder is selected, its Id of -1 is passed on as is.
            StartForm.SaveConfigData(((Gate)CbSelectGate.SelectedItem).Id);
            Gate = (Gate)CbSelectGate.SelectedItem;
            Close();
        }


        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // m_Timer is not held in components, so it is disposed here on its own.
            if (disposing) m_Timer.Dispose();
            base.Dispose(disposing);
        }

        #region Implementacja inicjalizacji panelu ( InitializeComponent ) - tworzenie elementów graficznych

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.panel1 = new System.Windows.Forms.Panel();
            this.BtnClose = new System.Windows.Forms.Button();
            this.LblDateTime = new System.Windows.Forms.Label();
            this.ReturnMenuItem = new System.Windows.Forms.MenuItem();
            this.LblSelectGate = new System.Windows.Forms.Label();
            this.CbSelectGate = new System.Windows.Forms.ComboBox();
            this.BtnSelectGate = new System.Windows.Forms.Button();
            this.LblHeader = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.ReturnMenuItem);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.LblHeader);
            this.panel1.Controls.Add(this.BtnClose);
            this.panel1.Controls.Add(this.LblDateTime);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 34);
            // 
            // BtnClose
            // 
            this.BtnClose.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.BtnClose.Location = new System.Drawing.Point(181, 4);
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(56, 25);
            this.BtnClose.TabIndex = 0;
            this.BtnClose.Text = "Wyłącz";
            this.BtnClose.Click+= new System.EventHandler(BtnCloseClick);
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
            // ReturnMenuItem
            // 
            this.ReturnMenuItem.Text = "Powrót";
            this.ReturnMenuItem.Click += new System.EventHandler(ReturnMenuItem_Click);
            // 
            // LblSelectGate
            // 
            this.LblSelectGate.Location = new System.Drawing.Point(0, 41);
            this.LblSelectGate.Name = "LblSelectGate";
            this.LblSelectGate.Size = new System.Drawing.Size(237, 20);
            this.LblSelectGate.Text = "Wybierz bramkę";
            // 
            // CbSelectGate
            // 
            this.CbSelectGate.Location = new System.Drawing.Point(4, 65);
            this.CbSelectGate.Name = "CbSelectGate";
            this.CbSelectGate.Size = new System.Drawing.Size(233, 22);
            this.CbSelectGate.TabIndex = 0;
            // 
            // BtnSelectGate
            // 
            this.BtnSelectGate.Location = new System.Drawing.Point(4, 94);
            this.BtnSelectGate.Name = "BtnSelectGate";
            this.BtnSelectGate.Size = new System.Drawing.Size(93, 20);
            this.BtnSelectGate.TabIndex = 1;
            this.BtnSelectGate.Text = "Wybierz";
            this.BtnSelectGate.Click+= new System.EventHandler(BtnSelectGate_Click);
            // 
            // LblHeader
            // 
            this.LblHeader.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.LblHeader.Location = new System.Drawing.Point(76, 0);
            this.LblHeader.Name = "LblHeader";
            this.LblHeader.Size = new System.Drawing.Size(100, 34);
            this.LblHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // AdminPanelForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.BtnSelectGate);
            this.Controls.Add(this.CbSelectGate);
            this.Controls.Add(this.LblSelectGate);
            this.Controls.Add(this.panel1);
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "AdminPanelForm";
            this.Text = "Kontrola biletowa";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
