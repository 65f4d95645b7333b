/*
 * Holds Keycloak connection and browser settings as plain auto-properties with no validation. The
 * component-model attributes give each property a label and a group for a property-editing UI, and
 * each property uses the TrimTextBlockUITypeEditor.
 */
using CommonLib.Attributes;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace KeycloakAuth
{
    public class KeycloakSettings
    {
        [DisplayName("Адрес сервера")]
        [Description("Адрес сервера где живет KeyCloak")]
        [Category("Настройки подключения")]
        [Editor(typeof(TrimTextBlockUITypeEditor), typeof(UITypeEditor))]
        public string BaseUrl { get; set; }
        /// <summary>
        /// Realm and Client share the connection category with BaseUrl, so the UI groups the three
        /// together.
        /// </summary>
        [DisplayName("Продукт")]
        [Category("Настройки подключения")]
        [Editor(typeof(TrimTextBlockUITypeEditor), typeof(UITypeEditor))]
        public string Realm { get; set; }
        [DisplayName("Клиент")]
        [Category("Настройки подключения")]
        [Editor(typeof(TrimTextBlockUITypeEditor), typeof(UITypeEditor))]
        public string Client { get; set; }
        /// <summary>
        /// Sits in a separate browser category, apart from the three connection properties.
        /// </summary>
        [DisplayName("Страница успеха")]
        [Description("Страница на которую перенаправит KeyCloak после успешного логирования")]
        [Category("Настройки браузера")]
        [Editor(typeof(TrimTextBlockUITypeEditor), typeof(UITypeEditor))]
        public string SuccessPageUrl { get; set; }
    }
}
