/*
 * Drives the real control form against TicketService, started in-process on a free loopback port
 * once for the whole class through the static Url initializer. Private controls and handlers are
 * reached by reflection through Get and Call, and Scan imitates a barcode read by filling BarInput
 * and sending Enter to its key handler. Dialogs that would block a test are answered from a
 * WinForms timer, whose Tick still fires while a modal dialog pumps messages. To force a
 * connection failure a test points form.Url at a fresh port nobody listens on, then restores Url
 * before answering Retry.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using RalvaVik.Properties;
using Xunit;

namespace RalvaVik.Tests
{
    /// <summary>
    /// The control screen against the ticket service stand-in, started here on a free port.
    /// </summary>
    public class ControlScreenTests
    {
        /// <summary>
        /// Static, so every test shares one service and its ticket state: a ticket used in one test
        /// stays used in the others, which is why each test scans its own codes.
        /// </summary>
        private static readonly string Url = StartService();

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; it is released at once, so it is only
            // likely, not certain, to be free when used next.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static string StartService()
        {
            var port = FreePort();
            // TicketService reads its gates, tickets and colours from Data.txt in the test's base
            // directory.
            new TicketControlServer.TicketService().Start(port);
            return "http://127.0.0.1:" + port;
        }

        private static T Get<T>(object form, string field)
        {
            // Finds private instance fields only; a wrong name makes GetField return null and the
            // GetValue call throw NullReferenceException.
            return (T)form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static object Call(object form, string method, params object[] args)
        {
            // An exception thrown inside the called method reaches the test wrapped in
            // TargetInvocationException.
            return form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
        }

        private static void Scan(BaseControlForm form, string input)
        {
            Get<TextBox>(form, "BarInput").Text = input;
            // '\r' is the Enter key that makes the handler submit the text; the sender is not
            // used, so null is passed.
            Call(form, "BarInput_KeyPress", null, new KeyPressEventArgs('\r'));
        }

        [Fact]
        public void StartShowsGateAndWelcomeAndWritesSounds()
        {
            // The folder is deleted first so the count at the end only sees files written by this
            // start.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Kontrola biletowa");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);

            // The form makes its service calls in the constructor, so the assertions can follow
            // straight away without showing it.
            using (var form = new BaseControlForm(Url, 1, new StartForm()))
            {
                Assert.Equal("Bramka: Bramka główna", Get<MenuItem>(form, "GateNameMenuItem").Text);
                Assert.Equal(Resources.WelcomeMessage, Get<TextBox>(form, "MessageFirstLine").Text);
            }
            // One file for each of the seven StatusEnum members, each larger than 44 bytes, the
            // size of a WAV header with no samples; the service's tones are 44 header bytes plus
            // 4000 sample bytes.
            Assert.Equal(7, Directory.GetFiles(folder, "*.wav").Count(f => new FileInfo(f).Length > 44));
        }

        [Fact]
        public void ScanShowsVerdictInStatusColour()
        {
            using (var form = new BaseControlForm(Url, 1, new StartForm()))
            {
                var firstLine = Get<TextBox>(form, "MessageFirstLine");
                var message = Get<TextBox>(form, "Message");
                var partialUse = Get<MenuItem>(form, "PartialUsingTicketMenuItem");

                // The first scan of 1001 is expected to be Correct, and the service marks the
                // ticket used.
                Scan(form, "1001");
                Assert.Equal("Bilet poprawny", firstLine.Text);
                Assert.StartsWith("Wydarzenie: Koncert noworoczny", message.Text);
                // Compared as ARGB ints because Color equality also compares names, so a named
                // green would not equal the same colour built from a number.
                Assert.Equal(Color.FromArgb(unchecked((int)0xFF008000)).ToArgb(), message.BackColor.ToArgb());
                Assert.True(partialUse.Enabled);
                // A handled scan clears the input box for the next one.
                Assert.Equal(string.Empty, Get<TextBox>(form, "BarInput").Text);

                // The same code again now gives ErrorUsedTicket, which the service checks only
                // after place and time.
                Scan(form, "1001");
                Assert.Equal("Bilet już wykorzystany", firstLine.Text);
                Assert.Equal(unchecked((int)0xFFA08000), firstLine.BackColor.ToArgb());
                // Partial use is only offered after a Correct verdict.
                Assert.False(partialUse.Enabled);

                // Blank input is not sent: the last verdict stays and the box keeps the spaces.
                Scan(form, "  ");
                Assert.Equal("Bilet już wykorzystany", firstLine.Text);
                Assert.Equal("  ", Get<TextBox>(form, "BarInput").Text);
            }

            // The stand-in answers white for ErrorGate, so the form keeps its own colour.
            using (var form = new BaseControlForm(Url, 4, new StartForm()))
            {
                // The service checks the ticket before the gate, so 1002 must be a known paid
                // ticket for the gate error to show rather than ErrorTransaction.
                Scan(form, "1002");
                Assert.Equal("Nieznana lub nieaktywna bramka", Get<TextBox>(form, "MessageFirstLine").Text);
                Assert.Equal(Color.Purple.ToArgb(), Get<TextBox>(form, "Message").BackColor.ToArgb());
            }
        }

        [Fact]
        public void ChosenGateIsSavedAndUsed()
        {
            string url = null, password = null;
            long savedGateId = 0;
            // Reads the saved gate first so the finally block can put it back into Config.txt.
            StartForm.LoadConfigData(ref url, ref savedGateId, ref password);
            try
            {
                using (var form = new BaseControlForm(Url, 1, new StartForm()))
                {
                    // A gate that the service doesn't list leaves the placeholder selected.
                    var unlisted = new Gate(new TicketControlService.Gate { Id = 99, Name = "Stara" });
                    using (var panel = new AdminPanelForm(unlisted, Get<TicketControlService.TicketControl>(form, "m_TicketControl")))
                    {
                        Call(panel, "BtnSelectGate_Click", null, EventArgs.Empty);
                        // -1 is the id of the placeholder entry.
                        Assert.Equal(-1, panel.Gate.Id);
                    }

                    // The first try finds the service down and is answered with Retry.
                    form.Url = "http://127.0.0.1:" + FreePort();
                    string[] listed = null;
                    var selected = -1;
                    AdminPanelForm shown = null;
                    // Ticks every 100 ms, also inside the modal loops of the retry dialog and the
                    // admin panel.
                    var timer = new Timer { Interval = 100, Enabled = true };
                    timer.Tick += (sender, e) =>
                    {
                        // shown keeps the panel so its own timer can be checked after it has
                        // closed.
                        var panel = shown = Application.OpenForms.OfType<AdminPanelForm>().FirstOrDefault();
                        // Before the panel appears, any other open form is taken to be the
                        // connection-problem dialog.
                        var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                        if (panel == null && dialog != null)
                        {
                            // Url is restored before answering Retry so the retried gate-list call
                            // reaches the service.
                            form.Url = Url;
                            dialog.DialogResult = DialogResult.Retry;
                        }
                        if (panel == null)
                            return;
                        // Stops the ticks so the handler does not act again while the panel
                        // closes.
                        timer.Enabled = false;
                        var gates = Get<ComboBox>(panel, "CbSelectGate");
                        listed = gates.Items.Cast<Gate>().Select(g => g.Name).ToArray();
                        selected = gates.SelectedIndex;
                        // Index 3 is 'Sala kameralna' in the list asserted below, where index 0 is
                        // the placeholder, so gate 3 is chosen.
                        gates.SelectedIndex = 3;
                        Call(panel, "BtnSelectGate_Click", null, EventArgs.Empty);
                    };
                    // Blocks until the panel closes, with the timer doing the answering meanwhile.
                    Call(form, "ShowAdminPanelForm");
                    timer.Dispose();
                    Assert.False(Get<Timer>(shown, "m_Timer").Enabled);

                    Assert.Equal(new[] { Resources.GateNameNoSelect, "Bramka główna", "Bramka boczna", "Sala kameralna", "Wejście VIP" }, listed);
                    // Index 1 is 'Bramka główna', the gate the form was opened with.
                    Assert.Equal(1, selected);
                    Assert.Equal("Bramka: Sala kameralna", Get<MenuItem>(form, "GateNameMenuItem").Text);

                    // 2001 is expected Correct at the newly chosen gate, which shows the form now
                    // checks against it.
                    Scan(form, "2001");
                    Assert.Equal("Bilet poprawny", Get<TextBox>(form, "MessageFirstLine").Text);
                }

                string url2 = null, password2 = null;
                long gateId = 0;
                StartForm.LoadConfigData(ref url2, ref gateId, ref password2);
                // The choice was written to Config.txt while the URL and password lines stayed as
                // they were.
                Assert.Equal(3, gateId);
                Assert.Equal(url, url2);
                Assert.Equal(password, password2);
            }
            finally
            {
                // Puts the original gate back so the next run starts from the same config.
                StartForm.SaveConfigData(savedGateId);
            }
        }

        [Fact]
        public void BarcodeFromManualSearchIsCheckedAfterRetry()
        {
            using (var form = new BaseControlForm(Url, 1, new StartForm()))
            {
                // The first service call from the manual search then fails and opens the
                // connection-problem dialog.
                form.Url = "http://127.0.0.1:" + FreePort();
                var timer = new Timer { Interval = 100, Enabled = true };
                timer.Tick += (sender, e) =>
                {
                    // LastOrDefault takes the newest form, so a dialog opened over MainForm is
                    // handled before MainForm itself.
                    var open = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != form);
                    if (open is MainForm)
                    {
                        // What the page's default.aspx?bid=1004 gives; Mono's browser never gets there.
                        typeof(MainForm).GetProperty("BarcodeId").SetValue(open, "1004");
                        open.Close();
                    }
                    else if (open != null)
                    {
                        timer.Enabled = false;
                        form.Url = Url;
                        open.DialogResult = DialogResult.Retry;
                    }
                };
                // Blocks until MainForm and any dialogs are closed by the timer.
                Call(form, "ShowMainForm", Url + "/TicketSearch.aspx");
                timer.Dispose();
                // After the retry, barcode 1004 from the search page was checked and accepted.
                Assert.Equal("Bilet poprawny", Get<TextBox>(form, "MessageFirstLine").Text);
                Assert.True(Get<MenuItem>(form, "PartialUsingTicketMenuItem").Enabled);
            }
        }

        [Fact]
        public void RetriedColourCallGivesTheServiceColour()
        {
            using (var form = new BaseControlForm(Url, 1, new StartForm()))
            {
                form.Url = "http://127.0.0.1:" + FreePort();
                // Answers the connection-problem dialog with Retry once the service is back.
                var timer = new Timer { Interval = 100, Enabled = true };
                timer.Tick += (sender, e) =>
                {
                    var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                    if (dialog == null)
                        return;
                    timer.Enabled = false;
                    form.Url = Url;
                    dialog.DialogResult = DialogResult.Retry;
                };
                // Red is the colour given as the fallback; the call first fails against the dead
                // port.
                var color = (Color)Call(form, "GetColorInfo", TicketControlService.StatusEnum.ErrorTransaction, Color.Red);
                timer.Dispose();
                // The service's colour for ErrorTransaction, not the red fallback, shows that the
                // retried call reached the service.
                Assert.Equal(unchecked((int)0xFFD00000), color.ToArgb());
            }
        }
    }
}
