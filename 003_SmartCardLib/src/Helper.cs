/*
 * Opens a separate CryptoAPI handle on the key container named by the RSA object's
 * CspKeyContainerInfo, using the same provider name and type. It sets the provider's UI prompt
 * text on that handle, built from the certificate's simple name, and always releases the handle
 * afterwards.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SmartCardLib
{
    public static class Helper
    {
        /// <summary>
        /// Задает текст запроса PIN-кода, который провайдер смарт-карты покажет при обращении к закрытому ключу.
        /// </summary>
        public static void SetPinPrompt(RSACryptoServiceProvider rsa, X509Certificate2 certificate)
        {
            CspKeyContainerInfo info = rsa.CspKeyContainerInfo;
            IntPtr hProv = IntPtr.Zero;
            // CRYPT_SILENT keeps the provider from showing any UI here. If the container cannot be
            // opened, the method returns quietly, with no prompt set and no error raised.
            if (!NativeMethods.CryptAcquireContext(ref hProv, info.KeyContainerName, info.ProviderName,
                                                   (NativeMethods.ProviderType)info.ProviderType, NativeMethods.ContextFlags.CRYPT_SILENT))
                return;
            try
            {
                NativeMethods.CryptSetProvParam(hProv, NativeMethods.ProviderParamType.PP_UI_PROMPT,
                                                $"Введите PIN-код для сертификата {certificate.GetNameInfo(X509NameType.SimpleName, false)}", 0);
            }
            finally
            {
                NativeMethods.CryptReleaseContext(hProv, 0);
            }
        }
    }
}
