/*
 * Integer-backed enums for form modes, identity and client documents, client kinds, certificate
 * states and dispositions, revocation reasons, tokens, delivery channels, orders, banks, reports
 * and signing options. Many members carry a Description attribute with Russian display text, which
 * a caller reads in place of the member name. Members without an explicit value take the previous
 * value plus one, so inserting or reordering members renumbers every later one. A few enums give
 * one value two names, which makes turning a value back into a name ambiguous.
 */
using System.ComponentModel;

namespace CommonLib.Enums
{
    public enum FormEditModes
    {
        Add, // Добавление новой записи
        Edit, // Редактирование существующей
        View, // Просмотр существующей
        Selection // Выбор из списка существующих записей
    }

    /// <summary>
    /// Типы документов, удостоверяющих личность.
    /// </summary>
    public enum PassportTypes
    {
        /// <summary>
        /// None is 0, the default of any unassigned field of this type; every None member in these
        /// enums is likewise first and therefore 0.
        /// </summary>
        [Description("Значение не установлено")]
        None,

        [Description("Паспорт ПМР")]
        PMRPassport,

        [Description("Паспорт СССР")]
        SSSRPassport,

        [Description("Заграничный паспорт")]
        InternationalPassport,

        [Description("Удостоверение личности гражданина иностранного государства")]
        ForeignIdentityPassport
    }

    /// <summary>
    /// Типы документов клиента.
    /// </summary>
    public enum DocumentTypes
    {
        /// <summary>
        /// Here 0 is described as "other document", so the default means an unclassified document,
        /// not a missing one.
        /// </summary>
        [Description("Иной документ")]
        None,

        [Description("Фото клиента")]
        ClientPhoto,

        [Description("Фото клиента с документом")]
        ClientPhotoWithDocument,

        [Description("Доверенность юридического лица")]
        PowerAttorney,

        [Description("Паспорт/Удостоверение личности")]
        Passport,

        [Description("Заявление о присоединении к регл.УЦ и выдаче первого сертификата")]
        StatementOfRegistration,

        [Description("Акт приемо-передачи токена")]
        ActOfAcceptingTransferOfToken,

        [Description("Заявление на создание последующего сертификата")]
        StatementJoinToCARegulationsReport,

        [Description("Заявление на аннулирование сертификата")]
        StatementForRevokeCertificateReport,

        [Description("Заявление на приостановление сертификата")]
        StatementForPauseCertificateReport,

        [Description("Заявление на возобновление сертификата")]
        StatementForResumeCertificateReport,

        [Description("Документ подтверждающий специальный статус")]
        SubjectSubTypeDocument,

        [Description("Выписка из ГРЮЛ")]
        CharterOfLegalEntity
    }

    /// <summary>
    /// Типы клиентов – участников процесса обслуживания в УЦ.
    /// </summary>
    public enum SubjectTypes
    {
        [Description("Значение не установлено")]
        None,

        [Description("Физическое лицо")]
        Physical,

        [Description("Юридическое лицо")]
        Juridical
    }

    /// <summary>
    /// Типы подтипов клиентов – участников процесса обслуживания в УЦ.
    /// </summary>
    public enum SubjectSubTypes
    {
        [Description("Значение не установлено")]
        None,

        /// <summary>
        /// NotSet is an alias of None, and both are 0. Either name parses to 0, but converting 0
        /// back to a name may give either one.
        /// </summary>
        [Description("Значение не установлено")]
        NotSet = None,

        [Description("Нотариус")]
        Notary,

        [Description("Судебный исполнитель")]
        Marshal,

        [Description("Следователь, дознаватель")]
        Coroner,

        [Description("Налоговый инспектор")]
        Taxer,

        [Description("Частный нотариус")]
        PrivateNotary
    }

    /// <summary>
    /// Статусы сертификатов открытых ключей.
    /// </summary>
    public enum CertificateStatuses
    {
        /// <summary>
        /// No explicit values, so the members are 0 to 5 in the order listed; none has a
        /// Description.
        /// </summary>
        CA_DISP_INCOMPLETE,

        CA_DISP_ERROR,

        CA_DISP_REVOKED,

        CA_DISP_VALID,

        CA_DISP_INVALID,

        CA_DISP_UNDER_SUBMISSION
    }

    /// <summary>
    /// Статусы записей токенов в БД.
    /// </summary>
    public enum TokenStatuses
    {
        [Description("Значение не установлено")]
        None,

        [Description("Введен")]
        New,

        [Description("Готов к реализации")]
        ReadyToRealize,

        [Description("Реализован")]
        Realized,

        [Description("Заблокирован")]
        Blocked
    }

    public enum TransportChannels
    {
        /// <summary>
        /// None has no Description, unlike EMAIL and SMS.
        /// </summary>
        None,

        [Description("EMAIL")]
        EMAIL,

        [Description("SMS")]
        SMS
    }

    public enum HistoryActions
    {
        /// <summary>
        /// Starts at 1, so the default 0 is not a named member.
        /// </summary>
        Created = 1,

        Updated,

        Deleted
    }

    /// <summary>
    /// Диспозиция сертификата открытого ключа.
    /// </summary>
    public enum CertificateDispositions
    {
        /// <summary>
        /// These values are the CA's numeric disposition codes and must not be renumbered.
        /// Requested (0) is a request the CA has given no disposition yet.
        /// </summary>
        Requested = 0,

        /// <summary>
        /// Only the listed numbers have names. A cast from any other number still produces a value,
        /// which Utils' disposition mapping sends, like Requested, to None.
        /// </summary>
        Processes = 8, // (0x8)

        UnderSubmission = 9, // (0x9)

        ArchivedForeignCertificate = 12, // (0xC)

        CACertificate = 15, // (0xF)

        ParentCACertificate = 16, // (0x10)

        KeyRecoveryAgentCertificate = 17, // (0x11)

        Issued = 20, // (0x14)

        Revoked = 21, // (0x15)

        Failed = 30, // (0x1E)

        Denied = 31, // (0x1F)
    }

    /// <summary>
    /// Причины аннулирования сертификата открытого ключа согласно RFC3280.
    /// </summary>
    public enum RevocationReasons
    {
        /// <summary>
        /// By position, the standard reasons take the values 0 to 6, with
        /// CRL_REASON_CERTIFICATE_HOLD at 6. The aliases below depend on these values.
        /// </summary>
        [Description("Причина не указана")]
        CRL_REASON_UNSPECIFIED,

        [Description("Компрометация ключа")]
        CRL_REASON_KEY_COMPROMISE,

        [Description("Компрометация ключа центра сертификации")]
        CRL_REASON_CA_COMPROMISE,

        [Description("Имя субъекта или другая информация изменена")]
        CRL_REASON_AFFILIATION_CHANGED,

        [Description("Замена сертификата")]
        CRL_REASON_SUPERSEDED,

        [Description("Завершение функционирования")]
        CRL_REASON_CESSATION_OF_OPERATION,

        [Description("Приостановка действия сертификата")]
        CRL_REASON_CERTIFICATE_HOLD,

        /// <summary>
        /// This and the next three members are aliases that attach domain descriptions to existing
        /// reason values. LostTokenWithDeletablePIN is 0, so it compares equal to
        /// CRL_REASON_UNSPECIFIED. CertificateSuspension equals the hold reason, so Utils reports
        /// it as Paused.
        /// </summary>
        [Description("Закрытый ключ или пароль токена не сохранены в тайне")]
        PVNotSaveTokenPassword = CRL_REASON_KEY_COMPROMISE,

        [Description("Утеря токена с удаляемым PIN-кодом")]
        LostTokenWithDeletablePIN = CRL_REASON_UNSPECIFIED,

        [Description("Неверные данные в сертификате")]
        InaccurateDataInCertificate = CRL_REASON_AFFILIATION_CHANGED,

        [Description("Приостановление действия сертификата")]
        CertificateSuspension = CRL_REASON_CERTIFICATE_HOLD,
    }

    /// <summary>
    /// Статусы приема сертификатов
    /// </summary>
    public enum CertificateClientStatuses
    {
        /// <summary>
        /// None and All have no Description. Utils' status mapping returns None for unmapped
        /// dispositions and never returns All.
        /// </summary>
        None,

        [Description("Запросы в ожидании")]
        UnderSubmission,

        [Description("Запросы отклоненные")]
        Denied,

        [Description("Сертификаты отозванные")]
        Revoked,

        [Description("Сертификаты выданные")]
        Issued,

        [Description("Сертификаты приостановленные")]
        Paused,

        All
    }

    /// <summary>
    /// Статус счета на оплату.
    /// </summary>
    public enum OrderStatuses
    {
        [Description("Значение не выбрано")]
        None,

        [Description("Новый")]
        New,

        [Description("Выставлен счет")]
        Billed,

        [Description("Оплачен")]
        Payed
    }

    public enum AuthorityTypes
    {
        /// <summary>
        /// As in TransportChannels and SubjectSubTypeDocTypes, None here has no Description.
        /// </summary>
        None,

        [Description("Устав")]
        Regulations,

        [Description("Доверенность")]
        PowerAttorney
    }

    public enum Banks
    {
        [Description("Значение не выбрано")]
        None,

        [Description("ЗАО «Агропромбанк»")]
        Agroprombank,

        [Description("ОАО «Эксимбанк»")]
        Eximbank,

        [Description("ЗАО «Приднестровский Сбербанк»")]
        Sberbank
    }

    public enum TokenManufacturers
    {
        /// <summary>
        /// Undefined is 0, so a default value means the manufacturer was not recognised.
        /// </summary>
        Undefined,

        Feitian,

        Longmai
    }

    /// <summary>
    /// Типы отчетных документов.
    /// </summary>
    public enum ReportsDocumentsTypes
    {
        /// <summary>
        /// Starts at 1, so the default 0 is not a report type; the later members follow as 2 to 9.
        /// </summary>
        [Description("Заявление о присоединении к регламенту Удостоверяющего центра СЗАО \"Dorvelin\"")]
        StatementJoinToCARegulations = 1,

        [Description("Заявление на создание и выдачу сертификата открытого ключа электронной подписи")]
        StatementForCreationCertificate,

        [Description("Свидетельство о выдаче сертификата открытого ключа электронной подписи в Удостоверяющем центре СЗАО \"Dorvelin\"")]
        CertificateOfIssuranceCertificate,

        [Description("Акт приема-передачи устройства USB-токен")]
        ActOfAcceptingTransferOfToken,

        [Description("Заявление на аннулирование сертификата")]
        StatementForRevokeCertificate,

        [Description("Заявление на приостановление действия сертификата")]
        StatementForPauseCertificate,

        [Description("Заявление на возобновление действия сертификата")]
        StatementForResumeCertificate,

        [Description("Протокол проверки электронной подписи")]
        CheckSignedDocumentReport,

        [Description("Счет на оплату")]
        BillReport
    }

    /// <summary>
    /// Действия со статусом сертификата
    /// </summary>
    public enum RevokeResumeActions
    {
        /// <summary>
        /// Resume follows as 2, so the default 0 is neither action.
        /// </summary>
        RevokeCertificate = 1, // Аннулирование сертификата
        Resume // Возобновление сертификата
    }

    public enum PdfCertificationLevel
    {
        /// <summary>
        /// The descriptions hold level names without the CERTIFIED_ prefix; for example,
        /// CERTIFIED_FORM_FILLING is described as FORM_FILLING.
        /// </summary>
        [Description("NOT_CERTIFIED")]
        NOT_CERTIFIED,

        [Description("NO_CHANGES_ALLOWED")]
        CERTIFIED_NO_CHANGES_ALLOWED,

        [Description("FORM_FILLING")]
        CERTIFIED_FORM_FILLING,

        [Description("FORM_FILLING_AND_ANNOTATIONS")]
        CERTIFIED_FORM_FILLING_AND_ANNOTATIONS
    }

    public enum SignDocumentTypes
    {
        [Description("Значение не установлено")]
        None,
        [Description("XML")]
        XML,
        [Description("PDF")]
        PDF
    }

    public enum SubjectSubTypeDocTypes
    {
        None,

        [Description("Удостоверение")]
        Identification,

        [Description("Другой документ")]
        OtherDocument
    }

    public enum PrivateKeyDeviceTypes
    {
        [Description("Значение не установлено")]
        None,

        [Description("PC (OC Windows)")]
        PC,

        [Description("Мобильное устройство")]
        MOBILE
    }
}
