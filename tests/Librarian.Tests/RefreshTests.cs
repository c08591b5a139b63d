using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AxXtremeReportControl;
using Seagull.Librarian.Core;
using Seagull.Librarian.Refresh;
using Xunit;

namespace Librarian.Tests
{
    /// <summary>
    /// The panes follow the vault through the data manager: VaultManagerForm.RefreshView and the
    /// polling bring the vault's changes into the real panes.
    /// </summary>
    public class RefreshTests
    {
        [Fact]
        public void NewAndRemovedItems_ReachTheirPanes_AndARefreshWithNothingChangedSendsNothing()
        {
            Ui.OnMainForm(form =>
            {
                Vault.MakeDirectory("vault://Labels");
                Ui.Put("vault://Labels/a.btw", "one");
                Ui.Refresh(form, () => Ui.Folders(form).Contains("vault://Labels"));
                Assert.True(form.DirectoryPane.SelectDirectory("vault://Labels"));
                ProgramFixture.WaitFor(() => Ui.Files(form).Contains("vault://Labels/a.btw"));
                form.HistoryPane.SetCurrentFile("vault://Labels/a.btw");
                ProgramFixture.WaitFor(() => Ui.History(form).Count == 1);
                Assert.Equal(new[] { "vault://", "vault://Labels" }, Ui.Folders(form));
                // The form asks for every property, the content among them.
                Assert.Equal("one", Ui.Text(form.DataManager.GetVaultItem("vault://Labels/a.btw").FileData));

                RefreshChanges nothing = form.DataManager.FullRefresh();
                Assert.Empty(nothing.Directories.Items.Concat(nothing.Files.Items).Concat(nothing.Transactions.Items));

                // Made by another instance: a folder inside the folder and a new revision.
                Vault.MakeDirectory("vault://Labels/Old");
                Ui.Put("vault://Labels/a.btw", "two");
                Ui.Refresh(form, () => Ui.Folders(form).Contains("vault://Labels/Old") && Ui.History(form).Count == 2);
                Assert.Equal(2, Ui.Record(form.FilesPane, "fileReportControl", "vault://Labels/a.btw")[1].Value);

                Vault.Delete("vault://Labels/a.btw");
                Vault.Purge("vault://Labels/a.btw");
                Vault.Delete("vault://Labels/Old");
                Ui.Refresh(form, () => !Ui.Folders(form).Contains("vault://Labels/Old") && Ui.Files(form).Count == 0);
                Assert.Empty(Ui.History(form));
                Assert.Null(form.DataManager.GetVaultItem("vault://Labels/a.btw"));
            });
        }

        [Fact]
        public void ShowDeletedItems_BringsDeletedItemsInAndTakesThemOut_AndIconsShowLockAndDeletion()
        {
            Ui.OnMainForm(form =>
            {
                Vault.MakeDirectory("vault://Gone/Inner");
                Vault.Delete("vault://Gone");
                Ui.Put("vault://Live/kept.btw", "k");
                Ui.Put("vault://Live/removed.btw", "r");
                Vault.Delete("vault://Live/removed.btw");
                Vault.MakeDirectory("vault://Held");
                Vault.Lock("vault://Held");
                Ui.Put("vault://top.btw", "t");
                Ui.Refresh(form, () => Ui.Folders(form).Contains("vault://Held"));
                Assert.True(form.DirectoryPane.SelectDirectory("vault://Live"));
                ProgramFixture.WaitFor(() => Ui.Files(form).Count == 1);
                Assert.DoesNotContain("vault://Gone", Ui.Folders(form));
                Assert.Equal(2, Ui.Node(form, "vault://Held").ImageIndex);

                ToolStripMenuItem showDeleted = Ui.Field<ToolStripMenuItem>(form, "vaultMenu_View_ShowDeletedItemsToolStripMenuItem");
                showDeleted.PerformClick();
                ProgramFixture.WaitFor(() => Ui.Folders(form).Contains("vault://Gone/Inner") && Ui.Files(form).Count == 2);
                Assert.Equal(3, Ui.Node(form, "vault://Gone").ImageIndex);
                Assert.True(form.DataManager.GetVaultItem("vault://Live/removed.btw").IsDeleted);

                showDeleted.PerformClick();
                ProgramFixture.WaitFor(() => !Ui.Folders(form).Contains("vault://Gone") && Ui.Files(form).Count == 1);

                // View > Refresh redraws from the root: everything is sent again.
                form.RefreshView(true);
                ProgramFixture.WaitFor(() => Ui.Folders(form).Contains("vault://Held") && Ui.Files(form).SequenceEqual(new[] { "vault://top.btw" }));
            });
        }

        [Fact]
        public void Polling_BringsInWhatAnotherInstanceAdds_AndStoppingDoesNotWaitForAPollInFlight()
        {
            Ui.OnMainForm(form =>
            {
                form.DataManager.RefreshInterval = 200;
                form.DataManager.Start();
                Vault.MakeDirectory("vault://Polled");
                ProgramFixture.WaitFor(() => Ui.Folders(form).Contains("vault://Polled"), 3000);

                ManualResetEvent inPoll = new ManualResetEvent(false);
                ManualResetEvent release = new ManualResetEvent(false);
                int pollThread = 0;
                RefreshedEventHandler block = (sender, changes, ex) =>
                {
                    pollThread = Thread.CurrentThread.ManagedThreadId;
                    inPoll.Set();
                    release.WaitOne();
                };
                form.DataManager.Refreshed += block;
                Assert.True(inPoll.WaitOne(3000));
                Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, pollThread);

                // Suppressing updates stops polling while holding the lock the form's own handler
                // needs. The timer lets the poll go in any case, so that a Stop that waited would
                // end, late.
                using (new System.Threading.Timer(state => release.Set(), null, 3000, Timeout.Infinite))
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    form.SuppressUpdate(true);
                    Assert.True(watch.ElapsedMilliseconds < 1000);
                    form.DataManager.Refreshed -= block;
                    release.Set();
                    form.SuppressUpdate(false);
                }

                // More than twelve polled change sets wait while updates are suppressed, and reach
                // the panes once updates are released.
                form.SuppressUpdate(true);
                Vault.MakeDirectory("vault://Flooded");
                List<RefreshChanges> polled = Enumerable.Range(0, 13).Select(i => form.DataManager.FullRefresh()).ToList();
                Task flood = Task.Run(() => polled.ForEach(changes => Ui.Call(form, "_dataManager_Refreshed", form.DataManager, changes, null)));
                ProgramFixture.WaitFor(() => flood.IsCompleted);
                flood.Wait();
                ProgramFixture.DoEvents(200);
                Assert.DoesNotContain("vault://Flooded", Ui.Folders(form));
                form.SuppressUpdate(false);
                Assert.Contains("vault://Flooded", Ui.Folders(form));
            });
        }
    }

    /// <summary>
    /// Drives the main window on a vault of the test's own and reads what its panes show.
    /// </summary>
    internal static class Ui
    {
        public static void OnMainForm(Action<VaultManagerForm> test)
        {
            using (new TestVault())
            {
                VaultManagerForm form = ProgramFixture.OpenMainForm();
                try
                {
                    // The view saved by an earlier window may show deleted items.
                    ToolStripMenuItem showDeleted = Field<ToolStripMenuItem>(form, "vaultMenu_View_ShowDeletedItemsToolStripMenuItem");
                    if (showDeleted.Checked)
                        showDeleted.PerformClick();
                    test(form);
                }
                finally
                {
                    form.ShowDeletedItems = false;
                    form.DataManager.Stop();
                    form.Close();
                    form.Dispose();
                }
            }
        }

        /// <summary>
        /// Refreshes as the program's commands do and waits until the panes show the outcome.
        /// </summary>
        public static void Refresh(VaultManagerForm form, Func<bool> shown)
        {
            form.RefreshView(false);
            ProgramFixture.WaitFor(shown);
        }

        /// <summary>
        /// Runs a command that reports through a completion handler and waits for it.
        /// </summary>
        public static void Run(Action<TaskCompletedEventHandler> command)
        {
            bool done = false;
            Exception error = null;
            command((sender, args, ex) => { error = ex; done = true; });
            ProgramFixture.WaitFor(() => done);
            Assert.Null(error);
        }

        /// <summary>
        /// Puts a file the way another instance would, as plain text.
        /// </summary>
        public static void Put(string path, string text)
        {
            Vault.Put(path, new VaultItem { FileData = System.Text.Encoding.UTF8.GetBytes(text), Comment = text });
        }

        public static string Text(byte[] data)
        {
            return System.Text.Encoding.UTF8.GetString(data);
        }

        public static VaultItem Get(string path)
        {
            return Vault.Get(path, VaultItem.Property.FileData);
        }

        /// <summary>
        /// The file's transactions as the history pane lists them.
        /// </summary>
        public static List<VaultItem> HistoryOf(string path)
        {
            DataManager data = new DataManager();
            data.SetHistoryPath(path);
            return data.Refresh(new[] { ItemType.History }).Transactions.Items.Select(i => i.Data).OrderBy(t => t.Transaction).ToList();
        }

        /// <summary>
        /// Answers the next message box with the button given.
        /// </summary>
        public static void AnswerMessageBox(DialogResult answer)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().DeclaringType == typeof(MessageBox));
                if (box != null)
                {
                    timer.Dispose();
                    box.DialogResult = answer;
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Answers the next dialog by clicking its okButton, after setting its controls.
        /// </summary>
        public static void AnswerOk<T>(Action<T> fill = null) where T : Form
        {
            ProgramFixture.Answer<T>(dialog =>
            {
                if (fill != null)
                    fill(dialog);
                ((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
            });
        }

        /// <summary>
        /// Types the name into the folder tree's open label editor and ends the edit.
        /// </summary>
        public static void EditLabel(VaultManagerForm form, string text)
        {
            TreeView tree = Field<TreeView>(form.DirectoryPane, "directoryTreeView");
            tree.Controls.OfType<TextBox>().Single(box => box.Visible).Text = text;
            All(tree.Nodes).Single(node => node.IsEditing).EndEdit(false);
        }

        public static void Invoke(object owner, string handler)
        {
            Call(owner, handler, null, EventArgs.Empty);
        }

        /// <summary>
        /// Runs a private handler of a pane or of the main window, as its menu item or key would.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        public static List<string> Folders(VaultManagerForm form)
        {
            return All(Field<TreeView>(form.DirectoryPane, "directoryTreeView").Nodes).Select(n => n.Name).ToList();
        }

        public static TreeNode Node(VaultManagerForm form, string path)
        {
            return Field<TreeView>(form.DirectoryPane, "directoryTreeView").Nodes.Find(path, true).Single();
        }

        public static List<string> Files(VaultManagerForm form)
        {
            return Field<AxReportControl>(form.FilesPane, "fileReportControl").Records.Select(r => (string)r.Tag).ToList();
        }

        public static List<string> History(VaultManagerForm form)
        {
            return Field<AxReportControl>(form.HistoryPane, "historyReportControl").Records.Select(r => (string)r.Tag).ToList();
        }

        public static XtremeReportControl.ReportRecord Record(Control pane, string control, string key)
        {
            return Field<AxReportControl>(pane, control).Records.Single(r => (string)r.Tag == key);
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
        }
    }
}
