// Replaces Seagull.Librarian.Core.FileState (working replacement): one workflow state as the vault
// keeps it.
namespace Seagull.Librarian.Core
{
    public class FileState
    {
        public FileState(string name, int id, bool published, bool allowOnAddOrCheckIn, bool defaultOnAddAndCheckIn, bool isInUse, int[] allowedPreviousStates)
        {
            Name = name;
            Id = id;
            Published = published;
            AllowOnAddOrCheckIn = allowOnAddOrCheckIn;
            DefaultOnAddAndCheckIn = defaultOnAddAndCheckIn;
            IsInUse = isInUse;
            AllowedPreviousStates = allowedPreviousStates;
        }

        public string Name { get; private set; }
        public int Id { get; private set; }
        public bool Published { get; private set; }
        public bool AllowOnAddOrCheckIn { get; private set; }
        public bool DefaultOnAddAndCheckIn { get; private set; }

        /// <summary>
        /// True when some revision in the vault is in this state.
        /// </summary>
        public bool IsInUse { get; private set; }

        /// <summary>
        /// The ids of the states a revision may be in before it moves to this one.
        /// </summary>
        public int[] AllowedPreviousStates { get; private set; }
    }
}
