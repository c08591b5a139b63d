// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AxXtremeReportControl;
using XtremeReportControl;

namespace Librarian.Controls
{
    public class ReportControlHelper<T>
    {
        public enum ContextMenuZoneType
        {
            DoNotShow,
            Rows,
            Header
        }

        public ReportControlHelper(AxReportControl control) { }
        public List<T> Selection { get { throw new NotImplementedException(); } }
        public void AttachContextMenu(ContextMenuStrip menu) { throw new NotImplementedException(); }
        public ContextMenuZoneType ContextMenuZone { get { throw new NotImplementedException(); } }
        public void InitializeFieldsMenu(ToolStripMenuItem fieldsMenu, string title) { throw new NotImplementedException(); }
        public void AddIcon(int id) { throw new NotImplementedException(); }
        public void AddSmallIcon(int normal, int locked, int dimmed, int @checked) { throw new NotImplementedException(); }
        public void DoPropExchange(PropExchange propExchange) { throw new NotImplementedException(); }
        public bool IsUpdating { get { throw new NotImplementedException(); } }
        public ReportRecord FindRecord(T key) { throw new NotImplementedException(); }
        public ReportRecord AddRecord(T key) { throw new NotImplementedException(); }
        public void DeleteRecord(T key) { throw new NotImplementedException(); }
        public void DeleteAllRecords(bool showProgressMessage) { throw new NotImplementedException(); }
        public void Populate() { throw new NotImplementedException(); }
        public void RecordChanged(ReportRecord record) { throw new NotImplementedException(); }
        public void RedrawChanges() { throw new NotImplementedException(); }
        public void SelectRows(List<ReportRow> rows, ReportRow focused) { throw new NotImplementedException(); }
        public void ReassignRecord(T oldKey, T newKey) { throw new NotImplementedException(); }
        public int SecondarySortOrder { set { throw new NotImplementedException(); } }
        public bool SecondarySortAscending { set { throw new NotImplementedException(); } }
        public void GroupBy(int columnIndex) { throw new NotImplementedException(); }
    }
}
