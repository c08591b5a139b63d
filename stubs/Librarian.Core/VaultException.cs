// Replaces Seagull.Librarian.Core.VaultException (working replacement): the error the vault throws,
// with the codes the folder tree handles.
using System;

namespace Seagull.Librarian.Core
{
    public class VaultException : Exception
    {
        public enum Code
        {
            InvalidPath,
            DirectoryAlreadyExists,
            DirectoryPathAlreadyExists,
            PathContainsReservedFileNameChar
        }

        public VaultException(string message, Code code, string path) : base(message)
        {
            ExceptionCode = code;
            Path = path;
        }

        public Code ExceptionCode { get; private set; }
        public string Path { get; private set; }
    }
}
