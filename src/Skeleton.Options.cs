// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Seagull.Librarian.Core;

namespace Librarian
{
    public static class VaultManagerSettings
    {
        public static GeneralSettings GeneralSettings { get { throw new NotImplementedException(); } }
        public static VaultSettings VaultSettings { get { throw new NotImplementedException(); } }
    }

    public class ViewSettingsForm : Form
    {
        public int DataPollingInterval { get { throw new NotImplementedException(); } }
        public bool DataPollingEnabled { get { throw new NotImplementedException(); } }
    }

    public class SystemSetupForm : Form
    {
        public bool ConfirmOnCheckOut { get; set; }
        public bool RequireCommentOnCheckIn { get; set; }
        public bool PromptForCheckIn { get; set; }
    }

    public class FileStateMappingForm : Form
    {
        public FileStateMappingForm(List<uFileState> removedInUse, List<uFileState> remaining) { throw new NotImplementedException(); }
        public void GetDeletedStatesMap(out Dictionary<int, int> map) { throw new NotImplementedException(); }
    }

    public class UnusedStatesForm : Form
    {
        public List<uFileState> States { set { throw new NotImplementedException(); } }
    }

    public class uFileState
    {
        public uFileState() { }
        public uFileState(FileState state) { throw new NotImplementedException(); }
        public uFileState(string name, int id) { throw new NotImplementedException(); }
        public string Name { get; set; }
        public int ID { get; set; }
        public bool Published { get; set; }
        public bool AllowOnAddOrCheckIn { get; set; }
        public bool DefaultOnAddAndCheckIn { get; set; }
        public bool IsInUse { get; set; }
        public int[] AllowedPreviousStates { get { throw new NotImplementedException(); } }
        public bool IsAnAllowedPreviousState(int id) { throw new NotImplementedException(); }
        public void AddAllowedPreviousState(int id) { throw new NotImplementedException(); }
        public void RemoveAllowedPreviousState(int id) { throw new NotImplementedException(); }
        public void UpdateAllowedPreviousStates(Dictionary<int, int> oldToNew) { throw new NotImplementedException(); }
        public bool IsCreated { get; private set; }
        public bool IsRenamed { get; private set; }
        public bool PropertiesChanged { get; private set; }
        public void ResetChangeFlags() { throw new NotImplementedException(); }
        public void SetPropertiesChanged() { throw new NotImplementedException(); }
    }

    public class WorkflowSettings
    {
        public WorkflowSettings() { }
        public WorkflowSettings(int version) { throw new NotImplementedException(); }
        public bool FileStatesSpecified { get; set; }
        public List<uFileState> FileStates { get; set; }
        public void Export(string fileName) { throw new NotImplementedException(); }
        public static WorkflowSettings Import(string fileName) { throw new NotImplementedException(); }
    }
}
