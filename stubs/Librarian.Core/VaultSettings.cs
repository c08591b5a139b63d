// Replaces the vault's system setup settings (working replacement): three flags kept in the vault
// database, so that they hold for every user of the vault.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seagull.Librarian.Core
{
    public class VaultSettings
    {
        public bool ConfirmOnCheckOut { get; set; }
        public bool RequireCommentOnCheckIn { get; set; }
        public bool PromptForCheckIn { get; set; }

        /// <summary>
        /// Reads the flags from the vault; a flag never saved is false.
        /// </summary>
        public void Load()
        {
            using (VaultDatabase db = new VaultDatabase(false))
            {
                Dictionary<string, string> values = db.Query(r => new KeyValuePair<string, string>(r.GetString(0), r.GetString(1)),
                    "SELECT name, value FROM settings").ToDictionary(p => p.Key, p => p.Value);
                ConfirmOnCheckOut = Read(values, "ConfirmOnCheckOut");
                RequireCommentOnCheckIn = Read(values, "RequireCommentOnCheckIn");
                PromptForCheckIn = Read(values, "PromptForCheckIn");
            }
        }

        public void Save()
        {
            using (VaultDatabase db = new VaultDatabase(true))
            {
                Write(db, "ConfirmOnCheckOut", ConfirmOnCheckOut);
                Write(db, "RequireCommentOnCheckIn", RequireCommentOnCheckIn);
                Write(db, "PromptForCheckIn", PromptForCheckIn);
                db.Commit();
            }
        }

        private static bool Read(Dictionary<string, string> values, string name)
        {
            string value;
            return values.TryGetValue(name, out value) && value == "1";
        }

        private static void Write(VaultDatabase db, string name, bool value)
        {
            db.Execute("INSERT OR REPLACE INTO settings (name, value) VALUES (@name, @value)", "@name", name, "@value", value ? "1" : "0");
        }
    }
}
