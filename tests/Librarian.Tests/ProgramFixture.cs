using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Seagull.BtSystem.Support;

namespace Librarian.Tests
{
    /// <summary>
    /// Opens the main window as Program.Main does once past the licence check, with the edition
    /// flags a licensed job needs, and answers modal dialogs as a user would.
    /// </summary>
    internal static class ProgramFixture
    {
        /// <summary>
        /// Shows the main window on the test's vault and waits until its first refresh has filled
        /// the panes.
        /// </summary>
        public static VaultManagerForm OpenMainForm(bool validTrial = true)
        {
            VaultManagerForm form = new VaultManagerForm(BtEdition.EnterpriseAutomation, validTrial, false);
            CloseForgottenDialogs(form);
            form.Show();
            WaitFor(() => form.IsPopulated && form.DirectoryPane.CurrentSelected != null);
            DoEvents(200);
            return form;
        }

        /// <summary>
        /// A dialog that no test answers would block the run: while the main window is open, any
        /// other window still shown after 30 seconds is closed, so that the test fails instead.
        /// </summary>
        private static void CloseForgottenDialogs(VaultManagerForm mainForm)
        {
            Dictionary<Form, DateTime> seen = new Dictionary<Form, DateTime>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 1000;
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (open == mainForm || !open.Visible)
                        continue;
                    if (!seen.ContainsKey(open))
                        seen[open] = DateTime.UtcNow;
                    else if (DateTime.UtcNow - seen[open] > TimeSpan.FromSeconds(30))
                        open.Close();
                }
            };
            mainForm.FormClosed += delegate { timer.Dispose(); };
            timer.Start();
        }

        /// <summary>
        /// Pumps the message loop until the condition holds; a test fails when it never does.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int timeoutMilliseconds = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMilliseconds)
                    throw new TimeoutException("The condition was not met in time.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Pumps the message loop for a while, so that posted work (background tasks completing,
        /// BeginInvoke'd updates) runs.
        /// </summary>
        public static void DoEvents(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Answers every other window shown while the main window is open with its first button,
        /// and lists each, so that a test can count the warnings it got.
        /// </summary>
        public static System.Windows.Forms.Timer AnswerEvery(Form mainForm, List<Form> answered)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != mainForm && f.Visible);
                if (dialog != null && !answered.Contains(dialog))
                {
                    answered.Add(dialog);
                    dialog.Controls.OfType<Button>().First().PerformClick();
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Answers the next dialog of type T once it is shown: a timer on the UI thread finds it in
        /// Application.OpenForms and hands it to the answer, which sets its controls and clicks a
        /// button. Returns the timer, so a test can stop it when no dialog is expected any more.
        /// </summary>
        public static System.Windows.Forms.Timer Answer<T>(Action<T> answer) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    T dialog = open as T;
                    if (dialog != null && dialog.Visible)
                    {
                        timer.Stop();
                        timer.Dispose();
                        answer(dialog);
                        return;
                    }
                }
            };
            timer.Start();
            return timer;
        }
    }
}
