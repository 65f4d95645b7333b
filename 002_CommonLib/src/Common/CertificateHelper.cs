using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Runtime.InteropServices;
using CommonLib.Dto;
using CommonLib.Enums;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace CommonLib.Common
{
    /// <summary>
    /// Static helpers over X509 certificates: DN element lookup, reading the custom subject
    /// extensions, and converting subject subtypes and statuses to and from strings. Extension
    /// values are read as ASCII text with the first two characters dropped.
    /// </summary>
    public static class CertificateHelper
    {
        /// <summary>
        /// OID-дополнение для идентификатора сертификата
        /// </summary>
        public const string CLIENT_ID_EXTENSION_OID = "1.3.6.1.4.1.58637.2.1.1";

        /// <summary>
        /// OID-дополнение для идентификатора субьекта (Пользователя)
        /// </summary>
        public const string PHYS_SUBJECT_ID_EXTENSION_OID = "1.3.6.1.4.1.52072.1.1";

        /// <summary>
        /// OID-дополнение для идентификатора субьекта (Организации). Организации по юр лицу.
        /// </summary>
        public const string JUR_SUBJECT_ID_EXTENSION_OID = "1.3.6.1.4.1.52072.1.2";

        /// <summary>
        /// OID-дополнение для идентификатора субьекта (Организации). Организации по госорганам.
        /// </summary>
        public const string GOV_SUBJECT_ID_EXTENSION_OID = "1.3.6.1.4.1.52072.1.3";

        /// <summary>
        /// OID-дополнение для субтипа субьекта.
        /// </summary>
        public const string SUBJECT_SUBTYPE_ID_EXTENSION_OID = "1.3.6.1.4.1.52072.1.4";

        /// <summary>
        /// OID-дополнение для subject key identifier.
        /// </summary>
        public const string SUBJECT_KEY_IDENTIFIER_EXTENSION_OID = "2.5.29.14";

        /// <summary>
        /// Элементы для формирования DN (Distinguished Name) в сертификате.
        /// </summary>
        public enum SubjectNameElements
        {
            /// <summary>
            /// Common Name (CN)
            /// </summary>
            CN,

            /// <summary>
            /// Organization (O)
            /// </summary>
            O,

            /// <summary>
            /// Locality Name (L)
            /// </summary>
            L,

            /// <summary>
            /// Organization Unit Name (OU)
            /// </summary>
            OU,

            /// <summary>
            /// State or Province Name (S)
            /// </summary>
            S,

            /// <summary>
            /// Country or region (C)
            /// </summary>
            C
        }

        /// <summary>
        /// Элементы для формирования DN (Distinguished Name) в сертификате.
        /// </summary>
        public static readonly Dictionary<SubjectNameElements, string> SubNameSybms = new Dictionary<SubjectNameElements, string>
        {
            {SubjectNameElements.CN, "CN="},
            {SubjectNameElements.O, "O="},
            {SubjectNameElements.L, "L="},
            {SubjectNameElements.OU, "OU="},
            {SubjectNameElements.S, "S="},
            {SubjectNameElements.C, "C="}
        };

        /// <summary>
        /// Возвращает значение по DN ключу
        /// </summary>
        /// <param name="subjName">Distinguished Name subject-а сертификата.</param>
        /// <param name="symb">Символ в строке subject name, определяющий значение. Например для O="".</param>
        /// <returns></returns>
        public static string GetOneElementFromSubjectName(this X500DistinguishedName subjName, SubjectNameElements symb = SubjectNameElements.CN)
        {
            var subjNameStr = subjName.Name;

            try
            {
                var oValueKey = SubNameSybms[symb];

                // Takes the first occurrence of the key, cuts at the next comma, removes the key
                // text and trims. For "CN=A B, O=C" and O this gives "C". A missing key gives ""
                // rather than null, and a value that itself contains a comma comes back cut at
                // that comma.
                return subjNameStr.IndexOf(oValueKey) >= 0 ? subjNameStr.Substring(subjNameStr.IndexOf(oValueKey)).Split(',').First().Replace(oValueKey, "").Trim() : "";
            }
            catch (Exception exc)
            {
                // Any parse failure, including a key absent from SubNameSybms, is rethrown with
                // the full DN text so the message shows which certificate failed.
                throw new Exception($"Ошибка разбора DistinguishedName(DN) сертификата \"{subjName.Name}\": {exc.Message}");
            }
        }

        /// <summary>
        /// Возвращает значение по DN ключу
        /// </summary>
        /// <param name="subjName">Distinguished Name subject-а сертификата.</param>
        /// <param name="symb">Символ в строке subject name, определяющий значение. Например для O="".</param>
        /// <returns></returns>
        public static string GetOneElementFromSubjectName(string subjName, SubjectNameElements symb = SubjectNameElements.CN)
        {
            // The string is parsed into an X500DistinguishedName first, so a malformed DN throws
            // here, before the wrapping catch in the other overload.
            return GetOneElementFromSubjectName(new X500DistinguishedName(subjName), symb);
        }

        /// <summary>
        /// Получить имя (описание) статуса сертификата. 
        /// Формат для использования простым пользователем.
        /// </summary>
        /// <param name="certificateClientStatus">Статус сертификата-связки</param>
        /// <returns>Наименование статуса Сертификата-связки в виде, понятном простому пользователю.</returns>
        public static string GetCertificateClientStatusSimpleName(CertificateClientStatuses certificateClientStatus)
        {

            switch (certificateClientStatus)
            {
                case CertificateClientStatuses.UnderSubmission:
                    return "Запрос";
                case CertificateClientStatuses.Issued:
                    return "Сертификат выдан";
                case CertificateClientStatuses.Revoked:
                    return "Сертификат отозван";
                case CertificateClientStatuses.Paused:
                    return "Сертификат приостановлен";
                case CertificateClientStatuses.Denied:
                    return "Запрос отклонен";
                // All and any unmapped value give an empty string, so no status value ever throws
                // here.
                case CertificateClientStatuses.All:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Возвращает идентификатор пользователя (физ. лица) 
        /// из X509 сертификата
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        public static string GetPhysSubjectIdFromCerficate(X509Certificate2 cert)
        {
            // Returns the first matching extension, or an empty string when the certificate has
            // none.
            foreach (var ext in cert.Extensions)
            {
                if (ext.Oid.Value == PHYS_SUBJECT_ID_EXTENSION_OID)
                {
                    // RawData is the DER encoding of the extension value. Its first two bytes are
                    // the string tag and a one-byte length, which holds for values under 128
                    // bytes. Bytes above 127 decode as '?' under ASCII, and data shorter than two
                    // bytes makes Remove throw.
                    return Encoding.ASCII.GetString(ext.RawData).Remove(0, 2);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Возвращает код организации из X509 сертификата.
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        public static string GetOrgRegNumberFromCerficate(X509Certificate2 cert)
        {
            foreach (var ext in cert.Extensions)
            {
                if (ext.Oid.Value == JUR_SUBJECT_ID_EXTENSION_OID)
                {
                    // Uses the same decoding as the physical-person identifier. Only the
                    // legal-entity OID is read; the government-body OID is not consulted here.
                    return Encoding.ASCII.GetString(ext.RawData).Remove(0, 2);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Возвращает subject key identifier из X509 сертификата.
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        private static string GetSubjectKeyIdentifierFromCertificate(X509Certificate2 cert)
        {
            foreach (var ext in cert.Extensions)
            {
                if (ext.Oid.Value == SUBJECT_KEY_IDENTIFIER_EXTENSION_OID)
                {
                    // The cast relies on the extensions collection returning the typed subject key
                    // identifier object for OID 2.5.29.14. The result is the identifier as hex
                    // text.
                    return ((X509SubjectKeyIdentifierExtension)ext).SubjectKeyIdentifier;
                }
            }

            // Empty string when the certificate carries no subject key identifier.
            return string.Empty;
        }

        /// <summary>
        /// Возвращает подтип субьекта из X509 сертификата.
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        public static SubjectSubTypes GetSubjectSubTypeFromCertificate(this X509Certificate2 cert)
        {
            foreach (var ext in cert.Extensions)
            {
                if (ext.Oid.Value == SUBJECT_SUBTYPE_ID_EXTENSION_OID)
                {
                    // An unrecognised subtype string throws from the converter, so this method
                    // throws rather than returning None. Only an absent extension gives None.
                    return ConvertSubjectSubTypeFromStringToEnum(Encoding.ASCII.GetString(ext.RawData).Remove(0, 2));
                }
            }

            return SubjectSubTypes.None;
        }

        /// <summary>
        /// Перевод подтипа субьекта из типа строка в enum.
        /// </summary>
        /// <param name="subjectSubTypeStr"></param>
        /// <returns></returns>
        public static SubjectSubTypes ConvertSubjectSubTypeFromStringToEnum(string subjectSubTypeStr)
        {
            // Null, empty or whitespace all map to None, mirroring None mapping to null in the
            // reverse conversion.
            if (string.IsNullOrWhiteSpace(subjectSubTypeStr))
                return SubjectSubTypes.None;

            // Matching is exact and case-sensitive, and these strings must stay in step with
            // ConvertSubjectSubTypeFromEnumToString.
            switch (subjectSubTypeStr)
            {
                case "notary":
                    return SubjectSubTypes.Notary;
                case "marshal":
                    return SubjectSubTypes.Marshal;
                case "coroner":
                    return SubjectSubTypes.Coroner;
                case "taxer":
                    return SubjectSubTypes.Taxer;
                case "private notary":
                    return SubjectSubTypes.PrivateNotary;
                default:
                    throw new Exception($"Неизвестный элемент SubjectSubTypeStr ({subjectSubTypeStr})");
            }
        }

        /// <summary>
        /// Перевод подтипа субьекта преставленного в enum в тип строка.
        /// </summary>
        /// <param name="subjectSubType"></param>
        /// <returns></returns>
        public static string ConvertSubjectSubTypeFromEnumToString(SubjectSubTypes subjectSubType)
        {
            switch (subjectSubType)
            {
                case SubjectSubTypes.None:
                    // None becomes null, not an empty string, and null converts back to None.
                    return null;
                case SubjectSubTypes.Notary:
                    return "notary";
                case SubjectSubTypes.Marshal:
                    return "marshal";
                case SubjectSubTypes.Coroner:
                    return "coroner";
                case SubjectSubTypes.Taxer:
                    return "taxer";
                case SubjectSubTypes.PrivateNotary:
                    return "private notary";
                default:
                    throw new Exception($"Неизвестный элемент {nameof(subjectSubType)} ({subjectSubType})");
            }
        }

        /// <summary>
        /// Lists the current user's personal certificates usable for signing: chain-valid, holding
        /// a private key, not expired and carrying a physical-person identifier. Returns an empty
        /// list when none qualify.
        /// </summary>
        public static List<SigningPluginCertificateDto> GetCertificatesDto()
        {
            var apiSignCertificateDtos = new List<SigningPluginCertificateDto>();

            var externStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            externStore.Open(OpenFlags.ReadOnly);
            // With validOnly set to true, only certificates whose chain validates are kept. The
            // physical-person OID filter is applied by the store search itself.
            var externCerts = externStore.Certificates.Find(X509FindType.FindByExtension,
                PHYS_SUBJECT_ID_EXTENSION_OID, true);

            foreach (var crt in externCerts)
            {
                // NotAfter is in local time, matching DateTime.Now. Certificates without a private
                // key cannot sign, so they are skipped.
                if (!crt.HasPrivateKey || crt.NotAfter < DateTime.Now)
                    continue;
                var certificateClientId = GetPhysSubjectIdFromCerficate(crt);

                // Skips a certificate whose identifier extension decodes to an empty string.
                if (string.IsNullOrEmpty(certificateClientId))
                    continue;

                // Description and IsQualified are the same for every entry. Dates are local time
                // in day.month.year 24-hour format. Subdivision comes from the S element and
                // Issuer from the issuer's O element; absent elements give "".
                var dto = new SigningPluginCertificateDto
                {
                    SubjectKeyId = GetSubjectKeyIdentifierFromCertificate(crt),
                    ThumbPrint = crt.Thumbprint,
                    SerialNumber = crt.SerialNumber,
                    ClientName = GetOneElementFromSubjectName(crt.SubjectName),
                    Organization = GetOneElementFromSubjectName(crt.SubjectName, SubjectNameElements.O),
                    Subdivision = GetOneElementFromSubjectName(crt.SubjectName, SubjectNameElements.S),
                    ClientId = certificateClientId,
                    Description = "Сертификат Пользователя; Идентификатор физического лица;",
                    NotBefore = $"{crt.NotBefore:dd.MM.yyyy HH:mm:ss}",
                    NotAfter = $"{crt.NotAfter:dd.MM.yyyy HH:mm:ss}",
                    Issuer = GetOneElementFromSubjectName(crt.IssuerName, SubjectNameElements.O),
                    IsQualified = true,
                    RawData = crt.RawData,
                    X509Certificate = crt
                };

                apiSignCertificateDtos.Add(dto);
            }

            return apiSignCertificateDtos;
        }

    }
}
