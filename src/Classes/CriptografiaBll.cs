/*
 * Reversibly encrypts and decrypts login strings with AES and carries the ciphertext as base64.
 * The key and vector are derived once in the static constructor and shared by every instance.
 * EncryptLogin and DecryptLogin undo each other only because both use that same pair.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Gestor.Classes
{
    /// <summary>Cifra reversível do login: AES com chave e vetor fixos derivados no código, saída em base64.</summary>
    public class CriptografiaBll
    {
        private static readonly byte[] chave;
        private static readonly byte[] vetor;

        static CriptografiaBll()
        {
            using (Rfc2898DeriveBytes derivacao = new Rfc2898DeriveBytes("Gestor.CriptografiaBll", Encoding.UTF8.GetBytes("Gestor.Login"), 1000))
            {
                // The key is the first 32 bytes of the derivation stream and the vector the next
                // 16, so this order fixes both values; swapping the calls changes them and makes
                // text already encrypted unreadable.
                chave = derivacao.GetBytes(32);
                vetor = derivacao.GetBytes(16);
            }
        }

        public string EncryptLogin(string s)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform cifra = aes.CreateEncryptor(chave, vetor))
            {
                // A null input is treated as an empty string, which still encrypts to one padded
                // block.
                byte[] dados = Encoding.UTF8.GetBytes(s ?? "");
                return Convert.ToBase64String(cifra.TransformFinalBlock(dados, 0, dados.Length));
            }
        }

        public string DecryptLogin(string s)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decifra = aes.CreateDecryptor(chave, vetor))
            {
                // Text that is not valid base64 makes FromBase64String throw before any decryption
                // starts.
                byte[] dados = Convert.FromBase64String(s ?? "");
                return Encoding.UTF8.GetString(decifra.TransformFinalBlock(dados, 0, dados.Length));
            }
        }
    }
}
