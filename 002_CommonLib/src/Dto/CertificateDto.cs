using CommonLib.Common;
using CommonLib.Enums;
using Newtonsoft.Json;
using System;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO для таблицы Certificate - главная таблица с выгаданными сертификатами, в ней же содецится и инфомация об отозванных сертификатах
    /// </summary>
    public class CertificateDto
    {
        /// <summary>
        /// уникальный идентификатор записи
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Регистрационный номер сертификата получившегося при его выдаче
        /// </summary>
        public int RegId { get; set; }
        /// <summary>
        /// Ссылка на владельца сертификата
        /// </summary>
        public Guid SubjectId { get; set; }
        /// <summary>
        /// Сопутствующий регистрационный номер по запросу
        /// </summary>
        public int RequestId { get; set; }
        /// <summary>
        /// Запрос на получение сертификата в формате PKCS#10 - в кодировке BASE-64
        /// </summary>
        public string CSR { get; set; }
        /// <summary>
        /// Стандартное поле CommonName из сертификата
        /// </summary>
        public string CommonName { get; set; }
        /// <summary>
        /// Стандартное поле SubjectName из сертификата
        /// </summary>
        public string SubjectDN { get; set; }
        /// <summary>
        /// Дата начала действия сертификата
        /// </summary>
        public DateTime? NotBefore { get; set; }
        /// <summary>
        /// Дата окончания действия сертификата
        /// </summary>
        public DateTime? NotAfter { get; set; }
        /// <summary>
        /// Дата и время когда данный запрос был отправлен с клиента
        /// </summary>
        public DateTime SubmittedWhen { get; set; }
        /// <summary>
        /// Ссылка на того кто отправил с клиентской части запрос
        /// </summary>
        public Guid SubmittedBy { get; set; }
        /// <summary>
        /// Серийнй номер сертификата указанный при выдаче сертификата в обход CSR
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// Отпечаток сертификата - ХЭШ в DER представлении
        /// </summary>
        public string Thumbprint { get; set; }
        /// <summary>
        /// Данные в PEM формате о кдиенсткем сертификате
        /// </summary>
        public string RawCertificate { get; set; }
        /// <summary>
        /// Дата и время когда была разрешина данная операция, в данном случае, когда создавался сертификат
        /// </summary>
        public DateTime? ResolvedWhen { get; set; }
        /// <summary>
        /// Кем была разрешина операция выдача сертификата
        /// </summary>
        public Guid? ResolvedBy { get; set; }
        /// <summary>
        /// Причина отзыва сертификата - из таблицы-словаря RevocationReasons
        /// </summary>
        public RevocationReasons RevocationReason { get; set; }
        /// <summary>
        /// Если была указан причина - "другоя", то именно здесь указывается поясняющий текст по данной причине
        /// </summary>
        public string RevocationReasonComment { get; set; }
        /// <summary>
        /// Когда был отозван сертификат, если таков был имевшим место
        /// </summary>
        public DateTime? RevokedWhen { get; set; }
        /// <summary>
        /// Кем был отозван сертификат
        /// </summary>
        public Guid? RevokedBy { get; set; }
        /// <summary>
        /// Тип закрытого ключа - съемный носитель он или сгенерирован на стороне клиента - из таблицы-словаря PrivateKeyDeviceTypes
        /// </summary>
        public PrivateKeyDeviceTypes PrivateKeyDeviceTypeId { get; set; }

        /// <summary>
        /// Derived from the enum's description, so it is left out of JSON and costs nothing to
        /// send.
        /// </summary>
        [JsonIgnore]
        public string PrivateKeyDeviceTypeName { get { return PrivateKeyDeviceTypeId.DescriptionAttr(); } }


        /// <summary>
        /// Серийный номер носителя закрытого ключа
        /// </summary>
        public string PrivateKeyDeviceName { get; set; }


        /// <summary>
        /// В случае если использовался токен, то сюда помешается его серийны номер
        /// </summary>
        public string TokenSerialNumber { get; set; }

        /// <summary>
        /// Количество дней когда сертификат был поставлен на паузу
        /// </summary>
        public int? PausedDays { get; set; }
        /// <summary>
        /// Если сертифлкат был выдан в формате XADES, то он там и хрантся
        /// </summary>
        public string XadesXml { get; set; }
        /// <summary>
        /// Регистрационный номер выписки сертификата
        /// </summary>
        public Guid? DocRegId { get; set; }
        /// <summary>
        /// Было ли уведомлени пользователя об окончании срока сертфиката?
        /// </summary>
        public bool IsClientNotifiedAboutExpire { get; set; }
        /// <summary>
        /// Было ли уведомлени пользователя об окончании срока паузы сертфиката?
        /// </summary>
        public bool IsClientNotifiedAboutExpirePausedDays { get; set; }
        public SubjectSubTypes SubjectSubTypeId { get; set; }
        /// <summary>
        /// Returns null rather than a description when the subtype is NotSet, so that value never
        /// shows a label.
        /// </summary>
        public string SubjectSubTypeName { get { return SubjectSubTypeId == SubjectSubTypes.NotSet ? null : SubjectSubTypeId.DescriptionAttr(); } }

        public CertificateClientStatuses CertificateClientStatus
        {
            get
            {
                // Once the disposition has moved past Requested, it and the revocation reason
                // alone decide the status; the full record is only consulted while the request is
                // pending.
                if (Disposition != CertificateDispositions.Requested)
                {
                    return Utils.GetCertificateClientStatus(Disposition, RevocationReason);
                }
                return Utils.GetCertificateClientStatus(this);
            }
        }


        /// <summary>
        /// Numeric form of the status for consumers that expect an int; it changes whenever the
        /// computed status does.
        /// </summary>
        public int CertificateClientStatusInt { get { return (int)CertificateClientStatus; } }

        public CertificateDispositions Disposition { get; set; }

        public string DispositionMessage { get; set; }

        public string EMail { get; set; }

        public string Organization { get; set; }

        public string Country { get; set; }

        public string Locality { get; set; }

        public string SubjectKeyIdentifier { get; set; }

        /// <summary>
        /// Показывает был ли сертификат успешно записан на SmartCard
        /// </summary>
        [JsonIgnore]
        public bool IsCertificateWrittenToSmartCard { get; set; }

        [JsonIgnore]
        public bool IsExpired
        {
            get
            {
                // A certificate with either bound missing counts as not expired, so pending
                // requests never show as expired.
                if (!this.NotBefore.HasValue || !this.NotAfter.HasValue)
                {
                    return false;
                }

                // Both bounds are inclusive and compared with local time. For example, with
                // NotAfter at 10:00, the certificate is still valid at exactly 10:00 and expired
                // from 10:00:01.
                if (this.NotBefore.Value <= DateTime.Now && DateTime.Now <= this.NotAfter.Value)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
