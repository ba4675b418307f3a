using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Elder.Core.Helper;

namespace Elder.License
{
    /// <summary>
    /// The stored licence (Config.License): a key the licence server accepted and the id of the
    /// machine it was accepted for, kept in a file encrypted with a key made from that id.
    /// </summary>
    public class LicenseInfo
    {
        private string folder;
        private string file;
        private string key;
        private string storedKey;
        private string storedId;

        /// <summary>
        /// Reads the licence stored in the folder under the file name; without one there is no
        /// licence.
        /// </summary>
        public LicenseInfo(string folder, string fileName)
        {
            this.folder = folder;
            this.file = Path.Combine(folder, fileName);
            if (!File.Exists(file))
                return;
            try
            {
                Crypt(file, CryptoStreamMode.Read, delegate(CryptoStream stream)
                {
                    BinaryReader reader = new BinaryReader(stream);
                    storedKey = reader.ReadString();
                    storedId = reader.ReadString();
                });
            }
            catch (CryptographicException) { }
            catch (IOException) { }
        }

        /// <summary>
        /// True when the stored licence holds a key of the right form, accepted for this machine.
        /// </summary>
        public bool IsLicensed
        {
            get { return IsKey(storedKey) && storedId == LocalId; }
        }

        /// <summary>
        /// This machine's id: a hash of the machine and user names, so the same on every start.
        /// </summary>
        public string LocalId
        {
            get
            {
                byte[] hash = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "\\" + Environment.UserName));
                string hex = BitConverter.ToString(hash, 0, 10).Replace("-", string.Empty);
                return string.Join("-", hex.Substring(0, 4), hex.Substring(4, 4), hex.Substring(8, 4), hex.Substring(12, 4), hex.Substring(16, 4));
            }
        }

        /// <summary>
        /// The local check of a key's form: five groups of five letters or digits, joined by
        /// dashes. A key that passes is the one WriteToFile stores.
        /// </summary>
        public bool Validate(string key)
        {
            if (!IsKey(key))
                return false;
            this.key = key;
            return true;
        }

        /// <summary>
        /// Drops the key and the stored licence, with its file.
        /// </summary>
        public void Invalidate()
        {
            key = storedKey = storedId = null;
            File.Delete(file);
        }

        /// <summary>
        /// Stores the validated key for this machine in the file (relative to the licence folder).
        /// </summary>
        public void WriteToFile(string path)
        {
            string id = LocalId;
            Crypt(Path.Combine(folder, path), CryptoStreamMode.Write, delegate(CryptoStream stream)
            {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(key);
                writer.Write(id);
                writer.Flush();
            });
            storedKey = key;
            storedId = id;
        }

        private static bool IsKey(string key)
        {
            return key != null && Regex.IsMatch(key, @"^[0-9A-Za-z]{5}(-[0-9A-Za-z]{5}){4}\z");
        }

        /// <summary>
        /// Opens the file through a CryptoStream in the direction the handler uses it.
        /// </summary>
        private void Crypt(string path, CryptoStreamMode mode, CryptographyHandler handler)
        {
            byte[] id = Encoding.UTF8.GetBytes(LocalId);
            using (Aes aes = Aes.Create())
            using (FileStream fileStream = mode == CryptoStreamMode.Read ? File.OpenRead(path) : File.Create(path))
            {
                ICryptoTransform transform = mode == CryptoStreamMode.Read
                    ? aes.CreateDecryptor(SHA256.Create().ComputeHash(id), MD5.Create().ComputeHash(id))
                    : aes.CreateEncryptor(SHA256.Create().ComputeHash(id), MD5.Create().ComputeHash(id));
                using (CryptoStream stream = new CryptoStream(fileStream, transform, mode))
                    handler(stream);
            }
        }
    }
}
