/*
 * Keeps all tables as child elements of one XML file beside the program, loading it afresh for
 * every read and saving it after every change. One lock covers every load-modify-save cycle, so
 * two changes in this process never interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace BraveNor.LIMS.ServicesLibrary
{
    internal static class LimsData
    {
        private static readonly object Sync = new object();
        private static readonly string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LimsData.xml");

        /// <summary>
        /// Rows come from a fresh load, so editing them changes nothing on disk; use Change for
        /// that.
        /// </summary>
        public static List<XElement> Rows(string table)
        {
            lock (Sync)
            {
                return XDocument.Load(FilePath).Root.Elements(table).ToList();
            }
        }

        /// <summary>
        /// If change throws, Save is skipped and the file keeps its previous content.
        /// </summary>
        public static void Change(Action<XElement> change)
        {
            lock (Sync)
            {
                XDocument document = XDocument.Load(FilePath);
                change(document.Root);
                document.Save(FilePath);
            }
        }

        public static long Insert(XElement row)
        {
            long id = 0;
            Change(root =>
            {
                // The next ID is one above the highest ID among elements with this name, e.g. IDs
                // 1, 2 and 5 give 6; an empty table gives 1.
                id = root.Elements(row.Name).Select(x => (long)x.Attribute("ID")).DefaultIfEmpty(0).Max() + 1;
                row.SetAttributeValue("ID", id);
                root.Add(row);
            });
            return id;
        }

        public static void CheckUser(string userName, string password)
        {
            if (!Rows("User").Any(x => (string)x.Attribute("UserName") == userName && (string)x.Attribute("PasswordHash") == Hash(password, (string)x.Attribute("Salt"))))
            {
                throw new UnauthorizedAccessException("Wrong user name or password for user " + userName);
            }
        }

        private static string Hash(string password, string salt)
        {
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, Convert.FromBase64String(salt), 10000, HashAlgorithmName.SHA256))
            {
                return Convert.ToBase64String(pbkdf2.GetBytes(32));
            }
        }
    }
}
