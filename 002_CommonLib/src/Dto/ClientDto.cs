using CommonLib.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO для таблицы Client - главная таблица с информацией о клиентах
    /// </summary>
    public class ClientDto
    {
        /// <summary>
        /// Уникальный идентификтаор записи - ссылается на таблицу User
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// регистрационный номер - соответствует значению таблицы Subject
        /// </summary>
        public int RegId { get; set; }
        /// <summary>
        /// Фамилия
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// Имя
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// Отчество
        /// </summary>
        public string MiddleName { get; set; }
        /// <summary>
        /// Фамилия + Имя + Отчество
        /// </summary>
        [JsonIgnore]
        public string FIO { get { return (LastName + " " + FirstName +" " + MiddleName).Replace("  ", " ").Trim(); } }
        /// <summary>
        /// Серия паспорта
        /// </summary>
        public string PassportSerial { get; set; }
        /// <summary>
        /// Номер паспорта
        /// </summary>
        public string PassportNumber { get; set; }
        /// <summary>
        /// Тип паспорта
        /// </summary>
        public PassportTypes PassportTypeId { get; set; }
        /// <summary>
        /// Кем выдан паспорт
        /// </summary>
        public string PassportIssuedBy { get; set; }
        /// <summary>
        /// Дата выдачи паспорта
        /// </summary>
        public DateTime? PassportIssuedOn { get; set; }
        /// <summary>
        /// Уникальный идентификатор физического лица в ГСУП (система от МВД), строка в HEX формате
        /// </summary>
        public string MvdPhysicalSubjectId { get; set; }
        /// <summary>
        /// Ссылка на строку с документом-заявление о присоединении к регламенту УЦ
        /// </summary>
        public Guid? StatementJoinToCARegulationsDocRegId { get; set; }
        /// <summary>
        /// Дата, когда было подано заявление о присоединении к регламенту УЦ
        /// </summary>
        public DateTime? StatementJoinToCARegulationsDocRegDate { get; set; }
        /// <summary>
        /// Кем создан
        /// </summary>
        public Guid CreatedBy { get; set; }
        /// <summary>
        /// Когда создан
        /// </summary>
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// Кем изменен
        /// </summary>
        public Guid UpdatedBy { get; set; }
        /// <summary>
        /// Когда изменен
        /// </summary>
        public DateTime UpdatedOn { get; set; }
        /// <summary>
        /// Ссылка на пользователя
        /// </summary>
        public Guid UserId { get; set; }
        /// <summary>
        /// Кем создан
        /// </summary>
        [JsonIgnore]
        public string CreatedByFIO { get; set; }
        /// <summary>
        /// Тип владельца - физическое или юридическое лицо, справочник SubjectTypes
        /// </summary>
        public SubjectTypes SubjectTypeId { get; set; }
        /// <summary>
        /// Регистрационный номер юридического лица
        /// </summary>
        public string OrgRegNumber { get; set; }
        /// <summary>
        /// Код из ОКПП юридического лица
        /// </summary>
        public string FiscalCode { get; set; }
        /// <summary>
        /// Наименование юридического лица
        /// </summary>
        public string OrgName { get; set; }
        /// <summary>
        /// Наименование подразделения организации в соответствии с ее учредительными документами
        /// </summary>
        public string OrgSubdivision { get; set; }
        /// <summary>
        /// Должность
        /// </summary>
        public PostDto Post { get; set; }
        /// <summary>
        /// Тип правомочий, которые может делегировать директор/руководитель/возглавляющий - полномочие -или доверенное лицо - на основании доверенности
        /// </summary>
        public AuthorityTypes AuthorityTypeId { get; set; }
        /// <summary>
        /// Номер доверенности на выполнения определенных функций
        /// </summary>
        public string PowerAttorneyNumber { get; set; }
        /// <summary>
        /// Дата доверенности — начала выполнения определенных функций
        /// </summary>
        public DateTime? PowerAttorneyDateBegin { get; set; }
        /// <summary>
        /// Дата доверенности — конец выполнения определенных функций
        /// </summary>
        public DateTime? PowerAttorneyDateEnd { get; set; }
        /// <summary>
        /// Подтип владельца - справочник SubjectSubTypes
        /// </summary>
        public SubjectSubTypes SubjectSubTypeId { get; set; }
        /// <summary>
        /// Тип документа, подтверждающего подтип владельца
        /// </summary>
        public SubjectSubTypeDocTypes SubjectSubTypeDocTypeId { get; set; }
        /// <summary>
        /// Номер документа, подтверждающего подтип владельца
        /// </summary>
        public string SubjectSubTypeDocNumber { get; set; }
        /// <summary>
        /// Дата документа, подтверждающего подтип владельца
        /// </summary>
        public DateTime? SubjectSubTypeDocDate { get; set; }
        /// <summary>
        /// Текст для прочего типа документа
        /// </summary>
        public string SubjectSubTypeDocOtherText { get; set; }
        /// <summary>
        /// This non-nullable date sits alongside the nullable PassportIssuedOn; the two are
        /// separate properties and are not kept in sync.
        /// </summary>
        public DateTime PassportIssueDate { get; set; }
        /// <summary>
        /// Дата рождения
        /// </summary>
        public DateTime? DateBirth { get; set; }
        /// <summary>
        /// Адрес регистрации
        /// </summary>
        public string RegAddress { get; set; }
        /// <summary>
        /// Место работы
        /// </summary>
        public string PlaceWork { get; set; }
        /// <summary>
        /// Банк
        /// </summary>
        public Banks BankId { get; set; }
        /// <summary>
        /// Номер счета
        /// </summary>
        public string AccountNumber { get; set; }
        /// <summary>
        /// ФИО контактного лица
        /// </summary>
        public string ContactFio { get; set; }
        /// <summary>
        /// E-mail контактного лица
        /// </summary>
        public string ContactEmail { get; set; }
        /// <summary>
        /// Телефон контактного лица
        /// </summary>
        public string ContactPhone { get; set; }
        /// <summary>
        /// Наименование сокращенное юридического лица
        /// </summary>
        public string OrgNameShort { get; set; }
        /// <summary>
        /// Юридический адрес юридического лица
        /// </summary>
        public string JurAddress { get; set; }
        /// <summary>
        /// Почтовый адрес юридического лица
        /// </summary>
        public string JurPostalAddress { get; set; }
        /// <summary>
        /// Если бесплатный, то чек - true
        /// </summary>
        public bool IsFree { get; set; }
        /// <summary>
        /// Комментарий администратора для предлагаемого бесплатного услуги
        /// </summary>
        public string IsFreeComment { get; set; }
        /// <summary>
        /// список субъектов, чаще всего он состоит только из одного значения и относится к заявителю, если же идет речь о юридическом лице, нескольких представителях юридического лица, то в данной колекции окажется 2 и более объекта
        /// </summary>
        public List<SubjectDto> Subjects { get; set; }

        /// <summary>
        /// The list starts empty so that a client with no subjects is never null.
        /// </summary>
        public ClientDto()
        {
            Subjects = new List<SubjectDto>();
        }

        public UserDto User { get; set; }
        
        [JsonIgnore]
        public string Username { get { return User?.Username; } }

        [JsonIgnore]
        public string Email { get { return User?.Email; } }

        /// <summary>
        /// Подал ли уже данный клиент заявление о присоединении к регламенту УЦ?
        /// </summary>
        [JsonIgnore]
        public bool IsJoinedToCARegulations { get { return StatementJoinToCARegulationsDocRegId != null && StatementJoinToCARegulationsDocRegId != Guid.Empty; } }
        /// <summary>
        /// Краткое обозначение типа владельца: Ю - юридическое лицо, для физических лиц С или Ф в зависимости от подтипа
        /// </summary>
        [JsonIgnore]
        public string SubjectSubTypeNameShort { get { return SubjectTypeId != SubjectTypes.Physical ? "Ю" : SubjectSubTypeId != SubjectSubTypes.NotSet ? "С" : "Ф"; } }
    }
}
