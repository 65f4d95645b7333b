using CommonLib.Enums;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Newtonsoft.Json;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO для Таблицы Subject - определяет владельца сертфиката, сюда входят как физические лица, так и юридические, последних в одной записи может быть до 4 человек (директор+3 полномочия на право подписи)
    /// </summary>
    public class SubjectDto
    {
        /// <summary>
        /// Уникальный идентификатор записи
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Тип владельца - физическое/юридическое лицо - справочник SubjectTypes
        /// </summary>
        public SubjectTypes SubjectTypeId { get; set; }
        /// <summary>
        /// Если это физическое лицо относящейся к ИП, то это подтип будет заполенено это типом Supplier - справочник SubjectSubTypes
        /// </summary>
        public SubjectSubTypes SubjectSubTypeId { get; set; }

        /// <summary>
        /// Фамилия Имя Отчество
        /// </summary>
        public string FIO { get { return LastName + " " + FirstName + (!String.IsNullOrWhiteSpace(MiddleName) ? " " + MiddleName : string.Empty); } }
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
        /// Серия паспорта
        /// </summary>
        public string PassportSerial { get; set; }
        /// <summary>
        /// Номер паспорта
        /// </summary>
        public string PassportNumber { get; set; }
        /// <summary>
        /// Тип паспорта - справочник PassportTypes
        /// </summary>
        public PassportTypes PassportTypeId { get; set; }
        /// <summary>
        /// Кем выдан паспорт
        /// </summary>
        public virtual string PassportIssuedBy { get; set; }
        /// <summary>
        /// Дата выдачи паспорта
        /// </summary>
        public virtual DateTime PassportIssuedOn { get; set; }
        /// <summary>
        /// E-mail
        /// </summary>
        public string EMail { get; set; }
        /// <summary>
        /// регистрационный номер юридического лица
        /// </summary>
        public string OrgRegNumber { get; set; }
        /// <summary>
        /// Наименование юридического лица
        /// </summary>
        public string OrgName { get; set; }
        /// <summary>
        /// Наименование подразделения организации в соответствии с её учредительными документами
        /// </summary>
        public string OrgSubdivision { get; set; }
        /// <summary>
        /// Тип правомочий, которые может делегировать директор/руководитель/возглавляющий - полномочие/доверенное лиц
        /// </summary>
        public AuthorityTypes AuthorityTypeId { get; set; }
        /// <summary>
        /// Номер доверенности на выполнения определённых функций
        /// </summary>
        public string PowerAttorneyNumber { get; set; }
        /// <summary>
        /// Дата доверенности - начала выполнения определённых функций
        /// </summary>
        public DateTime? PowerAttorneyDateBegin { get; set; }
        /// <summary>
        /// Дата доверенности - конец выполнения определённых функций
        /// </summary>
        public DateTime? PowerAttorneyDateEnd { get; set; }
        /// <summary>
        /// Ссылка на владельца, если можно так выразиться, данного Subject
        /// </summary>
        public ClientDto Client { get; set; }
        /// <summary>
        /// Ссылка на регистрационный номер заявления о создании сертификата
        /// </summary>
        public Guid? StatementForCreateCertificateDocRegId { get; set; }
        /// <summary>
        /// Ссылка на регистрационный номер документа - акта выдачи сертификата
        /// </summary>
        public Guid? CertificateOfIssuranceCertificateDocRegDocRegId { get; set; }
        /// <summary>
        /// Список выданных сертификатов в адрес данного лица/организации
        /// </summary>
        public IEnumerable<CertificateDto> Certificates { get; set; }
        /// <summary>
        /// Certificates starts as an empty list so a new subject can be enumerated without a null
        /// check.
        /// </summary>
        public SubjectDto()
        {
            Certificates = new List<CertificateDto>();
        }
        /// <summary>
        /// Фамилия Имя Отчество
        /// </summary>
        public string CommonName
        {
            get
            {
                StringBuilder result = new StringBuilder();
                result.Append(LastName);
                result.Append(" " + FirstName);
                if (!string.IsNullOrEmpty(MiddleName))
                {
                    result.Append(" " + MiddleName);
                }                
                return result.ToString();
            }
        }
        /// <summary>
        /// отображение субъекта на сертфикате
        /// </summary>
        public string SubjectName
        {
            // Builds the subject DN in the order CN, E, optional O, then a fixed L and C. An empty
            // EMail still writes "E=". A value holding a separator or a quote is quoted, with its
            // quotes doubled.
            get
            {            
                string Quote(string value) => value != null && value.IndexOfAny(new[] { ',', ';', '+', '=', '"', '<', '>', '#', '\n' }) >= 0
                    ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
                StringBuilder result = new StringBuilder();
                result.Append("CN=" + Quote(CommonName) + ",E=" + Quote(EMail));
                // The O component is added only for a non-empty organization name, so individuals
                // get none.
                if (!string.IsNullOrEmpty(OrgName))
                {
                    result.Append(",O=" + Quote(OrgName));
                }
                // Locality and country are fixed and do not come from any subject field.
                result.Append(",L=Тирасполь");
                result.Append(",C=MD");
                return result.ToString();
            }
        }
    }
}
