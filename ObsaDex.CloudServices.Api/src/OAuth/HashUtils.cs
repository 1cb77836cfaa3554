/*
 * Hashes a string's UTF-16 bytes with SHA-512 and returns uppercase hex pairs joined by hyphens,
 * so the 64 hash bytes give a 191-character string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ObsaDex.CloudServices.Api.OAuth
{
    internal static class HashUtils
    {
        public static string HashStringWithSHA512(string str)
        {
            using (var sha512 = new SHA512Managed())
            {
                byte[] source = Encoding.Unicode.GetBytes(str);
                byte[] hashBytes = sha512.ComputeHash(source);
                String hash = BitConverter.ToString(hashBytes);
                return hash;
            }
        }
    }
}
