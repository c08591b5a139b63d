// Replaces the permission types of Seagull.Security (working replacement): SecurityPermission,
// FileSystemPermission, SecurityApplication and VaultPermissions, as the program names them.
using System;

namespace Seagull.Security
{
    /// <summary>
    /// The program spells "no permission" as None, Undefined and 0, and uses two names each for
    /// the read and the administration permissions.
    /// </summary>
    public enum SecurityPermission
    {
        None = 0,
        Undefined = None,
        Read,
        ReadPermission = Read,
        List,
        Put,
        Delete,
        Purge,
        ChangeOwner,
        ArbitraryMove,
        EditComment,
        AddComment,
        Admin,
        SystemAdministrationRights = Admin
    }

    /// <summary>
    /// Bits of a file query. List, Write and Read have the values the files pane tests by number.
    /// </summary>
    [Flags]
    public enum FileSystemPermission : uint
    {
        List = 0x1,
        Write = 0x2,
        CreateDirectory = 0x4,
        Read = 0x8,
        Traverse = 0x20,
        Select = 0x80,
        SynchronizeChangeAccessControlPermissions = 0x140000
    }

    public enum SecurityApplication
    {
        VaultManager,
        SeagullLibrarian
    }

    /// <summary>
    /// Getting a revision follows the files pane's rule: a published revision needs List, any
    /// other needs ChangeOwner as well.
    /// </summary>
    public static class VaultPermissions
    {
        public const SecurityPermission GetRevision = SecurityPermission.List;
        public const SecurityPermission GetAnyRevision = SecurityPermission.ChangeOwner;
        public const SecurityPermission EditComment = SecurityPermission.EditComment;
        public const SecurityPermission AddComment = SecurityPermission.AddComment;
    }
}
