/*
 * Manages keys, certificates, PINs and labels on smart cards and tokens by two routes: the Windows
 * CryptoAPI smart-card provider for key containers and certificates, and vendor PKCS#11 libraries,
 * loaded through Pkcs11Interop, for serial numbers, PINs and labels. Key generation runs
 * CryptAcquireContext and CryptGenKey, then CreateCSR and the caller's CA callback, and deletes
 * the new container if the request fails. Certificate lookups list containers with
 * GetKeyContainers and compare each container's public key, as RSA XML, with certificates in the
 * current user's personal store or with a given key. Each PKCS#11 operation first calls
 * GetCardSerialNumber, which finds out which library recognizes the reader, then loads that
 * library again and acts on the slots whose token serial number equals the one found. The class
 * keeps no mutable state; native handles are taken and released inside each method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommonLib;
using CommonLib.Common;
using CommonLib.Dto;
using CommonLib.Dto.Result;
using CommonLib.Enums;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using SmartCardLib;

namespace CryptoAPILib
{
    /// <summary>
    /// Методы работы с CryptoAPI
    /// </summary>
    public static class CryptoAPI
    {
        /// <summary>
        /// CSP name passed to every CryptAcquireContext call and every CspParameters in this class,
        /// so every container created, listed, opened or deleted here belongs to this one provider.
        /// </summary>
        private const string PROVIDER_NAME = "Microsoft Base Smart Card Crypto Provider";
        /// <summary>
        /// PKCS#11 library loaded by file name alone, so the loader's search path decides which
        /// file is used; GetCardSerialNumber tries this library before LONGMAI_LIBRARY_PATH.
        /// </summary>
        private const string FEITIAN_LIBRARY_PATH = "eps2003csp11.dll";
        /// <summary>
        /// PKCS#11 library used only when the FEITIAN_LIBRARY_PATH library returns no serial number
        /// for the reader.
        /// </summary>
        private const string LONGMAI_LIBRARY_PATH = "cryptoide_pkcs11.dll";

        /// <summary>
        /// Длина ключа RSA 2048 бит (в старшем слове флагов CryptGenKey)
        /// </summary>
        private const uint RSA2048BIT_KEY = 0x08000000;

        public const string DEFAULT_SOPIN = "entersafe";

        /// <summary>
        /// Cоздание пары ключей и CSR
        /// </summary>
        /// <param name="cardReader">кард-ридер</param>
        /// <param name="subjectDto">субъект</param>
        /// <param name="certificateDto">сертификат с заполненными свойствами для выдачи (Subject, CertificateTemplate, Name)</param> 
        /// <param name="writeLog">функция для записи в лог</param>
        /// <param name="addCertificateRequestToCA">внешняя функция добавления запроса в CA</param>
        /// <returns></returns>
        public static async Task<AddCertificateRequestToCAResultDto> CreateKeyPairAndCSR(
            string cardReader,
            SubjectDto subjectDto,
            CertificateDto certificateDto,
            WriteLogAction writeLog,
            AddCertificateRequestToCA addCertificateRequestToCA)
        {
            // Stays null if the CA callback throws, because the catch below logs that error and
            // does not rethrow; callers must test for null as well as for RequestId.
            AddCertificateRequestToCAResultDto result = null;            

            writeLog("Производится генерация ключей на смарт-карте...");                                

            IntPtr hProv = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;
            string containerName = null;
            // Example: cardReader "Reader 0" gives \\.\Reader 0\, a name that names the reader and
            // leaves the container part empty, so with CRYPT_NEWKEYSET the provider creates a new
            // container on that reader under a name it picks itself.
            string contName = $@"\\.\{cardReader}\";
            try
            {
                if (!NativeMethods.CryptAcquireContext(ref hProv, contName,
                                                       PROVIDER_NAME,
                                                       NativeMethods.ProviderType.PROV_RSA_FULL,
                                                       NativeMethods.ContextFlags.CRYPT_NEWKEYSET))
                {
                    // Win32Exception() with no argument takes the last Win32 error, so it has to
                    // be built right after the failed call and before writeLog runs code that
                    // could overwrite that error.
                    Win32Exception ex = new Win32Exception();
                    var error = "CryptAcquireContext завершен с ошибкой 0x" + ex.NativeErrorCode.ToString("X8") + "\n\tОписание : " + ex.Message;
                    writeLog(error);
                    throw ex;
                }

                var containerNameBuilder = new StringBuilder(1024);
                var cbData = (uint)containerNameBuilder.Capacity;
                // Reads back the name the provider gave the new container. The name is needed to
                // reopen the key through CspParameters and to delete the container if the CA step
                // fails. cbData goes in as the buffer capacity of 1024 characters.
                if (!NativeMethods.CryptGetProvParam(hProv, NativeMethods.ProviderParamType.PP_CONTAINER, containerNameBuilder, ref cbData, 0))
                {
                    Win32Exception ex = new Win32Exception();
                    var error = "CryptGetProvParam завершен с ошибкой 0x" + ex.NativeErrorCode.ToString("X8") + "\n\tОписание : " + ex.Message;
                    writeLog(error);
                    throw ex;
                }


                containerName = containerNameBuilder.ToString();

                // The upper word of the flags carries the key length (0x0800 = 2048 bits).
                // AT_SIGNATURE is the same key spec that WriteCertificateToSmartCard later asks
                // for with CryptGetUserKey.
                if (!NativeMethods.CryptGenKey(hProv, NativeMethods.KeySpec.AT_SIGNATURE, RSA2048BIT_KEY, ref hKey))
                {
                    Win32Exception ex = new Win32Exception();
                    var error = "CryptGenKey завершен с ошибкой 0x" + ex.NativeErrorCode.ToString("X8") + "\n\tОписание : " + ex.Message;
                    writeLog(error);
                    throw ex;
                }

                writeLog("Ключи успешно сгенерированы.");
            }
            catch (Exception ex)
            {
                // Cleanup on failure destroys the key handle first and then releases the context.
                // The original exception is rethrown, unless releasing the context fails, in which
                // case that failure's exception is thrown instead.
                if (hKey != IntPtr.Zero)
                {
                    if (!NativeMethods.CryptDestroyKey(hKey))
                    {
                        Win32Exception ex2 = new Win32Exception();
                        var error = "CryptDestroyKey завершен с ошибкой 0x" + ex2.NativeErrorCode.ToString("X8") + "\n\tОписание : " + ex2.Message;
                        writeLog(error);
                        throw ex;
                    }
                }
                if (hProv != IntPtr.Zero)
                {
                    if (!NativeMethods.CryptReleaseContext(hProv, 0))
                    {
                        Win32Exception ex2 = new Win32Exception();
                        var error = "CryptReleaseContext завершен с ошибкой 0x" + ex2.NativeErrorCode.ToString("X8") + "\n\tОписание : " + ex2.Message;
                        writeLog(error);
                        throw ex2;
                    }
                }
                throw ex;
            }

            // The key pair stays in its container; the handles made for it are released.
            NativeMethods.CryptDestroyKey(hKey);
            NativeMethods.CryptReleaseContext(hProv, 0);
            // Cleared so that the CRYPT_DELETEKEYSET call in the catch below starts from an empty
            // handle.
            hProv = IntPtr.Zero;

            // Reopens the new container by its name alone. With UseExistingKey the constructor
            // fails rather than generating a fresh key if the container cannot be found.
            var cspParams = new CspParameters((int)NativeMethods.ProviderType.PROV_RSA_FULL,
                                                                PROVIDER_NAME, containerName)
            {                
                Flags = CspProviderFlags.UseExistingKey
            };

            // The provider wraps the private key held on the card, so CreateCSR signs the request
            // with that key.
            using (var rsaProvider = new RSACryptoServiceProvider(cspParams))
            {      
                try
                {
                    writeLog("Создание запроса на сертификат...");

                    // The CSR is stored on certificateDto before the callback runs, because the
                    // callback receives that object.
                    certificateDto.CSR = CreateCSR(rsaProvider, subjectDto.SubjectName);

                    writeLog("Запрос на сертификат успешно создан.");

                    writeLog("Отправка запроса на сертификат на сервер CA...");

                    result = await addCertificateRequestToCA(subjectDto, certificateDto);

                    // RequestId is copied even when it is 0. The throw below then sends that case
                    // into the same catch as a callback exception.
                    certificateDto.RequestId = result.RequestId;

                    if (certificateDto.RequestId > 0)
                    {
                        writeLog(string.Format("Запрос на сертификат успешно добавлен в CA, ID запроса = {0}", certificateDto.RequestId));
                    }
                    else
                    {
                        throw new Exception("Получено значение RequestId = 0");
                    }
                }
                catch (Exception ex)
                {
                    // Every failure in this block is logged and shown in a message box, and none
                    // is rethrown.
                    var error = "Ошибка при отправке запроса на сертификат на сервер CA: " + ex.GetAllErrorMessages();
                    writeLog(error);

                    Utils.MessageBoxError(error);

                    // Deletes the container so that no key pair without a certificate request is
                    // left on the card. Example: the callback returns RequestId 0, so the
                    // container is deleted and result is returned non-null with RequestId 0.
                    if (containerName.Length > 0)
                    {
                        writeLog("Отмена записи пары ключей на смарт-карту ...");
                        NativeMethods.CryptAcquireContext(ref hProv, containerName, PROVIDER_NAME, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_DELETEKEYSET);
                        writeLog("Отмена записи пары ключей на смарт-карту выполнена.");
                        NativeMethods.CryptReleaseContext(hProv, 0);
                    }
                }
            }

            // Returns the callback's own result: null after a callback exception, and otherwise
            // the DTO with whatever RequestId it carried.
            return result;
        }

        /// <summary>
        /// Builds a PKCS#10 request in PEM form, signed by the key behind rsaProvider with SHA-512
        /// and PKCS#1 v1.5 padding; subjectName is parsed as an X.500 distinguished name.
        /// </summary>
        public static string CreateCSR(RSACryptoServiceProvider rsaProvider, string subjectName)
        {
            // The subject's values come quoted where they need it (SubjectDto.SubjectName).
            CertificateRequest request = new CertificateRequest(subjectName, rsaProvider, HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1);

            // The key usage extension is marked critical (second argument true) and allows four
            // usages: data and key encipherment, non-repudiation and digital signature.
            var keyUsage = new X509KeyUsageExtension((
                X509KeyUsageFlags.DataEncipherment |
                X509KeyUsageFlags.KeyEncipherment |
                X509KeyUsageFlags.NonRepudiation |
                X509KeyUsageFlags.DigitalSignature), true);

            request.CertificateExtensions.Add(keyUsage);

            // DER-encoded request. It is written as Base64 in lines of 64 characters between the
            // PEM header and footer lines.
            byte[] certificateSigningRequest = request.CreateSigningRequest();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("-----BEGIN CERTIFICATE REQUEST-----");
            string base64 = Convert.ToBase64String(certificateSigningRequest);
            for (int i = 0; i < base64.Length; i += 64)
            {
                // Example: a Base64 string of 150 characters gives i = 0, 64 and 128, so lines of
                // 64, 64 and Math.Min(64, 22) = 22 characters.
                int length = Math.Min(64, base64.Length - i);
                sb.AppendLine(base64.Substring(i, length));
            }
            sb.AppendLine("-----END CERTIFICATE REQUEST-----");
            return sb.ToString();
        }

        /// <summary>
        /// Получить список сертификатов с кард-ридера
        /// </summary>
        /// <param name="cardReader"></param>
        /// <param name="writeLog"></param>
        /// <returns></returns>
        public static List<X509Certificate2> GetCertificates(string cardReader, WriteLogAction writeLog = null)
        {
            // Collects, for each key container on the reader, the matching certificate from the
            // user store that has a private key.
            var result = new List<X509Certificate2>();
            X509Store myX509Store = null;

            try
            {
                // Certificates are taken from the current user's personal store, not read from the
                // card, so a container's certificate is found only if it is present in that store.
                myX509Store = new X509Store(StoreName.My, StoreLocation.CurrentUser);

                myX509Store.Open(OpenFlags.OpenExistingOnly);              

                // Errors from GetKeyContainers reach the outer catch, which ends the whole search.
                foreach (var container in GetKeyContainers(cardReader))
                {          
                    var cspParams = new CspParameters((int)NativeMethods.ProviderType.PROV_RSA_FULL,
                                                                PROVIDER_NAME, container)
                    {
                        Flags = CspProviderFlags.UseExistingKey
                    };

                    string publicKeyXml = null;
                    try
                    {
                        using (var rsa = new RSACryptoServiceProvider(cspParams))
                        {
                            // false exports only the public part, the modulus and the exponent,
                            // which is what the store certificates are compared against.
                            publicKeyXml = rsa.ToXmlString(false);
                        }

                        foreach (X509Certificate2 item in myX509Store.Certificates)
                        {    
                            // Only an RSA key (OID 1.2.840.113549.1.1.1) can match; reading
                            // another kind of key throws.
                            if (item.PublicKey.Oid.Value == "1.2.840.113549.1.1.1" && item.PublicKey.Key.ToXmlString(false) == publicKeyXml)
                            {                                    
                                // Only store entries with a private key count. The first match for
                                // a container is added and the inner loop stops, so each container
                                // yields at most one certificate.
                                if (item.HasPrivateKey)
                                {                                
                                    result.Add(item);
                                    break;
                                }                                    
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string err = ex.GetAllErrorMessages();

                        // These two localized messages, for a missing key and for a container
                        // missing from the card, are expected for empty containers and are not
                        // logged. The comparison is on exact text, so any other wording gets
                        // logged.
                        if (err != "Ключ не существует." && err != "Запрашиваемый контейнер ключа не существует на этой смарт-карте.")
                        {
                            CommonObject.WriteLog(err);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // With writeLog given, the error is logged and the certificates found before the
                // failure are returned; without it, the error is thrown as a new exception.
                string err = $"Ошибка чтения списка сертификатов смарт-карты(токена): {ex.GetAllErrorMessages()}. Возможно, отсутствуют драйвера устройства чтения смарт-карты(токена).";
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
                // Runs on every path, including the rethrow when writeLog is null.
                if (myX509Store != null) myX509Store.Close();

            }
            return result;            
        }

        /// <summary>
        /// Поиск контейнера по публичному ключу
        /// </summary>
        /// <param name="cardReader"></param>
        /// <param name="certPublicKeyXml"></param>
        /// <returns></returns>
        public static string FindContainerByPublicKey(string cardReader, string certPublicKeyXml)
        {
            // Returns the name of the first container on the reader whose public key matches
            // certPublicKeyXml, or null.
            X509Store myX509Store = null;

            try
            {
                myX509Store = new X509Store(StoreName.My, StoreLocation.CurrentUser);

                myX509Store.Open(OpenFlags.OpenExistingOnly);

                // Containers are tried in the order GetKeyContainers returns them. There is no
                // outer catch, so errors from listing the containers reach the caller.
                foreach (var container in GetKeyContainers(cardReader))
                {
                    var cspParams = new CspParameters((int)NativeMethods.ProviderType.PROV_RSA_FULL,
                                                                PROVIDER_NAME, container)
                    {
                        Flags = CspProviderFlags.UseExistingKey
                    };

                    try
                    {
                        using (var rsaProvider = new RSACryptoServiceProvider(cspParams))
                        {
                            // Both sides come from ToXmlString(false), so the same RSA key gives
                            // the same text.
                            if (rsaProvider.ToXmlString(false) == certPublicKeyXml)
                            {
                                return container;
                            }
                        }                        
                    }
                    catch (Exception ex)
                    {
                        string err = ex.GetAllErrorMessages();

                        if (err != "Ключ не существует." && err != "Запрашиваемый контейнер ключа не существует на этой смарт-карте.")
                        {
                            CommonObject.WriteLog(err);
                        }
                    }
                }
            }
            finally
            {
                if (myX509Store != null) myX509Store.Close();
                
            }

            // Reached when no container matches or when every container failed with an exception
            // that was swallowed above.
            return null;
        }

        /// <summary>
        /// Lists the names of all key containers the provider sees on the reader.
        /// </summary>
        private static List<string> GetKeyContainers(string cardReader)
        {            
            List<string> containers = new List<string>();
            var hProv = IntPtr.Zero;
            try
            {
                
                var contName = $@"\\.\{cardReader}\";
                // CRYPT_VERIFYCONTEXT opens the provider for the reader without opening any
                // container, which is enough for listing containers.
                if (!NativeMethods.CryptAcquireContext(ref hProv, contName, PROVIDER_NAME, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_VERIFYCONTEXT))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                uint pdwDataLen = 0;
                var dwFlags = NativeMethods.ContextFlags.CRYPT_FIRST;
                // With a null buffer the call only reports the size needed, which for
                // PP_ENUMCONTAINERS is the length of the longest name. The loop below starts again
                // with CRYPT_FIRST, so this call consumes no name.
                if (!NativeMethods.CryptGetProvParam(hProv, NativeMethods.ProviderParamType.PP_ENUMCONTAINERS,
                                                     null, ref pdwDataLen, (uint)dwFlags))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // The first pass uses CRYPT_FIRST, and each later pass uses CRYPT_NEXT because the
                // update runs after the body. The loop ends at the first call that returns false.
                for (var szNameContainer = new StringBuilder((int)pdwDataLen + 1); NativeMethods.CryptGetProvParam(hProv, NativeMethods.ProviderParamType.PP_ENUMCONTAINERS, szNameContainer, ref pdwDataLen, (uint)dwFlags); dwFlags = NativeMethods.ContextFlags.CRYPT_NEXT)
                {
                    var container = szNameContainer.ToString();
                    containers.Add(container);
                    // Each call shrinks the length to the name it wrote; the next name may be longer.
                    pdwDataLen = (uint)szNameContainer.Capacity;
                }

                // Read right after the failed call. ERROR_NO_MORE_ITEMS is the normal end of the
                // list; any other error is thrown and the names already collected are discarded.
                var lastError = Marshal.GetLastWin32Error();
                if (lastError != NativeMethods.ERROR_NO_MORE_ITEMS)
                {
                    throw new Win32Exception(lastError);
                }
            }
            finally
            {
                if (hProv != IntPtr.Zero)
                {
                    // A failed release in the finally block throws, and that exception replaces
                    // any exception coming from the try block.
                    if (!NativeMethods.CryptReleaseContext(hProv, 0))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                    hProv = IntPtr.Zero;
                }
            }

            return containers;
        }

        /// <summary>
        /// Записать сертификат на токен
        /// </summary>
        /// <param name="cardReader"></param>
        /// <param name="certificateBytes"></param>
        public static void WriteCertificateToSmartCard(string cardReader, byte[] certificateBytes, WriteLogAction writeLog)
        {
            X509Certificate2 cert;            

            try
            {
                // A parse failure is logged and the method returns without throwing and without a
                // message box.
                cert = new X509Certificate2(certificateBytes);
            }
            catch (Exception ex)
            {
                writeLog(String.Concat("Ошибка создания объекта сертификата из массива байт. Ошибка: ", ex.GetAllErrorMessages()));

                return;
            }
            
            // The certificate's public key is what identifies the container that holds its private
            // key.
            var publicKeyXml = cert.PublicKey.Key.ToXmlString(false);
            var containerName = CryptoAPI.FindContainerByPublicKey(cardReader, publicKeyXml);

            // No container on the card holds this key, so the method shows a warning and stops
            // before any native handle is taken.
            if (String.IsNullOrEmpty(containerName))
            {
                var error = "На смарт-карте не найден публичный ключ для данного сертификата.";
                writeLog(error);

                Utils.MessageBoxWarning(error);

                return;
            }      
            
            IntPtr hProv = IntPtr.Zero, hKey = IntPtr.Zero;

            try
            {
                
                // Example: reader "Reader 0" and container "abc" give \\.\Reader 0\abc. With
                // CRYPT_SILENT the provider may not show any UI, so the call fails if it would
                // need to prompt.
                var contName = $@"\\.\{cardReader}\{containerName}";
                if (!NativeMethods.CryptAcquireContext(ref hProv, contName, PROVIDER_NAME, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_SILENT))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // AT_SIGNATURE matches the key spec used when CreateKeyPairAndCSR generated the
                // pair.
                if (!NativeMethods.CryptGetUserKey(hProv, NativeMethods.KeySpec.AT_SIGNATURE, ref hKey))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // KP_CERTIFICATE stores the certificate's DER bytes in the container next to its
                // key.
                if (!NativeMethods.CryptSetKeyParam(hKey, NativeMethods.KeyParameter.KP_CERTIFICATE, cert.RawData, 0))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                var success = "Сертификат успешно загружен на смарт-карту.";
                writeLog(success);

                Utils.MessageBoxInformation(success);
            }
            finally
            {
                // Runs on success and on failure; a Win32Exception from the try block still
                // reaches the caller after this cleanup.
                NativeMethods.CryptDestroyKey(hKey);
                NativeMethods.CryptReleaseContext(hProv, 0);
            }
        }

        /// <summary>
        /// There is no catch here, so bytes that do not parse as a certificate throw to the caller.
        /// The error text lists the chain status messages.
        /// </summary>
        public static bool IsCertificateValid(byte[] certificateBytes, out string error)
        {
            var cert = new X509Certificate2(certificateBytes);

            X509Chain chain = new X509Chain();

            //Трабла при проверке любого сертификата на сайте как http - Не проверять отзыв корневых сертификатов
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
            // Revocation is checked online for every element of the chain except the root, because
            // of the ExcludeRoot flag set above.
            chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            // The chain is checked at the current local time.
            chain.ChainPolicy.VerificationTime = DateTime.Now;
            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 0, 0);

            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
            bool chainIsValid = chain.Build(cert);

            error = String.Empty;

            if (!chainIsValid)
            {
                var sbError = new StringBuilder();

                // Each status text is trimmed, given a final period if it lacks one, and preceded
                // by a newline. Example: "A" and "B." give "\nA.\nB.", which the final Trim turns
                // into "A.\nB.".
                foreach (var i in chain.ChainStatus)
                {
                    String useStatusInformation = i.StatusInformation.Trim();
                    if (!String.IsNullOrEmpty(useStatusInformation))
                    {
                        if (!useStatusInformation.EndsWith("."))
                        {
                            useStatusInformation += ".";
                        }
                    }

                    sbError.Append(Environment.NewLine + useStatusInformation);
                }

                error = sbError.ToString().Trim();
            }

            // The result depends on the text and not on chainIsValid: a failed chain whose status
            // texts are all empty still returns true.
            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Получить серийный номер смарт-карты
        /// </summary>
        /// <param name="cardReader"></param>
        /// <returns></returns>
        public static string GetCardSerialNumber(string cardReader, out TokenManufacturers tokenManufacturer)
        {
            // The manufacturer is found by which PKCS#11 library recognizes the reader: the
            // Feitian library is tried first, then Longmai. If neither gives a serial number, the
            // manufacturer stays Undefined.
            tokenManufacturer = TokenManufacturers.Undefined;

            // Returns null with the manufacturer left Undefined, and no library is loaded.
            if (String.IsNullOrEmpty(cardReader))
            {
                return null;
            }

            // The second library is tried only when the first returns null or whitespace; a
            // non-empty result from the first always decides the manufacturer.
            var serialNumber = GetCardSerialNumberFeitian(cardReader);

            if (String.IsNullOrWhiteSpace(serialNumber))
            {
                serialNumber = GetCardSerialNumberMToken(cardReader);
                if (!String.IsNullOrWhiteSpace(serialNumber))
                    tokenManufacturer = TokenManufacturers.Longmai;
            }
            else
            {
                tokenManufacturer = TokenManufacturers.Feitian;
            }                

            return serialNumber;
        }

        /// <summary>
        /// Same lookup as the overload above, with the manufacturer discarded.
        /// </summary>
        public static string GetCardSerialNumber(string cardReader)
        {
            return GetCardSerialNumber(cardReader, out TokenManufacturers tokenManufacturer);
        }

        /// <summary>
        /// Loads the library on every call; the using block unloads it when the method returns.
        /// </summary>
        public static string GetCardSerialNumberFeitian(string cardReader)
        {
            try
            {
                var path = FEITIAN_LIBRARY_PATH;
                var factories = new Pkcs11InteropFactories();
                using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, path, AppType.SingleThreaded))
                {
                    pkcs11Library.GetInfo();
                    List<ISlot> slots = pkcs11Library.GetSlotList(SlotsType.WithTokenPresent);
                    foreach (ISlot slot in slots)
                    {
                        ISlotInfo slotInfo = slot.GetSlotInfo();
                        if (slotInfo.SlotFlags.TokenPresent)
                        {
                            ITokenInfo tokenInfo = slot.GetTokenInfo();

                            // Exact, case-sensitive equality between the reader name and the slot
                            // description; the first slot that matches wins.
                            if (cardReader.Equals(slotInfo.SlotDescription))
                            {
                                return tokenInfo.SerialNumber;
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                // Any failure, including a library that cannot be loaded, is logged and gives
                // null, so GetCardSerialNumber goes on to the next library.
                CommonObject.WriteLog("GetCardSerialNumberFeitian: " + ex.GetAllErrorMessages());
                return null;
            }
        }

        public static string GetCardSerialNumberMToken(string cardReader)
        {
            try
            {
                var path = LONGMAI_LIBRARY_PATH;
                var factories = new Pkcs11InteropFactories();
                using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, path, AppType.SingleThreaded))
                {
                    pkcs11Library.GetInfo();
                    List<ISlot> slots = pkcs11Library.GetSlotList(SlotsType.WithTokenPresent);
                    foreach (ISlot slot in slots)
                    {
                        if (slot.GetSlotInfo().SlotFlags.TokenPresent)
                        {
                            ITokenInfo tokenInfo = slot.GetTokenInfo();

                            // Builds a reader-style name from the token's manufacturer ID and slot
                            // ID and removes NUL characters, so it can be compared with the reader
                            // name given by the caller.
                            string tokenReaderName = $"{tokenInfo.ManufacturerId} mToken CryptoIDE {tokenInfo.SlotId}".Replace("\0", "");

                            // Both names must start with the vendor word in the pattern, contain
                            // "CryptoID" and end in whitespace followed by digits. Only those
                            // trailing digits are compared: a reader name ending in " 1" matches
                            // the token whose SlotId is 1.
                            var readerMatch = Regex.Match(cardReader, @"\ALongmai\s.*CryptoID.*\s(\d+)\Z");
                            var tokenMatch = Regex.Match(tokenReaderName, @"\ALongmai\s.*CryptoID.*\s(\d+)\Z");

                            if (readerMatch.Success && tokenMatch.Success && readerMatch.Groups[1].Value == tokenMatch.Groups[1].Value)
                            {
                                return tokenInfo.SerialNumber;
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                // As with the other library, any failure is logged and gives null.
                CommonObject.WriteLog("GetCardSerialNumberMToken: " + ex.GetAllErrorMessages());
                return null;
            }
        }        

        /// <summary>
        /// Отдает имя кард-ридера, содержащего сертификат
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        public static string GetCertificateCardReaderName(X509Certificate2 cert, WriteLogAction writeLog)
        {
            try
            {
                // Readers are listed through SmartCardLib; a null list gives null without any card
                // access.
                CardBase smartCard = new CardNative();
                var cardReaders = smartCard.ListReaders();

                if (cardReaders == null)
                {
                    return null;
                }

                foreach (var cardReader in cardReaders)
                {
                    // Each reader's certificates are read and compared by serial number, and the
                    // first reader holding a match wins. When writeLog is given, GetCertificates
                    // logs its own errors and returns what it found instead of throwing.
                    var cardCertificate = GetCertificates(cardReader, writeLog).FirstOrDefault(x => x.SerialNumber == cert.SerialNumber);

                    if (cardCertificate != null)
                        return cardReader;
                }

                return null;
            }
            catch (Exception ex)
            {
                // Any other error is logged when writeLog is given, and null is returned in either
                // case.
                if (writeLog != null)
                {
                    writeLog("Ошибка получения названия кард-ридера, содержащего сертификат SerialNumber=" + cert.SerialNumber + ": " + ex.GetAllErrorMessages());
                }
                return null;
            }
        }

        /// <summary>
        /// GetCardSerialNumber chooses the library; an unknown manufacturer throws before that
        /// library is loaded a second time.
        /// </summary>
        public static void SetTokenPin(string cardReader, string oldPin, string newPin)
        {
            var serialNumber = GetCardSerialNumber(cardReader, out TokenManufacturers tokenManufacturer);

            string libraryPath;

            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    libraryPath = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.Longmai:
                    libraryPath = LONGMAI_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception("Не удалось определить производителя токена. Операция смены PIN-кода не поддерживается.");
            }

            var factories = new Pkcs11InteropFactories();
            using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, libraryPath, AppType.SingleThreaded))
            {
                pkcs11Library.GetInfo();
                List<ISlot> slots = pkcs11Library.GetSlotList(SlotsType.WithTokenPresent);
                foreach (ISlot slot in slots)
                {
                    ITokenInfo tokenInfo = slot.GetTokenInfo();

                    // Every slot whose token serial number matches is acted on, because the loop
                    // does not stop at the first one.
                    if (tokenInfo.SerialNumber == serialNumber)
                    {
                        ISession session = slot.OpenSession(SessionType.ReadWrite);
                        try
                        {
                            // The session is not logged in, so under PKCS#11 C_SetPIN this changes
                            // the normal user's PIN, and oldPin must be that user's current PIN.
                            session.SetPin(oldPin, newPin);
                        }
                        finally
                        {
                            // The session is closed even if SetPin throws, and the exception then
                            // reaches the caller.
                            session.CloseSession();
                        }
                    }
                }
            }
        }

        public static string GetTokenName(string cardReader)
        {
            var serialNumber = GetCardSerialNumber(cardReader, out TokenManufacturers tokenManufacturer);

            string libraryPath;

            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    libraryPath = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.Longmai:
                    libraryPath = LONGMAI_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception("Не удалось определить производителя токена. Операция смены PIN-кода не поддерживается.");
            }

            var factories = new Pkcs11InteropFactories();
            using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, libraryPath, AppType.SingleThreaded))
            {
                pkcs11Library.GetInfo();
                List<ISlot> slots = pkcs11Library.GetSlotList(SlotsType.WithTokenPresent);
                foreach (ISlot slot in slots)
                {
                    ITokenInfo tokenInfo = slot.GetTokenInfo();

                    if (tokenInfo.SerialNumber == serialNumber)
                    {
                        // Returns the label of the first slot with a matching serial number, with
                        // NULs removed; PKCS#11 pads labels with blanks, and those blanks remain.
                        return tokenInfo.Label.Replace("\0", "");
                    }
                }
            }

            return null;
        }

        public static void SetTokenName(string cardReader, string tokenName)
        {
            var serialNumber = GetCardSerialNumber(cardReader, out TokenManufacturers tokenManufacturer);

            string libraryPath;

            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    libraryPath = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.Longmai:
                    libraryPath = LONGMAI_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception("Не удалось определить производителя токена. Операция смены названия токена не поддерживается.");
            }

            var factories = new Pkcs11InteropFactories();
            using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, libraryPath, AppType.SingleThreaded))
            {
                pkcs11Library.GetInfo();
                List<ISlot> slots = pkcs11Library.GetSlotList(SlotsType.WithTokenPresent);
                foreach (ISlot slot in slots)
                {
                    ITokenInfo tokenInfo = slot.GetTokenInfo();

                    if (tokenInfo.SerialNumber == serialNumber)
                    {
                        ISession session = slot.OpenSession(SessionType.ReadWrite);
                        try
                        {
                            // Template for a data object kept on the token (CKA_TOKEN true) that
                            // can be modified; the same list serves both for creating and for
                            // searching.
                            var objectAttributes = new List<IObjectAttribute>();

                            objectAttributes.Add(session.Factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, CKO.CKO_DATA));
                            objectAttributes.Add(session.Factories.ObjectAttributeFactory.Create(CKA.CKA_TOKEN, true));
                            objectAttributes.Add(session.Factories.ObjectAttributeFactory.Create(CKA.CKA_MODIFIABLE, true));
                            objectAttributes.Add(session.Factories.ObjectAttributeFactory.Create(CKA.CKA_APPLICATION, "TokenApplication"));
                            objectAttributes.Add(session.Factories.ObjectAttributeFactory.Create(CKA.CKA_VALUE, "Data object content"));
                                                                    
                            // The new object matches the template it was made from, so the search
                            // below finds at least this object, plus any other data object on the
                            // token with the same attributes.
                            IObjectHandle newObject = session.CreateObject(objectAttributes);

                            var foundObjects = session.FindAllObjects(objectAttributes);
                            if (foundObjects != null && foundObjects.Count > 0)
                            {
                                foreach (var foundObject in foundObjects)
                                {
                                    var objectAttributesNew = new List<IObjectAttribute>();
                                    // Each found object gets CKA_LABEL set to tokenName and a new
                                    // CKA_VALUE, so afterwards it no longer matches the search
                                    // template.
                                    objectAttributesNew.Add(session.Factories.ObjectAttributeFactory.Create(CKA.CKA_LABEL, tokenName));
                                    objectAttributesNew.Add(session.Factories.ObjectAttributeFactory.Create(CKA.CKA_VALUE, "New data object content"));
                                    session.SetAttributeValue(foundObject, objectAttributesNew);
                                }
                            }

                            // The object created above is destroyed after its update, so only
                            // objects that matched before this call keep tokenName.
                            session.DestroyObject(newObject);

                        }
                        finally
                        {
                            session.CloseSession();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Изменить значение PIN-кода администратора на смарт-карте(токене)        
        /// </summary>
        public static void ChangeTokenPINs(string cardReader, string oldSoPIN, string newSoPIN, string newUserPIN, string label)
        {
            // Selects the library in the same way as SetTokenPin; an unknown manufacturer throws
            // before the token is touched.
            var serialNumber = GetCardSerialNumber(cardReader, out TokenManufacturers tokenManufacturer);

            string libraryPath;

            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    libraryPath = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.Longmai:
                    libraryPath = LONGMAI_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception("Не удалось определить производителя токена. Операция не поддерживается.");
            }

            var factories = new Pkcs11InteropFactories();
            using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, libraryPath, AppType.SingleThreaded))
            {
                pkcs11Library.GetInfo();
                List<ISlot> slots = pkcs11Library.GetSlotList(SlotsType.WithTokenPresent);
                foreach (ISlot slot in slots)
                {
                    ITokenInfo tokenInfo = slot.GetTokenInfo();

                    if (tokenInfo.SerialNumber == serialNumber)
                    {                        
                        // Under PKCS#11, C_InitToken with the SO PIN reinitializes the token: it
                        // destroys the objects that can be destroyed and sets the label. It fails
                        // while sessions are open, so it runs before OpenSession.
                        slot.InitToken(oldSoPIN, label);                       
                                                                         
                        using (ISession session = slot.OpenSession(SessionType.ReadWrite))
                        {
                            try
                            {
                                // A session already logged in is logged out first, so that the
                                // SO login starts with none.
                                if (session.GetSessionInfo().State != CKS.CKS_RW_PUBLIC_SESSION)
                                    session.Logout();

                                // An SO login is needed for both calls below: SetPin in an SO
                                // session changes the SO PIN, and InitPin sets the normal user's
                                // PIN.
                                session.Login(CKU.CKU_SO, oldSoPIN);
                                session.SetPin(oldSoPIN, newSoPIN);
                                session.InitPin(newUserPIN);
                            }
                            finally
                            {
                                // Logs out on every path; the using block then closes the session.
                                session.Logout();
                            }
                        }
                    }
                }
            }
        }

        public static void DeleteCertificateFromToken(string cardReader, X509Certificate2 certificate, WriteLogAction writeLog)
        {
            IntPtr hProv = IntPtr.Zero, hKey = IntPtr.Zero;
            var publicKeyXml = certificate.PublicKey.Key.ToXmlString(false);
            // The container is found by the certificate's public key, in the same way as in
            // WriteCertificateToSmartCard.
            var containerName = CryptoAPI.FindContainerByPublicKey(cardReader, publicKeyXml);

            if (String.IsNullOrEmpty(containerName))
            {
                var error = "На смарт-карте не найден публичный ключ для данного сертификата.";
                writeLog(error);

                Utils.MessageBoxWarning(error);

                return;
            }

            try
            {
                
                var contName = $@"\\.\{cardReader}\{containerName}";
                // CRYPT_DELETEKEYSET deletes the whole container, both the key pair and any
                // certificate stored in it. When the call returns false, nothing is logged, shown
                // or thrown.
                if (NativeMethods.CryptAcquireContext(ref hProv, contName, PROVIDER_NAME, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_DELETEKEYSET))
                {
                    var success = "Сертификат успешно удален из смарт-карты.";

                    writeLog(success);

                    Utils.MessageBoxInformation(success);
                }
            }
            finally
            {
                // Runs whether or not the deletion succeeded.
                NativeMethods.CryptDestroyKey(hKey);
                NativeMethods.CryptReleaseContext(hProv, 0);
            }
        }

        /// <summary>
        /// Проверить корректность PIN-кода на токене
        /// </summary>
        public static void CheckLogin(string cardReader, string PIN, bool isSO)
        {
            // A wrong PIN shows up as an exception from Login. If no slot matches the serial
            // number, the method returns normally, so the absence of an exception does not prove
            // that any PIN was checked.
            var serialNumber = GetCardSerialNumber(cardReader, out TokenManufacturers tokenManufacturer);

            string libraryPath;

            switch (tokenManufacturer)
            {
                case TokenManufacturers.Feitian:
                    libraryPath = FEITIAN_LIBRARY_PATH;
                    break;
                case TokenManufacturers.Longmai:
                    libraryPath = LONGMAI_LIBRARY_PATH;
                    break;
                default:
                    throw new Exception("Не удалось определить производителя токена. Операция не поддерживается.");
            }

            var factories = new Pkcs11InteropFactories();
            using (IPkcs11Library pkcs11Library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, libraryPath, AppType.SingleThreaded))
            {
                pkcs11Library.GetInfo();
                List<ISlot> slots = pkcs11Library.GetSlotList(SlotsType.WithTokenPresent);
                foreach (ISlot slot in slots)
                {
                    ITokenInfo tokenInfo = slot.GetTokenInfo();

                    if (tokenInfo.SerialNumber == serialNumber)
                    {
                        using (ISession session = slot.OpenSession(SessionType.ReadWrite))
                        {
                            // isSO chooses whether the SO PIN or the normal user's PIN is checked.
                            var cku = isSO ? CKU.CKU_SO : CKU.CKU_USER;

                            session.Login(cku, PIN);
                            // On success the session is logged out at once, so the check leaves no
                            // session logged in.
                            session.Logout();
                        }
                    }
                }
            }
        }
    }
}
