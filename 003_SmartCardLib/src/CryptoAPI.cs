/*
 * Manages RSA keys and certificates on smart-card tokens through two routes: the Windows CryptoAPI
 * smart-card provider for key containers, and PKCS#11 libraries loaded through Pkcs11Interop for
 * token-level work such as PINs and labels. CreateKeyPairAndCSR generates a key pair in a new
 * container and reads the container name back. It then reopens that key through
 * RSACryptoServiceProvider to sign a PKCS#10 request, which a caller-supplied delegate sends to
 * the CA. Certificates are tied to containers by comparing public-key XML: GetKeyContainers
 * enumerates a reader's containers, and the lookup methods open each one and compare its key. The
 * PKCS#11 methods first call GetCardSerialNumber, which picks a library by which one reports a
 * serial number for the reader, then act on each slot whose token has that serial. Every handle,
 * session and library is acquired and released inside a single call, so no state is kept between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonLib;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SmartCardLib;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.InteropServices;
using CommonLib.Enums;
using Net.Pkcs11Interop.HighLevelAPI;
using System.Text.RegularExpressions;
using CommonLib.Common;
using CommonLib.Dto;
using CommonLib.Dto.Result;

namespace SmartCardLib
{
    /// <summary>
    /// Every member is static, and the only shared data are the constants below, so calls do not
    /// depend on one another's order.
    /// </summary>
    public static class CryptoAPI
    {
        /// <summary>
        /// Every CryptoAPI call and every CspParameters in this class passes this provider name, so
        /// a container created here is only found again through the same provider.
        /// </summary>
        private const string PROVIDER_NAME = "Microsoft Base Smart Card Crypto Provider";
        /// <summary>
        /// PKCS#11 module loaded when GetCardSerialNumber classifies the token as
        /// TokenManufacturers.Feitian, and tried first when a reader is classified.
        /// </summary>
        private const string FEITIAN_LIBRARY_PATH = "eps2003csp11.dll";
        /// <summary>
        /// PKCS#11 module loaded for tokens classified as TokenManufacturers.Longmai, tried only
        /// when the FEITIAN_LIBRARY_PATH lookup gives no serial number.
        /// </summary>
        private const string LONGMAI_LIBRARY_PATH = "cryptoide_pkcs11.dll";
        public const string DEFAULT_SOPIN = "entersafe";

        /// <summary>
        /// Создает пару ключей на смарт-карте, создает запрос на сертификат на основе приватного ключа
        /// и отправляет запрос на сертификат на сервер CA
        /// </summary>
        /// <param name="certificateDto">Параметры запроса на сертификат</param>
        /// <returns>Результат обработки запроса на сертификат</returns>
        /// <exception cref="Exception">Если польователь отказался от работы ми смарт-картой</exception>
        public static async Task<AddCertificateRequestToCAResultDto> CreateKeyPairAndCSR(string cardReader, SubjectDto subjectDto, CertificateDto certificateDto, WriteLogAction writeLog, AddCertificateRequestToCA addCertificateRequestToCA)
        {
            // Stays null if the CA delegate throws, because that exception is caught below and not
            // rethrown; callers must check the returned value.
            AddCertificateRequestToCAResultDto resultDto = null;

            writeLog("Производится генерация ключей на смарт-карте...");

            IntPtr CSPSmartCardProviderHandle = IntPtr.Zero;
            IntPtr sourceKeyHandle = IntPtr.Zero;
            string strKeyContainerName;
            // Reader prefix with nothing after the final backslash, so CRYPT_NEWKEYSET lets the
            // provider choose the new container's name; for cardReader "Reader 0" this gives
            // \\.\Reader 0\.
            string readerName = @"\\.\" + cardReader + @"\";
            try
            {
                // Получаем Security Context Smart-карты :
                if (!NativeMethods.CryptAcquireContext(
                                    ref CSPSmartCardProviderHandle,
                                    readerName,
                                    PROVIDER_NAME,
                                    NativeMethods.ProviderType.PROV_RSA_FULL,
                                    NativeMethods.ContextFlags.CRYPT_NEWKEYSET))
                {
                    // The parameterless Win32Exception constructor reads the last Win32 error, so
                    // it is built straight after the failing call and before writeLog runs other
                    // code.
                    Win32Exception nativeException = new Win32Exception();
                    // X8 prints the error code as eight hex digits, so code 5 is logged as
                    // 0x00000005.
                    string err = @"CryptAcquireContext завершен с ошибкой 0x" + nativeException.NativeErrorCode.ToString("X8") +
                        "\n\tОписание : " + nativeException.Message;
                    writeLog(err);
                    throw nativeException;
                }

                // Получаем имя созданного ключевого контейнера для сохранения ассоциации сертификата с ним : 
                StringBuilder sbContainerName = new StringBuilder(1024);
                // Passed by reference: on entry it is the buffer size, matching the StringBuilder
                // capacity of 1024; on return it holds the length written.
                UInt32 dwBufferLength = 1024;
                if (!NativeMethods.CryptGetProvParam(
                    CSPSmartCardProviderHandle,
                    NativeMethods.ProviderParamType.PP_CONTAINER,
                    sbContainerName,
                    ref dwBufferLength,
                    0x00000000))
                {
                    Win32Exception nativeException = new Win32Exception();
                    string err = "CryptGetProvParam завершен с ошибкой 0x" + nativeException.NativeErrorCode.ToString("X8") +
                        "\n\tОписание : " + nativeException.Message;
                    writeLog(err);
                    throw nativeException;
                }
                // This name is the only link to the new key pair: the reopen through CspParameters
                // and the rollback on CA failure both use it. CryptGenKey takes the key length in
                // the upper 16 bits of its flags, so 2048 << 16 asks for 2048 bits with every
                // other generation flag clear; AT_KEYEXCHANGE is the key spec
                // WriteCertificateToSmartCard later reads back.
                strKeyContainerName = sbContainerName.ToString();

                // Генерируем ключевую пару ассиметричного ключа 
                if (!NativeMethods.CryptGenKey(CSPSmartCardProviderHandle,
                    NativeMethods.KeySpec.AT_KEYEXCHANGE,
                    // Длина ключа 2048 бит
                    (uint)(2048 << 16),
                    ref sourceKeyHandle))
                {
                    Win32Exception nativeException = new Win32Exception();
                    string err = "CryptGenKey завершен с ошибкой 0x" + nativeException.NativeErrorCode.ToString("X8") +
                        "\n\tОписание : " + nativeException.Message;
                    writeLog(err);
                    throw nativeException;
                }
            }
            catch (Exception ex)
            {
                // Destroy the key handle :
                if (sourceKeyHandle != IntPtr.Zero)
                {
                    // The key handle is destroyed before its context is released, because the key
                    // belongs to that context.
                    if (!NativeMethods.CryptDestroyKey(sourceKeyHandle))
                    {
                        Win32Exception nativeException = new Win32Exception();
                        string err = "CryptDestroyKey завершен с ошибкой 0x" + nativeException.NativeErrorCode.ToString("X8") +
                            "\n\tОписание : " + nativeException.Message;
                        writeLog(err);
                        throw ex;
                    }
                }
                // Release the CSPSmartCardProviderHandle :
                if (CSPSmartCardProviderHandle != IntPtr.Zero)
                {
                    if (!NativeMethods.CryptReleaseContext(CSPSmartCardProviderHandle, 0))
                    {
                        Win32Exception nativeException = new Win32Exception();
                        string err = "CryptReleaseContext завершен с ошибкой 0x" + nativeException.NativeErrorCode.ToString("X8") +
                            "\n\tОписание : " + nativeException.Message;
                        writeLog(err);
                        throw nativeException;
                    }
                }
                // Any failure while acquiring, naming or generating ends here with the handles
                // freed; nothing has been sent to the CA at this point.
                throw ex;
            }
            // From here on the container exists on the card, so later failures that should undo it
            // must delete the container by name.
            writeLog("Ключи успешно сгенерированы.");
            // The key pair stays in its container; the handles made for it are released.
            NativeMethods.CryptDestroyKey(sourceKeyHandle);
            NativeMethods.CryptReleaseContext(CSPSmartCardProviderHandle, 0);
            // Cleared so the rollback below can reuse this variable as the output handle when it
            // opens the container for deletion.
            CSPSmartCardProviderHandle = IntPtr.Zero;

            // The provider type is the one used to create the container. UseExistingKey makes the
            // constructor open the key pair just generated instead of creating a new one in that
            // container.
            CspParameters rsaCspParam = new CspParameters((int)NativeMethods.ProviderType.PROV_RSA_FULL, PROVIDER_NAME, strKeyContainerName);
            rsaCspParam.Flags = CspProviderFlags.UseExistingKey;
            // The provider stays open for both the CSR and the CA call and is disposed at the end
            // of the block.
            using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(rsaCspParam))
            {
                #region Создание запроса на сертификат

                writeLog("Создание запроса на сертификат...");
                // The request is signed on the card through rsaProvider, and the PEM text is
                // stored in certificateDto before the delegate receives it.
                certificateDto.CSR = CreateCSR(rsaProvider, subjectDto.SubjectName);
                writeLog("Запрос на сертификат успешно создан.");

                #endregion

                #region Обращение к службе CA и добавление запроса на сертификат

                writeLog("Отправка запроса на сертификат на сервер CA...");

                try
                {
                    // The delegate receives both DTOs, including the CSR just set; the RequestId
                    // it returns is copied back into certificateDto.
                    resultDto = await addCertificateRequestToCA(subjectDto, certificateDto);

                    certificateDto.RequestId = resultDto.RequestId;
                    // A zero or negative id is handled like a thrown error and routed into the
                    // same catch, so the key pair is rolled back in both cases; a null resultDto
                    // also lands there through the dereference above.
                    if (certificateDto.RequestId > 0)
                    {
                        writeLog($"Запрос на сертификат успешно добавлен в CA, ID запроса = {certificateDto.RequestId}");
                    }
                    else
                    {
                        throw new Exception("Получено значение RequestId = 0");
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged, shown in a message box and then swallowed; the caller
                    // sees it only through the return value, which is null or carries the rejected
                    // RequestId.
                    string err = $"Ошибка при отправке запроса на сертификат на сервер CA: {ex.GetAllErrorMessages()}";
                    writeLog(err);
                    Utils.MessageBoxError(err);
                    //---------------------------------------
                    //--  Отмена записи пары ключей на смарт-карту
                    //-- 
                    if (strKeyContainerName.Length > 0)
                    {
                        // Rollback opens the container by its name with CRYPT_DELETEKEYSET, which
                        // deletes the container and the freshly generated key pair in it from the
                        // card.
                        writeLog("Отмена записи пары ключей на смарт-карту ...");
                        NativeMethods.CryptAcquireContext(
                               ref CSPSmartCardProviderHandle,
                               strKeyContainerName,
                               PROVIDER_NAME,
                               NativeMethods.ProviderType.PROV_RSA_FULL,
                               NativeMethods.ContextFlags.CRYPT_DELETEKEYSET);
                        writeLog("Отмена записи пары ключей на смарт-карту выполнена.");
                        NativeMethods.CryptReleaseContext(CSPSmartCardProviderHandle, 0);
                    }
                }

                #endregion
            }
            // Reached both on success and after a handled CA failure.
            return resultDto;
        }

        /// <summary>
        /// Returns the request in PEM form: the DER bytes from CreateSigningRequest, Base64 encoded
        /// and wrapped between BEGIN and END CERTIFICATE REQUEST lines. The CertificateRequest
        /// constructor parses subjectName as an X.500 distinguished name, so a malformed name
        /// throws here.
        /// </summary>
        public static string CreateCSR(RSACryptoServiceProvider rsaProvider, string subjectName)
        {
            // The subject's values come quoted where they need it (SubjectDto.SubjectName). The
            // request is signed with SHA-512 and PKCS#1 v1.5 padding, using the card key behind
            // rsaProvider.
            CertificateRequest certRequest = new CertificateRequest(subjectName, rsaProvider, HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1);
            byte[] requestBytes = certRequest.CreateSigningRequest();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("-----BEGIN CERTIFICATE REQUEST-----");
            var base64 = Convert.ToBase64String(requestBytes);
            // Wraps the Base64 text at 64 characters per line: a 1000-character string gives 15
            // full lines (960 characters) and a last line of 40, and Math.Min keeps the final
            // Substring in range.
            for (int offset = 0; offset < base64.Length; offset += 64)
            {
                int len = Math.Min(64, base64.Length - offset);
                sb.AppendLine(base64.Substring(offset, len));
            }
            sb.AppendLine("-----END CERTIFICATE REQUEST-----");

            // AppendLine uses Environment.NewLine, so on Windows every line, the END line
            // included, ends with CR LF.
            return sb.ToString();
        }


        /// <summary>
        /// Возвращает список сертификатов, содержащихся на смарт-карте (токене)
        /// </summary>
        public static List<X509Certificate2> GetCertificates(string cardReader, WriteLogAction writeLog = null)
        {
            // Certificates are not read from the card. The current user's personal store is
            // scanned for certificates that have a private key and whose RSA public key equals the
            // key in one of the card's containers. At most one certificate is added per container:
            // the first match in store order.
            var result = new List<X509Certificate2>();
            X509Store store = null;

            try
            {
                store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                // OpenExistingOnly makes the call fail instead of creating the store when it is
                // absent, and that failure goes to the outer catch.
                store.Open(OpenFlags.OpenExistingOnly);

                // A failure while enumerating containers, such as an unknown reader name, also
                // lands in the outer catch.
                foreach (var container in GetKeyContainers(cardReader))
                {
                    var rsaCspParam = new CspParameters((int)NativeMethods.ProviderType.PROV_RSA_FULL, PROVIDER_NAME, container);
                    // UseExistingKey makes an empty container throw instead of having a new key
                    // generated into it; those throws are handled by the inner catch.
                    rsaCspParam.Flags = CspProviderFlags.UseExistingKey;
                    string rsaPublicKeyXml = null;

                    try
                    {
                        using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(rsaCspParam))
                        {
                            // публичный ключ сертификата на смарт-карте
                            rsaPublicKeyXml = rsaProvider.ToXmlString(false);
                        }

                        //
                        // В полученном списке контейнеров один контейнер содержит сертификат          
                        //                                
                        foreach (var storeCert in store.Certificates)
                        {
                            // ..публичный ключ сертификата прочитанного с вкарты
                            // (only an RSA key, OID 1.2.840.113549.1.1.1, can match; reading
                            // another kind of key throws)
                            string storeCertPublicKeyXml = storeCert.PublicKey.Oid.Value == "1.2.840.113549.1.1.1" ? storeCert.PublicKey.Key.ToXmlString(false) : null;

                            // публичный ключ сертификата прочитанного с смарт-карты
                            if (storeCertPublicKeyXml == rsaPublicKeyXml && storeCert.HasPrivateKey)
                            {
                                // Добавляем валидный сертификат
                                result.Add(storeCert);
                                // Stops at the first match so the same container cannot add a
                                // certificate twice; the remaining containers are still checked.
                                break;
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        // Проверяем ответ
                        if (e1.GetAllErrorMessages() == "Ключ не существует." || e1.GetAllErrorMessages() == "Запрашиваемый контейнер ключа не существует на этой смарт-карте.")
                        {
                            // пропускаем эти конейнеры
                        }
                        else
                        {
                            // Only the two exact message texts above mark a container without a
                            // key and are skipped silently; any other error is logged, and the
                            // loop continues with the next container.
                            CommonObject.WriteLog(e1.GetAllErrorMessages());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // When writeLog is given, the error is logged and the certificates found so far
                // are returned; without it, the error is rethrown with a hint about reader
                // drivers.
                var err = $"Ошибка чтения списка сертификатов смарт-карты(токена): {ex.GetAllErrorMessages()}. Возможно, отсутствуют драйвера устройства чтения смарт-карты(токена).";
                if (writeLog != null)
                {
                    writeLog(err);
                }
                else
                {
                    throw new Exception(err);
                }
            }
            finally
            {
                if (store != null)
                {
                    store.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the name of the first container on the reader whose public key, as the
        /// ToXmlString(false) XML of modulus and exponent, equals certPublicKeyXml exactly, or null
        /// if none does. Containers that throw on open are skipped or logged as in GetCertificates.
        /// Errors from GetKeyContainers are not caught here and reach the caller after the store is
        /// closed.
        /// </summary>
        public static string FindContainerByPublicKey(string cardReader, string certPublicKeyXml)
        {
            X509Store store = null;

            try
            {
                store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);

                foreach (string container in GetKeyContainers(cardReader))
                {
                    var rsaCspParam = new CspParameters((int)NativeMethods.ProviderType.PROV_RSA_FULL, PROVIDER_NAME, container);
                    rsaCspParam.Flags = CspProviderFlags.UseExistingKey;

                    try
                    {
                        using (var rsaProvider = new RSACryptoServiceProvider(rsaCspParam))
                        {
                            // публичный ключ сертификата на смарт-карте
                            var rsaPublicKeyXml = rsaProvider.ToXmlString(false);

                            // Если полученный из смарт-карты публичный ключ равен искомому, то это нужный контейнер
                            if (rsaPublicKeyXml == certPublicKeyXml)
                            {
                                // The using block disposes the provider before the name is
                                // returned.
                                return container;
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        // Проверяем ответ
                        if (e1.GetAllErrorMessages() == "Ключ не существует." || e1.GetAllErrorMessages() == "Запрашиваемый контейнер ключа не существует на этой смарт-карте.")
                        {
                            // пропускаем эти конейнеры
                        }
                        else
                        {
                            CommonObject.WriteLog(e1.GetAllErrorMessages());
                        }
                    }
                }
            }
            finally
            {
                if (store != null)
                {
                    store.Close();
                }
            }

            return null;
        }



        #region Служебные
        /// <summary>
        /// Возвращает список ключевых контейнеров, содержащихся на смарт-карте (токене)
        /// </summary>
        private static List<string> GetKeyContainers(string cardReader)
        {
            // Opens the reader with CRYPT_VERIFYCONTEXT, which needs no private key, and walks
            // PP_ENUMCONTAINERS, passing CRYPT_FIRST on the first call and CRYPT_NEXT after it.
            // Names come back in the provider's order.
            List<string> containerNames = new List<string>();

            IntPtr cspHandle = IntPtr.Zero;
            try
            {
                // Same prefix form as in CreateKeyPairAndCSR, with no container after the final
                // backslash, so the context covers the whole reader.
                string readerName = @"\\.\" + cardReader + @"\";

                // Get the CSP handle
                if (!NativeMethods.CryptAcquireContext(
                    ref cspHandle,
                    readerName,
                    PROVIDER_NAME,
                    NativeMethods.ProviderType.PROV_RSA_FULL,
                    NativeMethods.ContextFlags.CRYPT_VERIFYCONTEXT))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Called with a null buffer and CRYPT_FIRST, CryptGetProvParam only reports the
                // size needed, which then sizes the StringBuilder below.
                uint dataLen = 0;

                // Get the buffer length
                if (!NativeMethods.CryptGetProvParam(
                    cspHandle,
                    NativeMethods.ProviderParamType.PP_ENUMCONTAINERS,
                    null,
                    ref dataLen,
                    (uint)NativeMethods.ContextFlags.CRYPT_FIRST))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Allocate a buffer
                StringBuilder sbContainerName = new StringBuilder((int)dataLen + 1);
                // The +1 leaves room for a terminator, so a reported length of 40 gives capacity
                // 41. Enumeration starts again with CRYPT_FIRST because the sizing call returned
                // no name.
                NativeMethods.ContextFlags flags = NativeMethods.ContextFlags.CRYPT_FIRST;

                while (NativeMethods.CryptGetProvParam(cspHandle, NativeMethods.ProviderParamType.PP_ENUMCONTAINERS, sbContainerName, ref dataLen, (uint)flags))
                {
                    var containerName = sbContainerName.ToString();
                    containerNames.Add(containerName);
                    flags = NativeMethods.ContextFlags.CRYPT_NEXT;
                    // Each call shrinks the length to the name it wrote; the next name may be longer.
                    dataLen = (uint)sbContainerName.Capacity;
                }
                // The loop ends when a call returns false; only ERROR_NO_MORE_ITEMS means the list
                // is complete, and any other code is raised.
                int dwError = Marshal.GetLastWin32Error();
                if (dwError != NativeMethods.ERROR_NO_MORE_ITEMS)
                {
                    throw new Win32Exception(dwError);
                }
            }
            finally
            {
                // Release the CSP handle
                if (cspHandle != IntPtr.Zero)
                {
                    if (!NativeMethods.CryptReleaseContext(cspHandle, 0))
                    {
                        // Throwing from finally replaces any exception already propagating from
                        // the try block.
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                    cspHandle = IntPtr.Zero;
                }
            }
            return containerNames;
        }
        #endregion


        /// <summary>
        /// Attaches a certificate to the key pair it belongs to. The card container is found by the
        /// certificate's public key, then the certificate is written as the KP_CERTIFICATE
        /// parameter of that container's AT_KEYEXCHANGE key, the key spec CreateKeyPairAndCSR
        /// generates. A parse failure or a missing container is reported through writeLog and ends
        /// the call; CryptoAPI failures throw Win32Exception.
        /// </summary>
        public static void WriteCertificateToSmartCard(string cardReader, byte[] certificateBytes, WriteLogAction writeLog)
        {
            X509Certificate2 cert;
            try
            {
                cert = new X509Certificate2(certificateBytes);
            }
            catch (Exception ex)
            {
                writeLog($"Ошибка создания объекта сертификата из массива байт. Ошибка: {ex.GetAllErrorMessages()}");
                return;
            }

            // This XML of modulus and exponent is the form FindContainerByPublicKey compares
            // against each container's key.
            var storeCertXML = cert.PublicKey.Key.ToXmlString(false);

            string keyContainer = FindContainerByPublicKey(cardReader, storeCertXML);
            if (string.IsNullOrEmpty(keyContainer))
            {
                var err = $"На смарт-карте не найден публичный ключ для данного сертификата.";
                writeLog(err);
                Utils.MessageBoxWarning(err);
                return;
            }

            IntPtr cspHandle = IntPtr.Zero;
            IntPtr keyExchangeKeyHandle = IntPtr.Zero;

            try
            {
                // Here the container name follows the reader prefix, for example \\.\Reader 0\
                // plus the container found above, so the context opens exactly that container.
                string readerName = @"\\.\" + cardReader + @"\" + keyContainer;


                // CRYPT_SILENT stops the provider from showing any UI, so a step that would need a
                // PIN prompt fails with a Win32Exception instead.
                if (!NativeMethods.CryptAcquireContext(
                    ref cspHandle,
                    readerName,
                    PROVIDER_NAME,
                    NativeMethods.ProviderType.PROV_RSA_FULL,
                    NativeMethods.ContextFlags.CRYPT_SILENT))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Get a handle to the key exchange key
                if (!NativeMethods.CryptGetUserKey(cspHandle, NativeMethods.KeySpec.AT_KEYEXCHANGE, ref keyExchangeKeyHandle))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Set cert into smartcard
                if (!NativeMethods.CryptSetKeyParam(keyExchangeKeyHandle, NativeMethods.KeyParameter.KP_CERTIFICATE, cert.RawData, 0))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Reached only after CryptSetKeyParam has stored cert.RawData, the DER encoding,
                // with the key on the card.
                var infoMessage = "Сертификат успешно загружен на смарт-карту.";
                writeLog(infoMessage);
                Utils.MessageBoxInformation(infoMessage);
            }
            finally
            {
                // Runs even when a step above threw; a handle that was never obtained is still
                // zero when it is passed here.
                NativeMethods.CryptDestroyKey(keyExchangeKeyHandle);
                NativeMethods.CryptReleaseContext(cspHandle, 0);
            }
        }


        /// <summary>
        /// Проверяет пользовательский сертификат по методикам проверки сертификатов Удостоверяющего Центра
        /// </summary>
        public static bool IsCertificateValid(byte[] certificateBytes, out string error)
        {
            // The constructor throws on unparsable bytes, and that exception reaches the caller
            // instead of becoming error text.
            var valbeliaCert = new X509Certificate2(certificateBytes);
            X509Chain chain = new X509Chain();

            // ExcludeRoot checks revocation for every chain element except the root, and Online
            // fetches revocation data over the network, so Build can block on network access.
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;

            // revocationMode controls whether the X509 revocation check is performed online.
            // the default value for X509RevocationMode is Online.
            chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;

            // The time period, beginning at the verification time (time of verification plus VerificationTime), 
            // for which to download all of the information needed to verify revocation. 
            // This property might or might not be used depending on the values of VerificationFlag and UrlRetrievalTimeout.
            chain.ChainPolicy.VerificationTime = DateTime.Now;

            // the default value for UrlRetrievalTimeout is 0, ie infinite
            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 0, 0);

            // VerificationFlags specifies any additional flags to use when
            // building an X509 chain, ie to specify ignoring invalid certificate authority, invalid common name
            // or calling X509Chain.Build(X509Certificate) once they iterate over an entire certificate collection and the _X509Chain
            // collects the status on each iteration.
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;

            // Validity is decided from the collected text: error stays empty when Build succeeds,
            // and otherwise holds one line per chain status.
            error = string.Empty;
            StringBuilder sb = new StringBuilder();
            if (!chain.Build(valbeliaCert))
            {
                foreach (var childStatus in chain.ChainStatus)
                {
                    string status = childStatus.StatusInformation.Trim();

                    // Each status is trimmed and given a closing period, so "The certificate is
                    // revoked" becomes "The certificate is revoked." on its own line; the final
                    // Trim drops the leading newline of the first entry.
                    if (!string.IsNullOrEmpty(status) && !status.EndsWith("."))
                    {
                        status += ".";
                    }

                    sb.Append(System.Environment.NewLine + status);
                }

                error = sb.ToString().Trim();
            }

            return string.IsNullOrEmpty(error);
        }


        #region Feitian Longmai token

        public static string GetCardSerialNumber(string cardReader, out TokenManufacturers tokenManufacturer)
        {
            // Every PKCS#11 member below depends on this result: the manufacturer chooses which
            // library to load, and the serial number picks the slot. A null or empty reader name
            // returns null with Undefined.
            tokenManufacturer = TokenManufacturers.Undefined;
            if (string.IsNullOrEmpty(cardReader)) return null;

            // The Feitian library is tried first. Any null or blank result falls through to the
            // Longmai library, and the manufacturer is set to Longmai only if that lookup gives a
            // serial number; otherwise it stays Undefined.
            string serialNumber = GetCardSerialNumberFeitian(cardReader);
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                serialNumber = GetCardSerialNumberMToken(cardReader);
                if (!string.IsNullOrWhiteSpace(serialNumber))
                    tokenManufacturer = TokenManufacturers.Longmai;
            }
            else
            {
                tokenManufacturer = TokenManufacturers.Feitian;
            }

            return serialNumber;
        }

        public static string GetCardSerialNumberFeitian(string cardReader)
        {
            // Loads the library, lists slots with a token present and returns the serial number of
            // the first slot whose SlotDescription equals cardReader exactly. Any failure, such as
            // a library that cannot be loaded, is logged and gives null, which GetCardSerialNumber
            // treats as a reason to try the next library.
            try
            {
                string pkcs11LibraryPath = FEITIAN_LIBRARY_PATH;
                var factories = new Pkcs11InteropFactories();

                // The using block unloads the library before the method returns, including on the
                // early return from inside the loop.
                using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, pkcs11LibraryPath, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
                {
                    pkcs11Library.GetInfo();

                    // Get available slot list
                    foreach (ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                    {
                        ISlotInfo slotInfo = slot.GetSlotInfo();

                        // Check if token is present in the slot
                        if (slotInfo.SlotFlags.TokenPresent)
                        {
                            // Get information about the token in the slot
                            ITokenInfo tokenInfo = slot.GetTokenInfo();

                            // variant with if it is difficult to identify the device
                            if (!cardReader.Equals(slotInfo.SlotDescription)) continue;

                            // Slots whose description differs are skipped by the continue above,
                            // so the first equal description decides the result.
                            return tokenInfo.SerialNumber;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                CommonObject.WriteLog($"GetCardSerialNumberFeitian: {ex.GetAllErrorMessages()}");
                return null;
            }
        }

        public static string GetCardSerialNumberMToken(string cardReader)
        {
            // A text is built from the token's ManufacturerId and SlotId, instead of using the
            // slot description, and compared with cardReader through one shared regex. Failures
            // are logged and give null, as in GetCardSerialNumberFeitian.
            try
            {
                string pkcs11LibraryPath = LONGMAI_LIBRARY_PATH;
                var factories = new Pkcs11InteropFactories();

                using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, pkcs11LibraryPath, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
                {
                    pkcs11Library.GetInfo();

                    // Get available slot list
                    foreach (ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                    {
                        if (!slot.GetSlotInfo().SlotFlags.TokenPresent) continue;
                        ITokenInfo tokenInfo = slot.GetTokenInfo();
                        // NUL characters are removed before matching so that none of them sits
                        // between the text and the regex anchors.
                        var description = $"{tokenInfo.ManufacturerId} mToken CryptoIDE {tokenInfo.SlotId}".Replace("\0", "");
                        // Both strings must begin with the regex's fixed first word followed by
                        // whitespace, contain CryptoID, and end in whitespace plus digits; group 1
                        // holds those trailing digits. A reader name ending in " 1" therefore
                        // matches only a token whose SlotId is 1, and only if that token's
                        // ManufacturerId also begins with the fixed word.
                        var regex = @"\ALongmai\s.*CryptoID.*\s(\d+)\Z";
                        var readerMatch = Regex.Match(cardReader, regex);
                        var descriptionMatch = Regex.Match(description, regex);
                        // If cardReader itself does not fit the pattern, no slot can match, and
                        // null is returned after the loop.
                        if (readerMatch.Success && descriptionMatch.Success && readerMatch.Groups[1].Value == descriptionMatch.Groups[1].Value)
                            return tokenInfo.SerialNumber;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                CommonObject.WriteLog($"GetCardSerialNumberMToken: {ex.GetAllErrorMessages()}");
                return null;
            }
        }

        #endregion


        /// <summary>
        /// Searches every reader that CardNative.ListReaders reports and returns the first one
        /// whose certificates, as found by GetCertificates, include one with the same SerialNumber
        /// as cert. Returns null when none matches or when any error occurs.
        /// </summary>
        public static string GetCertificateCardReaderName(X509Certificate2 cert, WriteLogAction writeLog)
        {
            try
            {
                var helper = new CardNative();
                var readers = helper.ListReaders();
                if (readers == null)
                    return null;

                foreach (var reader in readers)
                {
                    // Because writeLog is passed on, GetCertificates logs a reader's failure
                    // instead of throwing when a logger is given, so one unreadable reader does
                    // not end the search.
                    if (GetCertificates(reader, writeLog).FirstOrDefault(x => x.SerialNumber == cert.SerialNumber) != null)
                        return reader;
                }
                return null;
            }
            catch (Exception ex)
            {
                writeLog?.Invoke($"Ошибка получения названия кард-ридера, содержащего сертификат SerialNumber={cert.SerialNumber}: {ex.GetAllErrorMessages()}");
                return null;
            }
        }

        public static void SetTokenPin(string cardReader, string oldPin, string newPin)
        {
            // Classifying the token loads the PKCS#11 libraries once; the chosen library is then
            // loaded again below. An unrecognised token throws before anything is changed, and if
            // no present slot has this serial, nothing happens.
            var serialNumber = GetCardSerialNumber(cardReader, out var tokenManufacturer);

            string pkcs11LibraryPath;
            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    pkcs11LibraryPath = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.Longmai:
                    pkcs11LibraryPath = LONGMAI_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception($"Не удалось определить производителя токена. Операция смены PIN-кода не поддерживается.");
            }

            var factories = new Pkcs11InteropFactories();

            using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, pkcs11LibraryPath, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
            {
                pkcs11Library.GetInfo();

                // Get available slot list
                foreach (ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                {
                    // Check asserted token is present in the slot
                    if (slot.GetTokenInfo().SerialNumber != serialNumber) continue;

                    // Open RW session
                    ISession session = slot.OpenSession(Net.Pkcs11Interop.Common.SessionType.ReadWrite);
                    // The session is not logged in, so under PKCS#11 C_SetPin changes the normal
                    // user's PIN after the token checks oldPin. A wrong oldPin throws from SetPin,
                    // and the finally still closes the session.
                    try
                    {
                        // Set PIN in open session
                        session.SetPin(oldPin, newPin);
                    }
                    finally
                    {
                        session.CloseSession();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the PKCS#11 token label of the first present slot whose serial number matches,
        /// with NUL characters removed, or null when no slot matches.
        /// </summary>
        public static string GetTokenName(string cardReader)
        {
            var serialNumber = GetCardSerialNumber(cardReader, out var tokenManufacturer);

            string pkcs11LibraryPath;
            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    pkcs11LibraryPath = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.Longmai:
                    pkcs11LibraryPath = LONGMAI_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception($"Не удалось определить производителя токена. Операция смены PIN-кода не поддерживается.");
            }

            var factories = new Pkcs11InteropFactories();

            using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, pkcs11LibraryPath, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
            {
                pkcs11Library.GetInfo();

                // Get available slot list
                foreach (ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                {
                    var tokenInfo = slot.GetTokenInfo();
                    // Check asserted token is present in the slot
                    if (tokenInfo.SerialNumber != serialNumber) continue;

                    return tokenInfo.Label.Replace("\0", "");
                }
            }

            return null;
        }

        /// <summary>
        /// In each matching slot, a read-write session creates a token data object from the listed
        /// attributes. It then finds every object with those same attributes and sets CKA_LABEL to
        /// tokenName and a new CKA_VALUE on each. Last, it destroys the object it created and
        /// closes the session.
        /// </summary>
        public static void SetTokenName(string cardReader, string tokenName)
        {
            var serialNumber = GetCardSerialNumber(cardReader, out var tokenManufacturer);

            string pkcs11LibraryPath;
            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    pkcs11LibraryPath = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.Longmai:
                    pkcs11LibraryPath = LONGMAI_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception($"Не удалось определить производителя токена. Операция смены названия токена не поддерживается.");
            }

            var factories = new Pkcs11InteropFactories();

            using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, pkcs11LibraryPath, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
            {
                pkcs11Library.GetInfo();

                // Get available slot list
                foreach (ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                {
                    // Check asserted token is present in the slot
                    if (slot.GetTokenInfo().SerialNumber != serialNumber) continue;

                    // Open RW session
                    ISession session = slot.OpenSession(Net.Pkcs11Interop.Common.SessionType.ReadWrite);
                    try
                    {
                        // Specify attributes of data objects we want to handle
                        List<IObjectAttribute> dataSearchAttributes = new List<IObjectAttribute>();
                        dataSearchAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_CLASS, Net.Pkcs11Interop.Common.CKO.CKO_DATA));
                        dataSearchAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_TOKEN, true));
                        dataSearchAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_MODIFIABLE, true));
                        dataSearchAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_APPLICATION, "TokenApplication"));
                        dataSearchAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_VALUE, "Data object content"));

                        // Create data
                        IObjectHandle newObject = session.CreateObject(dataSearchAttributes);

                        // The search reuses the creation template, so it returns the new object
                        // and any other token object carrying the same five attribute values.
                        List<IObjectHandle> foundObjects = session.FindAllObjects(dataSearchAttributes);

                        if (foundObjects != null && foundObjects.Count > 0)
                        {
                            foreach (IObjectHandle foundObject in foundObjects)
                            {
                                // Specify data attributes we want to modify
                                List<IObjectAttribute> modifyAttributes = new List<IObjectAttribute>();
                                modifyAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_LABEL, tokenName));
                                modifyAttributes.Add(session.Factories.ObjectAttributeFactory.Create(Net.Pkcs11Interop.Common.CKA.CKA_VALUE, "New data object content"));

                                // Modify one data object attribute
                                session.SetAttributeValue(foundObject, modifyAttributes);
                            }
                        }

                        // Destroy data object
                        session.DestroyObject(newObject);
                    }
                    finally
                    {
                        // Closes the session even when creating, searching or modifying threw;
                        // that exception then leaves the method.
                        session.CloseSession();
                    }
                }
            }
        }

        public static void ChangeTokenPINs(string cardReader, string oldSoPIN, string newSoPIN, string newUserPIN, string label)
        {
            // Reinitialises the matching token and then sets both PINs. Under PKCS#11, InitToken
            // authenticates with oldSoPIN, applies label, destroys the token's destroyable objects
            // and leaves the user PIN uninitialised, which is why InitPin follows.
            var serialNumber = GetCardSerialNumber(cardReader, out var tokenManufacturer);

            string pkcs11LibraryPath;
            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    pkcs11LibraryPath = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.Longmai:
                    pkcs11LibraryPath = LONGMAI_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception($"Не удалось определить производителя токена. Операция не поддерживается.");
            }

            var factories = new Pkcs11InteropFactories();

            using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, pkcs11LibraryPath, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
            {
                pkcs11Library.GetInfo();

                // Get available slot list
                foreach (ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                {
                    // Check asserted token is present in the slot
                    if (slot.GetTokenInfo().SerialNumber != serialNumber) continue;

                    slot.InitToken(oldSoPIN, label);

                    // Open RW session
                    using (ISession session = slot.OpenSession(Net.Pkcs11Interop.Common.SessionType.ReadWrite))
                    {
                        try
                        {
                            // Login state is shared by an application's sessions on a token, so a
                            // session that opens in any state other than read-write public is
                            // logged out first, letting the SO login succeed.
                            if (session.GetSessionInfo().State != Net.Pkcs11Interop.Common.CKS.CKS_RW_PUBLIC_SESSION)
                                session.Logout();
                            // Order matters: SetPin while logged in as SO changes the SO PIN from
                            // oldSoPIN to newSoPIN, and InitPin needs this SO session to set the
                            // user PIN.
                            session.Login(Net.Pkcs11Interop.Common.CKU.CKU_SO, oldSoPIN);

                            // Set PIN in open session
                            session.SetPin(oldSoPIN, newSoPIN);

                            session.InitPin(newUserPIN);
                        }
                        finally
                        {
                            // Logout runs even when a step failed, and the using block then closes
                            // the session.
                            session.Logout();
                        }
                    }
                }
            }
        }

        public static void DeleteCertificateFromToken(string cardReader, X509Certificate2 certificate, WriteLogAction writeLog)
        {
            // Deletes the whole CryptoAPI container holding the certificate's key pair, found by
            // public key as in WriteCertificateToSmartCard, so the key pair and anything stored
            // with it leave the card together.
            string storeCertXML = certificate.PublicKey.Key.ToXmlString(false);

            string keyContainer = FindContainerByPublicKey(cardReader, storeCertXML);
            if (string.IsNullOrEmpty(keyContainer))
            {
                var err = $"На смарт-карте не найден публичный ключ для данного сертификата.";
                writeLog(err);
                Utils.MessageBoxWarning(err);
                return;
            }

            IntPtr hProv = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;

            try
            {
                string readerName = @"\\.\" + cardReader + @"\" + keyContainer;

                // Get the CSP handle
                if (NativeMethods.CryptAcquireContext(
                        ref hProv,  // (out) Address of the handle of the CSP that was obtained.
                        readerName, // (in) Name of the key container on the reader.
                        PROVIDER_NAME,   // (in, optional) Pointer to a null-terminated character string that contains the name of the cryptographic service provider (CSP).
                        NativeMethods.ProviderType.PROV_RSA_FULL,  // (in) Type of provider to acquire.
                        NativeMethods.ContextFlags.CRYPT_DELETEKEYSET // (in) Flags values.
                        ))
                {
                    // CRYPT_DELETEKEYSET returns true once the container is deleted; a false
                    // result skips the message, and the method returns without an error.
                    var infoMessage = "Сертификат успешно удален из смарт-карты.";
                    writeLog(infoMessage);
                    Utils.MessageBoxInformation(infoMessage);
                }
            }
            finally
            {
                NativeMethods.CryptDestroyKey(hKey);
                NativeMethods.CryptReleaseContext(hProv, 0);
            }
        }

        /// <summary>
        /// Checks a PIN by logging in as SO when isSO is true, or else as the normal user, and
        /// logging straight out. A rejected PIN surfaces as the exception Pkcs11Interop throws from
        /// Login. If no present slot has the serial number, the method returns without checking
        /// anything.
        /// </summary>
        public static void CheckLogin(string cardReader, string PIN, bool isSO)
        {
            var serialNumber = GetCardSerialNumber(cardReader, out var tokenManufacturer);

            string pkcs11LibraryPath;
            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    pkcs11LibraryPath = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.Longmai:
                    pkcs11LibraryPath = LONGMAI_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception($"Не удалось определить производителя токена. Операция не поддерживается.");
            }

            var factories = new Pkcs11InteropFactories();

            using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, pkcs11LibraryPath, Net.Pkcs11Interop.Common.AppType.SingleThreaded))
            {
                pkcs11Library.GetInfo();

                // Get available slot list
                foreach (ISlot slot in pkcs11Library.GetSlotList(Net.Pkcs11Interop.Common.SlotsType.WithTokenPresent))
                {
                    // Check asserted token is present in the slot
                    if (slot.GetTokenInfo().SerialNumber != serialNumber) continue;

                    using (var session = slot.OpenSession(Net.Pkcs11Interop.Common.SessionType.ReadWrite))
                    {
                        var ckUser = isSO ? Net.Pkcs11Interop.Common.CKU.CKU_SO : Net.Pkcs11Interop.Common.CKU.CKU_USER;
                        session.Login(ckUser, PIN);
                        // Reached only after a successful login; when Login throws, the exception
                        // leaves through the using block, which closes the session.
                        session.Logout();
                    }
                }
            }
        }
    }
}
