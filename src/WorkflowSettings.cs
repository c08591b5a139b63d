using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Seagull.Librarian.Core;

namespace Librarian
{
    /// <summary>
    /// A workflow as it is exported to and imported from an XML file.
    /// </summary>
    public class WorkflowSettings
    {
        private List<uFileState> _fileStates = new List<uFileState>();

        public WorkflowSettings()
        {
        }

        public WorkflowSettings(int version)
        {
            Version = version;
        }

        /// <summary>
        /// The version of the file format, written by Export.
        /// </summary>
        [XmlAttribute]
        public int Version { get; set; }

        /// <summary>
        /// When false, Export leaves the states out of the file; Import sets it when the file
        /// holds them.
        /// </summary>
        [XmlIgnore]
        public bool FileStatesSpecified { get; set; }

        public List<uFileState> FileStates
        {
            get { return _fileStates; }
            set { _fileStates = value; }
        }

        public void Export(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(WorkflowSettings)).Serialize(stream, this);
            }
        }

        /// <summary>
        /// Throws FileNotFoundException when the file is missing. The states read come back as
        /// new ones (IsCreated), with no states when the file holds none.
        /// </summary>
        public static WorkflowSettings Import(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                return (WorkflowSettings)new XmlSerializer(typeof(WorkflowSettings)).Deserialize(stream);
            }
        }
    }

    /// <summary>
    /// The dialog's copy of a workflow state. It records whether it is new (IsCreated), renamed or
    /// otherwise changed, so that only the changes are sent to the vault. Two copies are equal
    /// only when they are the same object.
    /// </summary>
    [XmlType("FileState")]
    public class uFileState
    {
        private string _name;
        private bool _published;
        private bool _allowOnAddOrCheckIn;
        private bool _defaultOnAddAndCheckIn;
        private List<int> _allowedPreviousStates = new List<int>();

        /// <summary>
        /// Used by Import: a state read from a file is new to the vault.
        /// </summary>
        public uFileState()
        {
            IsCreated = true;
        }

        /// <summary>
        /// A copy of a state the vault holds.
        /// </summary>
        public uFileState(FileState state)
        {
            _name = state.Name;
            ID = state.Id;
            _published = state.Published;
            _allowOnAddOrCheckIn = state.AllowOnAddOrCheckIn;
            _defaultOnAddAndCheckIn = state.DefaultOnAddAndCheckIn;
            IsInUse = state.IsInUse;
            if (state.AllowedPreviousStates != null)
                _allowedPreviousStates.AddRange(state.AllowedPreviousStates);
        }

        /// <summary>
        /// A state the user adds.
        /// </summary>
        public uFileState(string name, int id)
        {
            _name = name;
            ID = id;
            IsCreated = true;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    IsRenamed = true;
                }
            }
        }

        public int ID { get; set; }

        public bool Published
        {
            get { return _published; }
            set { SetProperty(ref _published, value); }
        }

        public bool AllowOnAddOrCheckIn
        {
            get { return _allowOnAddOrCheckIn; }
            set { SetProperty(ref _allowOnAddOrCheckIn, value); }
        }

        public bool DefaultOnAddAndCheckIn
        {
            get { return _defaultOnAddAndCheckIn; }
            set { SetProperty(ref _defaultOnAddAndCheckIn, value); }
        }

        /// <summary>
        /// Whether files are in this state; known only from the vault, so not written to a file.
        /// </summary>
        [XmlIgnore]
        public bool IsInUse { get; set; }

        /// <summary>
        /// The ids of the states a file may come from into this one. The setter is for Import.
        /// </summary>
        [XmlArrayItem("ID")]
        public int[] AllowedPreviousStates
        {
            get { return _allowedPreviousStates.ToArray(); }
            set { _allowedPreviousStates = new List<int>(value); }
        }

        public bool IsAnAllowedPreviousState(int id)
        {
            return _allowedPreviousStates.Contains(id);
        }

        public void AddAllowedPreviousState(int id)
        {
            if (!_allowedPreviousStates.Contains(id))
            {
                _allowedPreviousStates.Add(id);
                PropertiesChanged = true;
            }
        }

        public void RemoveAllowedPreviousState(int id)
        {
            if (_allowedPreviousStates.Remove(id))
                PropertiesChanged = true;
        }

        /// <summary>
        /// Replaces each allowed previous id found in the map by its new id; the others stay.
        /// </summary>
        public void UpdateAllowedPreviousStates(Dictionary<int, int> oldToNew)
        {
            for (int index = 0; index < _allowedPreviousStates.Count; index++)
            {
                int newId;
                if (oldToNew.TryGetValue(_allowedPreviousStates[index], out newId) && newId != _allowedPreviousStates[index])
                {
                    _allowedPreviousStates[index] = newId;
                    PropertiesChanged = true;
                }
            }
        }

        [XmlIgnore]
        public bool IsCreated { get; private set; }

        [XmlIgnore]
        public bool IsRenamed { get; private set; }

        [XmlIgnore]
        public bool PropertiesChanged { get; private set; }

        public void ResetChangeFlags()
        {
            IsCreated = false;
            IsRenamed = false;
            PropertiesChanged = false;
        }

        public void SetPropertiesChanged()
        {
            PropertiesChanged = true;
        }

        private void SetProperty(ref bool field, bool value)
        {
            if (field != value)
            {
                field = value;
                PropertiesChanged = true;
            }
        }
    }
}
