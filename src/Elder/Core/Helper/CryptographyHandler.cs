/*
 * Delegate type for a callback that is handed a CryptoStream to work with.
 */
using System.Security.Cryptography;

namespace Elder.Core.Helper
{
    public delegate void CryptographyHandler(CryptoStream stream);
}
