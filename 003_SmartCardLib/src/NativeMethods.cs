/*
 * Declares the advapi32 CryptoAPI entry points and constants used to open a provider context on a
 * key container, read or set provider parameters, get or create key pairs, attach a certificate to
 * a key and release handles. Every import sets SetLastError, so after a false return
 * Marshal.GetLastWin32Error gives the cause.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SmartCardLib
{
    /// <summary>
    /// Объявления функций CryptoAPI (advapi32.dll), через которые идет работа с ключевыми контейнерами смарт-карты.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// This is the Win32 error code that ends an enumeration, for example when listing
        /// containers with PP_ENUMCONTAINERS and CRYPT_NEXT.
        /// </summary>
        public const int ERROR_NO_MORE_ITEMS = 259;

        /// <summary>
        /// Only PROV_RSA_FULL is named here. Helper casts CspKeyContainerInfo.ProviderType into
        /// this enum, so other provider types pass through as unnamed values.
        /// </summary>
        public enum ProviderType : uint
        {
            PROV_RSA_FULL = 1
        }

        /// <summary>
        /// These flags may be combined, for example CRYPT_SILENT together with CRYPT_VERIFYCONTEXT.
        /// </summary>
        [Flags]
        public enum ContextFlags : uint
        {
            CRYPT_FIRST = 0x00000001,
            CRYPT_NEXT = 0x00000002,
            CRYPT_NEWKEYSET = 0x00000008,
            CRYPT_DELETEKEYSET = 0x00000010,
            CRYPT_SILENT = 0x00000040,
            CRYPT_VERIFYCONTEXT = 0xF0000000
        }

        public enum ProviderParamType : uint
        {
            PP_ENUMCONTAINERS = 2,
            PP_CONTAINER = 6,
            PP_UI_PROMPT = 21
        }

        public enum KeySpec : uint
        {
            AT_KEYEXCHANGE = 1,
            AT_SIGNATURE = 2
        }

        public enum KeyParameter : uint
        {
            KP_CERTIFICATE = 26
        }

        /// <summary>
        /// CharSet.Auto resolves to the wide CryptAcquireContextW on current Windows, so container
        /// and provider names are passed as UTF-16.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool CryptAcquireContext(ref IntPtr hProv, string pszContainer, string pszProvider, ProviderType dwProvType, ContextFlags dwFlags);

        /// <summary>
        /// With Ansi marshalling the result is read as single-byte text into the StringBuilder,
        /// whose capacity has to cover pdwDataLen.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern bool CryptGetProvParam(IntPtr hProv, ProviderParamType dwParam, StringBuilder pbData, ref uint pdwDataLen, uint dwFlags);

        /// <summary>
        /// With Unicode marshalling pbData is passed as a UTF-16 string, which is how Helper hands
        /// over the prompt text.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CryptSetProvParam(IntPtr hProv, ProviderParamType dwParam, string pbData, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptGenKey(IntPtr hProv, KeySpec Algid, uint dwFlags, ref IntPtr phKey);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptGetUserKey(IntPtr hProv, KeySpec dwKeySpec, ref IntPtr phUserKey);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptSetKeyParam(IntPtr hKey, KeyParameter dwParam, byte[] pbData, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDestroyKey(IntPtr hKey);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);
    }
}
