/*
 * Shows a splash screen while the program enables WiFi, reads Config.txt beside the executable and
 * opens the control form modally with the URL and gate number read from it, then closes itself
 * once that form returns or fails. LoadConfigData and SaveConfigData work on the same key=value
 * file, and SaveConfigData rewrites only the GateId lines. The control form is given this form,
 * and CloseSplash is the public way to hide it while the control form is up.
 */
using System;
using System.IO;
using System.Windows.Forms;
using RalvaVik.Properties;

namespace RalvaVik
{
    /// <summary>
    /// Formatka startowa: ekran powitalny na czas łączenia z usługą.
    /// </summary>
    public class StartForm : Form
    {
        private static readonly NLog.Logger m_Log = NLog.LogManager.GetLogger("RalvaVik.StartForm");

        /// <summary>
        /// Plik ustawień, leżący obok programu.
        /// </summary>
        private static readonly string m_ConfigFile =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.txt");

        private Label LblHeader;
        private Label LblConnecting;

        /// <summary>
        /// Konstruktor formatki.
        /// </summary>
        public StartForm()
        {
            m_Log.Trace("StartForm()");
            InitializeComponent();
            // The header text is set after InitializeComponent because the labels only exist once
            // it has run.
            LblHeader.Text = Resources.HeaderLabel;
        }

        private void InitializeComponent()
        {
            this.LblHeader = new System.Windows.Forms.Label();
            this.LblConnecting = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // LblHeader
            // 
            this.LblHeader.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.LblHeader.Location = new System.Drawing.Point(0, 100);
            this.LblHeader.Name = "LblHeader";
            this.LblHeader.Size = new System.Drawing.Size(240, 30);
            this.LblHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // LblConnecting
            // 
            this.LblConnecting.Location = new System.Drawing.Point(0, 140);
            this.LblConnecting.Name = "LblConnecting";
            this.LblConnecting.Size = new System.Drawing.Size(240, 20);
            this.LblConnecting.Text = "Łączenie z usługą...";
            this.LblConnecting.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // StartForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.LblConnecting);
            this.Controls.Add(this.LblHeader);
            this.Name = "StartForm";
            this.Text = "Kontrola biletowa";
            this.Shown += new System.EventHandler(this.StartForm_Shown);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Włącza WiFi, czyta ustawienia i otwiera ekran kontroli; po jego zamknięciu kończy program.
        /// </summary>
        private void StartForm_Shown(object sender, EventArgs e)
        {
            m_Log.Trace("StartForm_Shown(sender, e)");
            // Handles pending window messages so the splash is painted before the blocking WiFi
            // and config work below.
            Application.DoEvents();
            // Defaults that stay if Config.txt lacks a key: an empty URL and gate -1.
            var url = string.Empty;
            long gateId = -1;
            var adminPassword = string.Empty;
            Wifi.EnableOnlyWifi();
            // Runs before the try, so only failures while creating or showing the control form get
            // the connection-problem message below.
            LoadConfigData(ref url, ref gateId, ref adminPassword);
            try
            {
                // ShowDialog blocks until the control form closes, and using then disposes it.
                using (var baseControlForm = new BaseControlForm(url, gateId, this))
                {
                    // Cancel in a retry dialog during setup has already closed the form.
                    if (!baseControlForm.IsDisposed)
                        baseControlForm.ShowDialog();
                }
            }
            catch (Exception exc)
            {
                m_Log.Error(exc);
                MessageBox.Show(Resources.ConnectionProblemMessage, Resources.AttentionLabel,
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            // Reached on both the success and the error path, so the splash closes when control
            // ends.
            Close();
        }

        /// <summary>
        /// Ukrywa ekran powitalny.
        /// </summary>
        public void CloseSplash()
        {
            m_Log.Trace("CloseSplash()");
            // Hides rather than closes, because StartForm_Shown is still waiting on ShowDialog and
            // closes this form itself afterwards.
            Hide();
        }

        /// <summary>
        /// Czyta plik ustawień i łączy się z siecią bezprzewodową z ustawień.
        /// </summary>
        public static void LoadConfigData(ref string urlMask, ref long gateId, ref string adminPassword)
        {
            m_Log.Trace("LoadConfigData()");
            // Stays empty when Config.txt has no Ssid line and is still passed to the wireless
            // connect.
            var ssid = string.Empty;
            foreach (var line in File.ReadAllLines(m_ConfigFile))
            {
                var pair = line.Split(new[] { '=' }, 2);
                // Lines without '=', such as blank lines, are skipped.
                if (pair.Length < 2)
                    continue;
                // Keys match exactly after trimming and are case-sensitive; unknown keys are
                // ignored and a repeated key keeps its last value.
                switch (pair[0].Trim())
                {
                    case "Url":
                        urlMask = pair[1].Trim();
                        break;
                    case "GateId":
                        // long.Parse throws on a non-numeric value, which ends the whole load
                        // before the wireless connect.
                        gateId = long.Parse(pair[1].Trim());
                        break;
                    case "AdminPassword":
                        adminPassword = pair[1].Trim();
                        break;
                    case "Ssid":
                        ssid = pair[1].Trim();
                        break;
                }
            }
            // Runs only after the whole file is read, with the last Ssid found.
            Wifi.ConnectToPrefferedWireless(ssid);
        }

        /// <summary>
        /// Zapisuje numer bramki w pliku ustawień; pozostałe ustawienia zostają.
        /// </summary>
        public static void SaveConfigData(long gateId)
        {
            m_Log.Trace("SaveConfigData(gateId = {0})", gateId);
            // Throws if Config.txt is missing, like LoadConfigData.
            var lines = File.ReadAllLines(m_ConfigFile);
            // Every line whose text before its first '=' trims to GateId is replaced, so ' GateId
            // = 2' becomes 'GateId=3' for gate 3; a file with no GateId line is written back
            // unchanged.
            for (var i = 0; i < lines.Length; i++)
                if (lines[i].Split('=')[0].Trim() == "GateId")
                    lines[i] = "GateId=" + gateId;
            File.WriteAllLines(m_ConfigFile, lines);
        }
    }
}
