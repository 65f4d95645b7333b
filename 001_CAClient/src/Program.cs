/*
 * Starts the Windows Forms client. It reads the entry assembly's Authenticode signer key, then
 * ends the process if any listed library, loaded now or later, is signed with a different key or
 * not signed at all. It then builds Keycloak settings from app.config and shows the login form
 * prefilled with the last user name. On success it saves that name and runs the main form with the
 * authentication result; cancelling exits.
 */
using CAClient.Properties;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using KeycloakAuth;
using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Newtonsoft.Json;
using CommonLib.Common;
using CommonLib.Dto;
using System.Drawing.Printing;
using System.Drawing;
using CommonLib.Enums;
using RestSharp;
using SmartCardLib;
using WinFormsApp = System.Windows.Forms.Application;

namespace CAClient
{
    static class Program
    {
        const string LOGIN_FORM_CAPTION = "Аутентификация RALMETEC: Управление ключами";

        /// <summary>
        /// Stays null when the entry assembly is unsigned, which switches off the library check in
        /// the handler.
        /// </summary>
        static string _mainAssemblySignerPublicKey;

        /// <summary>
        /// Compared with the simple assembly name, exactly and case-sensitively; assemblies not
        /// listed are never checked.
        /// </summary>
        private static string[] _assembliesForCheckSignList = new[] { "KeycloakAuth", "CommonLib", "XadesNetLib", "AutoUpdater.NET", "RestSharp", "Validation" };

        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            WinFormsApp.EnableVisualStyles();
            WinFormsApp.SetCompatibleTextRenderingDefault(false);

            Assembly mainAsm = Assembly.GetEntryAssembly();
            var mainModule = mainAsm.GetModules().First();
            // GetSignerCertificate reads the Authenticode certificate from the module file and
            // gives null for an unsigned file, hence the null-conditional.
            var signingCert = mainModule.GetSignerCertificate();
            _mainAssemblySignerPublicKey = signingCert?.GetPublicKeyString();
            // Only assemblies loaded after this subscription raise the event. Those already in the
            // domain, such as the libraries loaded when Main itself was compiled, are checked here.
            AppDomain.CurrentDomain.AssemblyLoad += MyAssemblyLoadEventHandler;
            foreach (Assembly loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
                MyAssemblyLoadEventHandler(null, new AssemblyLoadEventArgs(loadedAssembly));


            KeycloakSettings keycloakSettings = new KeycloakSettings()
            {
                BaseUrl = System.Configuration.ConfigurationManager.AppSettings["keycloak_base_url"],
                Realm = System.Configuration.ConfigurationManager.AppSettings["keycloak_realm"],
                Client = System.Configuration.ConfigurationManager.AppSettings["keycloak_client"],
                SuccessPageUrl = System.Configuration.ConfigurationManager.AppSettings["keycloak_success_page_url"],
            };

            var lastUserName = System.Configuration.ConfigurationManager.AppSettings["LastUserName"];
            // Only the user name is remembered between runs; the password field always starts
            // empty.
            var lastUserPassword = string.Empty;
            var loginForm = new LoginForm(keycloakSettings, LOGIN_FORM_CAPTION, lastUserName, lastUserPassword);
            if (loginForm.ShowDialog() == DialogResult.OK)
            {
                // Saved to app settings so the next start prefills the login form with it.
                Utils.AddOrUpdateAppSettings("LastUserName", loginForm.Username);
                WinFormsApp.Run(new MainForm(loginForm.AuthResult));
            }
            else
                WinFormsApp.Exit();
        }

        /// <summary>
        /// Raised once per loaded assembly. The load itself is not cancelled here; the handler ends
        /// the process, as a message loop may not be running yet.
        /// </summary>
        static void MyAssemblyLoadEventHandler(object sender, AssemblyLoadEventArgs args)
        {
            if (!string.IsNullOrEmpty(_mainAssemblySignerPublicKey))
            {
                Assembly loadedAssembly = args.LoadedAssembly;
                var assemblyName = loadedAssembly.GetName().Name;
                if (_assembliesForCheckSignList.Contains(assemblyName))
                {
                    var certificate = loadedAssembly.GetModules().First().GetSignerCertificate();
                    var publicKey = certificate?.GetPublicKeyString();
                    // Key strings are compared ordinally; an unsigned library yields null, which
                    // never equals the non-empty main key, so it also ends the process.
                    if (!string.Equals(_mainAssemblySignerPublicKey, publicKey))
                    {
                        MessageBox.Show(text: $@"Сборка {assemblyName} не имеет цифровой подписи издателя ""CAIDC"". Приложение будет закрыто.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        // Exit code 1 ends the whole process at once, from whichever thread
                        // triggered the load.
                        Environment.Exit(1);
                    }
                }
            }
        }
    }
}
