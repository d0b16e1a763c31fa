/*
 * Runs the ticket-checking screen. The constructor loads the gate, the status colours and the
 * status sounds from the TicketControl web service, then starts a 100 ms timer that updates the
 * clock, keeps focus in the barcode box and calls the service every three minutes. Pressing Enter
 * in BarInput sends the text and the gate id to the service, and ShowInfoMessage shows the
 * ControlResult with the colour and sound for its status. Menu items open MainForm or
 * AdminPanelForm as modal dialogs and pause the timer while they are open. When a call fails in
 * GetColorInfo, CheckBarcode or ShowAdminPanelForm, the user is asked to retry or cancel: Retry
 * enables Wi-Fi, reloads the configuration and calls the same method again, and Cancel closes the
 * form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RalvaVik.Properties;
using RalvaVik.TicketControlService;

namespace RalvaVik
{
    public partial class BaseControlForm : Form
    {
        /// <summary>
        /// Used for the result details in Message; m_WelcomeFont is used for the first line in both
        /// the welcome and result views.
        /// </summary>
        readonly Font m_NormalFont = new Font("Tahoma", 9F, FontStyle.Regular);
        readonly Font m_WelcomeFont = new Font("Tahoma", 10F, FontStyle.Bold);

        /// <summary>
        /// The single service proxy for this form. Its Url is set through the Url property, and
        /// ShowAdminPanelForm passes it on to AdminPanelForm.
        /// </summary>
        private readonly TicketControl m_TicketControl;
        private string m_ErrorCinemaSound;
        private string m_CorrectSound;
        private string m_ErrorEventEndedSound;
        private string m_ErrorEventNotStartedSound;
        private string m_ErrorGateSound;
        private string m_ErrorTransactionSound;
        private string m_ErrorUsedTicketSound;
        private Gate m_Gate;
        /// <summary>
        /// In seconds. TimerTick gives BarInput the focus again once this much time has passed
        /// since the last time it did.
        /// </summary>
        private const int m_FocusTimeout = 2;
        private DateTime m_LastFocusChanged;
        private readonly Timer m_Timer;
        private static readonly NLog.Logger m_Log = NLog.LogManager.GetLogger("RalvaVik.BaseControlForm");
        private string m_Url;
        /// <summary>
        /// The trimmed barcode from the last scan or MainForm result. The partial-use menu item
        /// builds its URL from it.
        /// </summary>
        private string m_Bid;
        private Color m_ErrorCinemaColor;
        private Color m_CorrectColor;
        private Color m_ErrorEventEndedColor;
        private Color m_ErrorEventNotStartedColor;
        private Color m_ErrorGateColor;
        private Color m_ErrorTransactionColor;
        private Color m_ErrorUsedTicketColor;
        /// <summary>
        /// Time of the last periodic service call made by TimerTick. It starts at construction
        /// time, so the first check comes about three minutes later.
        /// </summary>
        private DateTime m_LastConnect;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseControlForm"/> class.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="gateId"></param>
        /// <param name="startForm"></param>
        public BaseControlForm(string url, long gateId, StartForm startForm)
        {
            // The order matters. Url must be set before GetGateNameInfo, because its setter points
            // the proxy at the service. The splash is closed only after the gate, colours and
            // sounds have loaded, so it stays up during those calls.
            m_Log.Trace("BaseControlForm(url = '{0}', gate = {1}, startForm)", url, gateId);
            InitializeComponent();

            m_TicketControl = new TicketControl();
            m_LastConnect = DateTime.Now;
            // timeout wywołań usługi
            m_TicketControl.Timeout = 30000;

            // etykiety
            LblHeader.Text = Resources.HeaderLabel;

            // Goes through the setter so that m_TicketControl.Url is built from the resource mask.
            Url = url;
            // Not wrapped in a try, so a service failure here is thrown out of the constructor.
            GetGateNameInfo(gateId);
            GetColorsInfo();
            GetSoundFiles();
            startForm.CloseSplash();
            ShowWelcomeMessage();
            // MinValue makes the first timer tick focus BarInput at once.
            m_LastFocusChanged = DateTime.MinValue;
            m_Timer = new Timer();
            m_Timer.Tick += TimerTick;
            // With 100 ms ticks, the clock label updates within a tenth of a second of each new
            // second.
            m_Timer.Interval = 100;
            m_Timer.Enabled = true;
        }

        public string Url
        {
            get
            {
                return m_Url;
            }
            set
            {
                // Returning early on an equal value means the service URL is rebuilt only when the
                // base address changes.
                if(m_Url == value)
                    return;
                m_Url = value;
                m_TicketControl.Url = string.Format(Resources.WebServiceUrlMask, m_Url);
            }
        }

        /// <summary>
        /// Bramka
        /// </summary>
        public Gate Gate
        {
            get
            {
                return m_Gate;
            }
            set
            {
                m_Gate = value;
            }
        }

        /// <summary>
        /// Pobiera informację o bramce i wyświetla jej nazwę w menu.
        /// </summary>
        /// <param name="gateId">Numer bramki</param>
        private void GetGateNameInfo(long gateId)
        {
            m_Log.Trace("GetGateNameInfo(gateId = {0})", gateId);
            m_Log.Debug("WebServiceUrl = '{0}'", m_TicketControl.Url);
            // The menu shows the gate name through the resource mask, so the user can see which
            // gate this device checks.
            Gate = new Gate(m_TicketControl.GetGateInfo(gateId));
            GateNameMenuItem.Text = string.Format(Resources.GateNameMask, Gate.Name);
        }

        /// <summary>
        /// Pobiera z usługi pliki dźwiękowe dla odpowiednich kodów odpowiedzi i zapisuje je
        /// na urządzeniu.
        /// </summary>
        private void GetSoundFiles()
        {
            m_Log.Trace("GetSoundFiles()");
            // All status sounds are stored in a folder under the application data folder. The
            // folder is created when it is missing.
            string path = string.Format(@"{0}\Kontrola biletowa", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            m_ErrorTransactionSound = string.Format(@"{0}\transactionError.wav", path);
            m_ErrorCinemaSound = string.Format(@"{0}\cinemaError.wav", path);
            m_ErrorUsedTicketSound = string.Format(@"{0}\usedTicketError.wav", path);
            m_ErrorEventNotStartedSound = string.Format(@"{0}\eventNotStartedError.wav", path);
            m_ErrorEventEndedSound = string.Format(@"{0}\eventEndedError.wav", path);
            m_ErrorGateSound = string.Format(@"{0}\gateError.wav", path);
            m_CorrectSound = string.Format(@"{0}\correct.wav", path);

            // The else-if chain stops at the first download that fails. On Retry, the whole method
            // runs again from the start, so every sound is fetched again. For example, if only
            // correct.wav fails, all seven files are downloaded on the next attempt. On Cancel,
            // the remaining files are skipped and the form keeps loading.
            var close = true;
            if(!GetSoundFile(StatusEnum.ErrorTransaction, m_ErrorTransactionSound))
                close = CloseWarrning();
            else if (!GetSoundFile(StatusEnum.ErrorCinema, m_ErrorCinemaSound)) 
                close = CloseWarrning();
            else if (!GetSoundFile(StatusEnum.ErrorUsedTicket, m_ErrorUsedTicketSound))
                close = CloseWarrning();
            else if (!GetSoundFile(StatusEnum.ErrorEventNotStarted, m_ErrorEventNotStartedSound))
                close = CloseWarrning();
            else if (!GetSoundFile(StatusEnum.ErrorEventEnded, m_ErrorEventEndedSound))
                close = CloseWarrning();
            else if (!GetSoundFile(StatusEnum.ErrorGate, m_ErrorGateSound)) 
                close = CloseWarrning();
            else if (!GetSoundFile(StatusEnum.Correct, m_CorrectSound))
                close = CloseWarrning();

            // Here close is false only when the user chose Retry in CloseWarrning.
            if(!close)
            {
                var urlMask = string.Empty;
                long gateId = -1;
                var adminPassword = string.Empty;
                StartForm.LoadConfigData(ref urlMask, ref gateId, ref adminPassword);
                GetSoundFiles();
            }
        }

        /// <summary>
        /// Shows a Retry/Cancel box. It returns true for any answer except Retry, so callers read
        /// true as "give up".
        /// </summary>
        private static bool CloseWarrning()
        {
            m_Log.Trace("CloseWarrning()");
            var result = MessageBox.Show(Resources.ConnectionProblemMessage,
                                         Resources.AttentionLabel, MessageBoxButtons.RetryCancel,
                                         MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            return result != DialogResult.Retry;
        }

        private void GetColorsInfo()
        {
            m_Log.Trace("GetColorsInfo()");
            // Each status gets a fallback colour. That colour is used when the service returns
            // white or the call fails.
            m_ErrorTransactionColor = GetColorInfo(StatusEnum.ErrorTransaction, Color.Red);
            m_ErrorCinemaColor = GetColorInfo(StatusEnum.ErrorCinema, Color.Blue);
            m_ErrorUsedTicketColor = GetColorInfo(StatusEnum.ErrorUsedTicket, Color.Olive);
            m_ErrorEventNotStartedColor = GetColorInfo(StatusEnum.ErrorEventNotStarted, Color.Gray);
            m_ErrorEventEndedColor = GetColorInfo(StatusEnum.ErrorEventEnded, Color.Maroon);
            m_ErrorGateColor = GetColorInfo(StatusEnum.ErrorGate, Color.Purple);
            m_CorrectColor = GetColorInfo(StatusEnum.Correct, Color.Green);
        }


        /// <summary>
        /// Pobiera z usługi informacje o kolorach dla odpowiednich kodów odpowiedzi.
        /// </summary>
        private Color GetColorInfo(StatusEnum status, Color defaultColor)
        {
            m_Log.Trace("GetColorInfo(status = {0})", status);
            Color resultColor;
            int colorArgb;
            try
            {
                colorArgb = m_TicketControl.GetColor(status);
                // White is treated as no colour set. For example, if GetColor returns
                // Color.White.ToArgb() (-1) for ErrorTransaction, Red is used. Any other ARGB
                // value is used as it is.
                resultColor = colorArgb == Color.White.ToArgb()? defaultColor : Color.FromArgb(colorArgb);
            }
            catch (Exception e)
            {
                m_Log.Error(e);
                resultColor = defaultColor;
                // Retry re-enables only the Wi-Fi and reloads the config, then calls again
                // recursively and returns that call's colour. Each Retry that fails again adds
                // one stack level.
                var close = CloseWarrning();
                if (!close)
                {
                    Wifi.EnableOnlyWifi();
                    var urlMask = string.Empty;
                    long gateId = -1;
                    var adminPassword = string.Empty;
                    StartForm.LoadConfigData(ref urlMask, ref gateId, ref adminPassword);
                    resultColor = GetColorInfo(status, defaultColor);
                }
                else
                    Close();
            }
            return resultColor;
        }

        /// <summary>
        /// Pobierz z usługi plik o wskazanym kodzie odpowiedzi.
        /// </summary>
        /// <param name="status">Kod odpowiedzi</param>
        /// <param name="fileName">Nazwa pliku do zapisania</param>
        /// <returns>True, gdy pobiera na urządzenie; w przeciwnym wypadku false</returns>
        private bool GetSoundFile(StatusEnum status, string fileName)
        {
            m_Log.Trace("GetSoundFile(status = {0}, fileName = {1})", status, fileName);
            var result = false;
            // One temporary file is shared by every status. The sound is written there in full
            // first and only then copied over the target, so an existing sound is replaced only by
            // a complete download.
            var destFile =
                string.Format(@"{0}\TempFile.wav", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            try
            {
                var file = m_TicketControl.GetSoundFile(status);
                // A null response writes nothing and returns false, which counts as a failed
                // download for GetSoundFiles.
                if (file != null)
                {
                    // The old temporary file must be deleted first, because FileMode.CreateNew
                    // throws if the file already exists.
                    if(File.Exists(destFile))
                        File.Delete(destFile);
                    using (var fileStream = new FileStream(destFile, FileMode.CreateNew))
                    {
                        fileStream.Write(file, 0, file.Length);
                    }
                    // The third argument overwrites a sound file kept from an earlier start.
                    File.Copy(destFile, fileName, true);
                    File.Delete(destFile);
                    result = true;
                }
            }
            catch (Exception e)
            {
                m_Log.Error(e);
                result = false;
            }
            finally
            {
                // Runs on success and on failure, so no partial temporary file is left behind.
                if(File.Exists(destFile))
                        File.Delete(destFile);
            }

            return result;
        }

        /// <summary>
        /// System działa i dostał się na formę wyłączny informacją o połączeniu z usługą
        /// </summary>
        private void ShowWelcomeMessage()
        {
            m_Log.Trace("ShowWelcomeMessage()");
            // Resets both text boxes to system colours and turns off partial use, clearing the
            // state left by the last result.
            MessageFirstLine.Text = Resources.WelcomeMessage;
            MessageFirstLine.TextAlign = HorizontalAlignment.Center;
            MessageFirstLine.Font = m_WelcomeFont;
            MessageFirstLine.ForeColor = SystemColors.WindowText;
            MessageFirstLine.BackColor = SystemColors.Window;
            Message.Text = string.Empty;
            Message.ForeColor = SystemColors.WindowText;
            Message.BackColor = SystemColors.Window;
            PartialUsingTicketMenuItem.Enabled = false;
        }

        /// <summary>
        /// Obsługa timera.
        /// Aktualizuje datę i godzinę, utrzymuje skupienie w polu wejścia
        /// i okresowo sprawdza połączenie z usługą.
        /// Ma uprawnienia do zamknięcia okna w wypadku rozłączenia.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped while a tick runs. The service call below can block for up
                // to the 30-second timeout or show a dialog, and ticks must not overlap during
                // that time. The finally block starts the timer again.
                m_Timer.Enabled = false;
                // The label text is set only when the formatted time (hours:minutes:seconds, then
                // year.month.day) changes. This avoids redrawing it on every tick.
                string dateTime = DateTime.Now.ToString("HH:mm:ss yyyy.MM.dd");
                if (LblDateTime != null && LblDateTime.Text != dateTime)
                {
                    LblDateTime.Text = dateTime;
                }
                // Every two seconds BarInput takes the focus back, so the next scanner input goes
                // to it even after the user taps elsewhere.
                if (m_LastFocusChanged.AddSeconds(m_FocusTimeout) < DateTime.Now)
                {
                    m_LastFocusChanged = DateTime.Now;
                    BarInput.Focus();
                }
                // Every three minutes a colour is requested only to test the connection, and the
                // returned colour is ignored. A failure goes through the Retry/Cancel handling in
                // GetColorInfo, which can close this form.
                if (m_LastConnect.AddMinutes(3) < DateTime.Now)
                {
                    m_LastConnect = DateTime.Now;
                    GetColorInfo(StatusEnum.ErrorTransaction, Color.Red);
                }

            }
            catch (Exception exc)
            {
                m_Log.Error(exc);
            }
            finally
            {
                m_Timer.Enabled = true;
            }
        }

        /// <summary>
        /// Obsługa przycisku zamknięcia okna.
        /// </summary>
        private void BtnCloseClick(object sender, EventArgs e)
        {
            m_Log.Trace("BtnCloseClick(sender, e)");
            Close();
        }

        /// <summary>
        /// Po naciśnięciu Enter przekazuje wejściowy ciąg znaków do kontroli biletów.
        /// </summary>
        private void BarInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only the carriage return that Enter or the scanner sends starts a check. Other
            // characters go into the text box as usual.
            if(e.KeyChar != '\r')
                return;
            
            m_Log.Trace("BarInput_KeyPress(sender, e)");
            CheckBarcode();
        }


        /// <summary>
        /// Sprawdza, czy barcode nie jest pusty i wykonuje operacje kontroli biletu.
        /// </summary>
        private void CheckBarcode()
        {
            try
            {
                // Input that is empty or only whitespace is ignored and does not call the service.
                if (BarInput.Text.Trim().Length == 0)
                    return;

                // The untrimmed text is sent to the service. The box is cleared only after the
                // call succeeds, so on Retry the recursive call sends the same barcode again.
                var controlResult = m_TicketControl.CheckInput(BarInput.Text, Gate.Id);
                m_Bid = BarInput.Text.Trim();
                BarInput.Text = string.Empty;
                
                ShowInfoMessage(controlResult);
            }
            catch (Exception)
            {
                // Each failed Retry adds one more level of recursion until the call works or the
                // user cancels.
                var close = CloseWarrning();
                if (!close)
                {
                    Wifi.EnableOnlyWifi();
                    var urlMask = string.Empty;
                    long gateId = -1;
                    var adminPassword = string.Empty;
                    StartForm.LoadConfigData(ref urlMask, ref gateId, ref adminPassword);
                    CheckBarcode();
                }
                else 
                    Close();
            }
        }

        /// <summary>
        /// Pokazuje okno Message z informacją o wyniku kontroli.
        /// </summary>
        /// <param name="controlResult"></param>
        private void ShowInfoMessage(ControlResult controlResult)
        {
            m_Log.Trace("ShowInfoMessage(controlResult = '{0}')", controlResult);
            // String.Split always returns at least one element, so mes1 is the text before the
            // first '\r'. The rest drops mes1 plus two characters, which is a "\r\n" pair. For
            // example, "OK\r\nRow 5" gives "OK" and "Row 5". A message with no '\r', such as "OK",
            // gives "OK" and an empty remainder, because 4 is not less than 2 and the whole string
            // is removed.
            string[] split = controlResult.Message.Split('\r');
            string mes1 = string.Empty;
            string mes2 = controlResult.Message;
            if (split.Length > 0)
            {
                mes1 = split[0];
                mes2 = mes2.Remove(0, mes1.Length + 2 < mes2.Length ? mes1.Length + 2 : mes2.Length);
            }
            MessageFirstLine.Text = mes1;
            Message.Text = mes2;
            Message.Font = m_NormalFont;
            Message.TextAlign = HorizontalAlignment.Left;
            Message.ForeColor = Color.White;
            MessageFirstLine.TextAlign = HorizontalAlignment.Center;
            MessageFirstLine.ForeColor = Color.White;
            MessageFirstLine.Font = m_WelcomeFont;
            // Partial use is turned off first. Only a Correct result below can turn it back on.
            PartialUsingTicketMenuItem.Enabled = false;
            // Each known status fills both boxes with its own colour and plays its own sound. An
            // unknown status falls back to system colours and plays nothing.
            switch(controlResult.Status)
            {
                case StatusEnum.ErrorTransaction:
                    Message.BackColor = m_ErrorTransactionColor;
                    MessageFirstLine.BackColor = Message.BackColor;
                    SoundPlayer.Play(m_ErrorTransactionSound);
                    break;
                case StatusEnum.ErrorCinema:
                    Message.BackColor = m_ErrorCinemaColor;
                    MessageFirstLine.BackColor = Message.BackColor;
                    SoundPlayer.Play(m_ErrorCinemaSound);
                    break;
                case StatusEnum.ErrorUsedTicket:
                    Message.BackColor = m_ErrorUsedTicketColor;
                    MessageFirstLine.BackColor = Message.BackColor;
                    SoundPlayer.Play(m_ErrorUsedTicketSound);
                    break;
                case StatusEnum.ErrorEventNotStarted:
                    Message.BackColor = m_ErrorEventNotStartedColor;
                    MessageFirstLine.BackColor = Message.BackColor;
                    SoundPlayer.Play(m_ErrorEventNotStartedSound);
                    break;
                case StatusEnum.ErrorEventEnded:
                    Message.BackColor = m_ErrorEventEndedColor;
                    MessageFirstLine.BackColor = Message.BackColor;
                    SoundPlayer.Play(m_ErrorEventEndedSound);
                    break;
                case StatusEnum.ErrorGate:
                    Message.BackColor = m_ErrorGateColor;
                    MessageFirstLine.BackColor = Message.BackColor;
                    SoundPlayer.Play(m_ErrorGateSound);
                    break;
                case StatusEnum.Correct:
                    Message.BackColor = m_CorrectColor;
                    MessageFirstLine.BackColor = Message.BackColor;
                    // Enabled only for multi-ticket results. For example, a TicketCount of 2
                    // enables partial use, and 1 leaves it disabled.
                    PartialUsingTicketMenuItem.Enabled = controlResult.TicketCount > 1;
                    SoundPlayer.Play(m_CorrectSound);
                    break;
                default:
                    Message.ForeColor = SystemColors.WindowText;
                    Message.BackColor = SystemColors.Window;
                    MessageFirstLine.BackColor = Message.BackColor;
                    break;
            }
        }

        private void ShowMainForm(string url)
        {
            m_Log.Trace("ShowMainForm(url = '{0}')", url);
            try
            {
                // The timer is paused so that TimerTick does not pull focus or call the service
                // while the modal page is open.
                m_Timer.Enabled = false;
                using (var mainForm = new MainForm())
                {
                    mainForm.Url = url;
                    // An Abort result from MainForm closes this form as well.
                    if (mainForm.ShowDialog() == DialogResult.Abort)
                        Close();

                    m_Log.Debug("ShowMainForm BarcodeId = '{0}'", mainForm.BarcodeId);
                    m_Bid = mainForm.BarcodeId.Trim();
                    // A barcode returned from the page is checked as if it had been scanned. With
                    // no barcode, the screen goes back to the welcome view.
                    if(mainForm.BarcodeId.Length > 0)
                    {
                        // Checked as a scan, so a failed call asks Retry/Cancel as well.
                        BarInput.Text = mainForm.BarcodeId;
                        CheckBarcode();
                    }
                    else
                        ShowWelcomeMessage();
                }
            }
            finally
            {
                m_Timer.Enabled = true;
            }
        }

        private void MenuItemClick(object sender, EventArgs e)
        {
            m_Log.Trace("MenuItemClick(sender, e)");
            // All four menu items share this handler, and it dispatches on the sender reference.
            // Partial use runs only when a barcode has been stored.
            if (sender == AdminPanelMenuItem)
                ShowAdminPanelForm();
            else if (sender == ManualSearchMenuItem)
                ShowMainForm(string.Format(Resources.ManualSearchUrlMask, Url));
            else if (sender == PartialUsingTicketMenuItem && m_Bid.Trim().Length > 0)
                ShowMainForm(string.Format(Resources.PartialUsingTicketUrlMask, Url, m_Bid));
            else if (sender == ZoneExitMenuItem)
                ShowMainForm(string.Format(Resources.ZoneExitUrlMask, Url));
        }

        private void ShowAdminPanelForm()
        {
            m_Log.Trace("ShowAdminPanelForm()");
            try
            {

                m_Timer.Enabled = false;
                // The admin panel gets the current Gate and the shared service proxy. Its Gate is
                // read back afterwards, because the gate may have changed.
                using (var adminPanelForm = new AdminPanelForm(Gate, m_TicketControl))
                {
                    if (adminPanelForm.ShowDialog() == DialogResult.Abort)
                        Close();

                    Gate = adminPanelForm.Gate;
                }
                // Refreshes the gate name in the menu and clears the old result, since it may
                // belong to a different gate.
                GateNameMenuItem.Text = string.Format(Resources.GateNameMask, Gate.Name);
                ShowWelcomeMessage();
            }
            catch (Exception e)
            {
                // The gate list could not be fetched.
                m_Log.Error(e);
                var close = CloseWarrning();
                if (!close)
                {
                    Wifi.EnableOnlyWifi();
                    var urlMask = string.Empty;
                    long gateId = -1;
                    var adminPassword = string.Empty;
                    StartForm.LoadConfigData(ref urlMask, ref gateId, ref adminPassword);
                    ShowAdminPanelForm();
                }
                else
                    Close();
            }
            finally
            {
                // Runs at every level of recursion, so the timer is restarted once the outermost
                // call ends.
                m_Timer.Enabled = true;
            }
        }
    }
}
