/*
 * Runs an interactive OpenID Connect authorization-code login by fetching the server's HTML login
 * pages and posting their forms in turn. LoadPage fetches the auth page and finds the login form,
 * VerifyUsernameAndPassword posts the credentials, and ConfirmOTPCode posts the one-time code.
 * ProcessSuccessUrl then trades the code from the redirect fragment for tokens and stores them in
 * AuthResult. The response fields carry state between steps: each step parses its form action URL
 * from the latest HTML and re-sends the cookies from the page load. The server's state is
 * recognised by matching English page text, and an expired session restarts the flow from
 * LoadPage.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading.Tasks;

using DevExpress.XtraEditors;

using RestSharp;

using CommonLib.Common;

using Newtonsoft.Json;
using System.Net;
using System.Web;
using System.Drawing;

namespace KeycloakAuth
{
	public partial class LoginForm : XtraForm
	{
		/// <summary>
		/// Checked by CheckKeycloakSettings before it is stored; BaseUrl, Realm, Client and
		/// SuccessPageUrl build the auth, token and success URLs used below.
		/// </summary>
		readonly KeycloakSettings _keycloakSettings;
		/// <summary>
		/// One client serves every request of the form, so the default header added in the
		/// constructor applies to all of them.
		/// </summary>
		readonly RestClient       _restClient;

		/// <summary>
		/// Response of the auth page GET. CopyCookies takes its cookies for every later POST, so it
		/// must be set before any form is posted.
		/// </summary>
		RestResponse _pageResponse;
		/// <summary>
		/// Response of the credentials POST; ConfirmOTPCode and the resend handler check that it
		/// still shows the code entry page before posting.
		/// </summary>
		RestResponse _loginResponse;
		RestResponse _confirmOTPCodeResponse;
		RestResponse _updatePasswordResponse;

		/// <summary>
		/// The most recent response from any step. Form action URLs are parsed from its HTML, and
		/// ProcessSuccessUrl reads the redirect URL from it.
		/// </summary>
		RestResponse _lastResponse;

		/// <summary>
		/// In-memory log that grows for the life of the form and is read only by
		/// ShowAuthLogFormButton_Click.
		/// </summary>
		StringBuilder _logBuilder;

		/// <summary>
		/// Возвращает логин, под которым произведена аутентификация
		/// </summary>
		public string Username
		{
			get { return UsernameTextBox.Text.Trim(); }
		}

		/// <summary>
		/// Возвращает результат аутентификации, полученный от сервера
		/// </summary>
		public AuthResult AuthResult { get; set; }

		#region Конструкторы

		/// <summary>
		/// Throws ArgumentException when any required setting is blank. A password is prefilled
		/// only when a username is also given.
		/// </summary>
		public LoginForm(KeycloakSettings ks, string formCaption, string userName = null, string password = null)
		{
			// Must run first so that the text boxes exist before they are prefilled.
			InitializeComponent();

			// A null ks fails inside the check with NullReferenceException rather than
			// ArgumentException.
			CheckKeycloakSettings(ks);
			_keycloakSettings = ks;

			// Установка заголовка формы
			this.Text = formCaption;

			// Предустановка логина/пароля
			if (!string.IsNullOrEmpty(userName))
			{
				UsernameTextBox.Text = userName;

				if(!string.IsNullOrEmpty(password))
					PasswordTextBox.Text = password;
			}

			_logBuilder = new StringBuilder();
			
			_restClient = new RestClient();

			// The branch checks below match English phrases such as "Enter access code", so pages
			// are requested in English.
			_restClient.AddDefaultHeader("Accept-Language", "en-US");
		}

		void CheckKeycloakSettings(KeycloakSettings ks)
		{
			// Whitespace-only values count as missing. The checks run in order, so only the first
			// missing setting is reported.
			if (string.IsNullOrWhiteSpace(ks.BaseUrl))
				throw new ArgumentException("Параметр BaseUrl должен быть задан!");

			if (string.IsNullOrWhiteSpace(ks.Realm))
				throw new ArgumentException("Параметр Realm должен быть задан!");

			if (string.IsNullOrWhiteSpace(ks.Client))
				throw new ArgumentException("Параметр Client должен быть задан!");

			if (string.IsNullOrWhiteSpace(ks.SuccessPageUrl))
				throw new ArgumentException("Параметр SuccessPageUrl должен быть задан!");
		}

		#endregion Конструкторы

		/// <summary>
		/// async void event handler; LoadPage catches its own exceptions, so nothing escapes to the
		/// message loop.
		/// </summary>
		private async void LoginForm_Load(object sender, EventArgs e)
		{
			await LoadPage();
		}

		/// <summary>
		/// Resets the flow: it forgets earlier responses, shows the credentials panel, fetches a
		/// fresh auth page and re-enables Login only when the login form is found. It also restarts
		/// the flow after an expired session.
		/// </summary>
		async Task LoadPage()
		{
			// On any failure the error is logged and shown, and the Login button stays disabled.
			try
			{
				// Чистим сохраненные ответы
				_pageResponse = null;
				_loginResponse = null;
				_confirmOTPCodeResponse = null;

				// Показываем панель ввода логина-пароля
				SetVisiblePanel(UsernamePasswordPanel);

				// Кнопка 'Вход' пока недоступна
				LoginButton.Enabled = false;

				// Формируем URL страницы аутентификации
				string authPageParameters = $"client_id={_keycloakSettings.Client}&redirect_uri={_keycloakSettings.SuccessPageUrl}&response_mode=fragment&response_type=code&scope=openid roles" + string.Format("&nonce={0}", Guid.NewGuid());
			
				// The nonce is a new GUID on every call, so each reload asks the server for a new
				// auth session.
				string authPageUrl = $"{_keycloakSettings.BaseUrl}/realms/{_keycloakSettings.Realm}/protocol/openid-connect/auth?{authPageParameters}";

				WriteLog($"LoadPage: {authPageUrl}");

				// Выполняем запрос html контента страницы аутентификации
				RestRequest pageRequest = new RestRequest(authPageUrl);
				_pageResponse = await _restClient.GetAsync(pageRequest);
				_lastResponse = _pageResponse;

				// Returning here leaves the Login button disabled, so the user cannot post
				// credentials.
				if (_lastResponse == null)
				{
					MessageBoxWarning("Не получен ответ от сервера. Выполните рестарт приложения.");
					return;
				}

				// Из полученного html контента, извлекаем URL для аутентификации по логину-паролю
				var doc = new HtmlAgilityPack.HtmlDocument();
				doc.LoadHtml(_lastResponse.Content);
				// The action is read from raw HTML, where '&' in the query is written as "&amp;".
				// Decoding it restores the separate query parameters. Only the form with id
				// kc-form-login is used.
				string loginUrl = doc.DocumentNode.Descendants("form").Where(x => x.Attributes["id"].Value == "kc-form-login").Select(x => x.Attributes["action"]).FirstOrDefault()?.Value.Replace("&amp;", "&");

				// The throw lands in this method's own catch, which logs and shows it once and
				// leaves Login disabled.
				if (string.IsNullOrEmpty(loginUrl))
				{
					WriteLog($"LoadPage: Не удалось извлечь URL для аутентификации по логину-паролю:");
					WriteLog($"Content={_lastResponse.Content}");
					throw new Exception("Не удалось извлечь URL для аутентификации по логину-паролю. Выполните рестарт приложения.");
				}
				else
					WriteLog($"Извлечен loginUrl: {loginUrl}");

				// Разрешаем ввод логина-пароля пользователем
				LoginButton.Enabled = true;
			}
			catch (Exception ex)
			{
				WriteLog($"Загрузка страницы аутентификации: {ex.GetAllErrorMessages()}");
				MessageBoxWarning(ex.GetAllErrorMessages());
			}
		}

		/// <summary>
		/// Проверка логина/пароля или кода OTP в зависимости от видимой панели
		/// </summary>
		private async void LoginButton_Click(object sender, EventArgs e)
		{
			// Disabling first and re-enabling in finally keeps the button usable again after an
			// error or early return.
			try
			{
				// Кнопка 'Вход' пока недоступна
				LoginButton.Enabled = false;

				// Проверка пароля
				if (UsernamePasswordPanel.Visible)
				{
					await VerifyUsernameAndPassword();
				}
				else if (ConfirmOTPCodePanel.Visible)
				{
					await ConfirmOTPCode();
				}
			}
			catch (Exception ex)
			{
				WriteLog($"{ex.GetAllErrorMessages()} {ex.StackTrace}");
				MessageBoxWarning(ex.GetAllErrorMessages());
			}
			finally
			{
				// Разрешаем ввод логина-пароля пользователем
				LoginButton.Enabled = true;
			}
		}

		/// <summary>
		/// Проверка логина/пароля и запрос кода OTP
		/// </summary>
		private async Task VerifyUsernameAndPassword()
		{
			// Input guards return before any request: a whitespace-only username is rejected,
			// while a password is rejected only when empty.
			if (string.IsNullOrWhiteSpace(UsernameTextBox.Text))
			{
				MessageBoxWarning("Введите логин!");
				return;
			}

			if (string.IsNullOrEmpty(PasswordTextBox.Text))
			{
				MessageBoxWarning("Введите пароль!");
				return;
			}

			// Guards against a failed page load, after which there is no HTML to parse.
			if (_lastResponse == null)
			{
				MessageBoxWarning("Не получен ответ от сервера. Повторите действие!");
				return;
			}

			// Из полученного html контента, извлекаем URL для аутентификации по логину-паролю
			var doc = new HtmlAgilityPack.HtmlDocument();
			doc.LoadHtml(_lastResponse.Content);
			// Parses the latest response rather than the page response, so after a rejected
			// attempt the login form on the error page supplies the next post URL.
			string loginUrl = doc.DocumentNode.Descendants("form").Where(x => x.Attributes["id"].Value == "kc-form-login").Select(x => x.Attributes["action"]).FirstOrDefault()?.Value.Replace("&amp;", "&");

			if (string.IsNullOrEmpty(loginUrl))
			{
				throw new Exception("Не удалось извлечь URL для аутентификации по логину-паролю. Выполните рестарт приложения.");
			}

			// Формируем запрос для получения сессии
			var loginRequest = new RestRequest(loginUrl);

			// Параметры формы
			loginRequest.AddParameter("username", UsernameTextBox.Text);
			loginRequest.AddParameter("password", PasswordTextBox.Text);
			// Field names are those of the login form; credentialId is always posted empty.
			loginRequest.AddParameter("credentialId", "");

			// Перекачиваем полученные Cookie
			CopyCookies(_pageResponse, loginRequest);

			// Выполняем запрос
			try
			{
				// This inner finally re-enables Login as soon as the POST returns, before the
				// response is classified.
				try
				{
					// Кнопка вход пока недоступна
					LoginButton.Enabled = false;

					_loginResponse = await _restClient.PostAsync(loginRequest);
				}
				finally
				{
					// Разрешаем повторный вход
					LoginButton.Enabled = true;
				}

				_lastResponse = _loginResponse;

				// The response counts as still inside the login flow only when its final URL
				// contains the posted URL; any other URL is logged and raised as an unknown state.
				if (_loginResponse.ResponseUri.AbsoluteUri.Contains(loginRequest.Resource))
				{
					// Проверяем, что получли запрос кода,т.е. что логин-пароль прошел проверку
					string loginContent = _loginResponse.Content;

					// The code entry check comes first, so a page that also contains an error
					// phrase is still treated as the code step.
					if (loginContent.Contains("Enter access code"))
					{
						SetVisiblePanel(ConfirmOTPCodePanel);
						OTPCodeTextBox.Focus();

						// Lower-casing both sides makes the SMS or EMAIL suffix match in any case;
						// the status tells where the code was sent.
						if (loginContent.ToLower().Contains("Enter access code(SMS)".ToLower()))
							SetStatusText("Отправлено на Ваш телефон.", false);
						else if (loginContent.ToLower().Contains("Enter access code(EMAIL)".ToLower()))
							SetStatusText("Отправлено на Вашу электронную почту.", false);
						else
							SetStatusText("", false);

						WriteLog($"Результат проверки логина-пароля: OK.");
					}
					else if (_loginResponse.Content.IndexOf("Invalid username or password") >= 0)
					{
						// The credentials panel stays visible, and this error page becomes the
						// source of the login form for the next attempt.
						_lastResponse = _loginResponse;
						SetStatusText("Неверный логин/email или пароль", true);

						WriteLog($"Результат проверки логина-пароля: Invalid username or password.");
					}
					else if (_loginResponse.Content.IndexOf("Account is disabled, contact your administrator.") >= 0)
					{
						_lastResponse = _loginResponse;
						SetStatusText("Ваша учетная запись отключена, обратитесь к администратору УЦ.", true);

						WriteLog($"Account is disabled, contact your administrator.");
					}
					else if (_loginResponse.Content.IndexOf("Username already exists.") >= 0)
					{
						_lastResponse = _loginResponse;
						SetStatusText("Существует несколько пользователей с таким email, обратитесь к администратору УЦ.", true);

						WriteLog("Username already exists.");
					}
					else if (loginContent.Contains("Action expired. Please continue with login now."))
					{
						WriteLog($"Action expired. Please continue with login now.");
						SetStatusText("", false);
						// Lets the cleared status label repaint before the modal message box
						// blocks the UI thread.
						Application.DoEvents();
						MessageBoxWarning("Сессия устарела. Будет произведена повторная аутентификация по логину и паролю. Вам будет выслан новый код OTP.");
						
						await LoadPage();
						await VerifyUsernameAndPassword();
					}
					else if (loginContent.Contains("Page has expired"))
					{
						WriteLog($"Page has expired");
						WriteLog($"Content = {loginContent}");

						await LoadPage();
						await VerifyUsernameAndPassword();
					}
					else
					{
						WriteLog($"Content={_loginResponse.Content}");
						throw new Exception("Не удалось определить состояние потока формы ввода логина-пароля.");
					}
				}
				else
				{
					WriteLog($"Content={_loginResponse.Content}");
					throw new Exception("Не удалось определить состояние потока формы ввода логина-пароля.");
				}
			}
			catch (Exception ex)
			{
				WriteLog($"{ex.GetAllErrorMessages()} {ex.StackTrace}");
				MessageBoxWarning(ex.GetAllErrorMessages());
			}
		}

		/// <summary>
		/// Выполнить проверку кода OTP
		/// </summary>
		private async Task ConfirmOTPCode()
		{
			// Posts the trimmed code, then branches on the final URL: the code page again, the
			// password update action, or the success page.
			try
			{
				// Проверка, что код введен
				string otpCode = OTPCodeTextBox.Text.Trim();
				if (string.IsNullOrEmpty(otpCode))
				{
					MessageBoxWarning("Введите код OTP!");
					return;
				}

				// Проверка, что контент запроса кода OTP получен
				if (!_loginResponse.Content.Contains("Enter access code"))
				{
					WriteLog($"Content={_loginResponse.Content}");
					throw new Exception("Поток аутентификации не находится на странице подтверждения кода OTP");
				}

				// Из полученного html контента, извлекаем URL
				var doc = new HtmlAgilityPack.HtmlDocument();
				doc.LoadHtml(_lastResponse.Content);
				// Unlike the login step, this takes the action of the first form on the page
				// whatever its id.
				string confirmOTPCodeUrl = doc.DocumentNode.Descendants("form").Select(x => x.Attributes["action"]).FirstOrDefault()?.Value.Replace("&amp;", "&");

				if (string.IsNullOrEmpty(confirmOTPCodeUrl))
				{
					throw new Exception("Не удалось извлечь URL для подтверждения кода OTP");
				}

				// Формируем запрос на подтверждение OTP кода
				var confirmOTPCodeRequest = new RestRequest(confirmOTPCodeUrl);

				// Параметры формы
				confirmOTPCodeRequest.AddParameter("emailCode", otpCode);

				// Перекачиваем полученные Cookie
				CopyCookies(_loginResponse, confirmOTPCodeRequest);

				// Выполняем запрос
				try
				{
					_confirmOTPCodeResponse = await _restClient.PostAsync(confirmOTPCodeRequest);

					_lastResponse = _confirmOTPCodeResponse;
				}
				catch (Exception ex)
				{
					// An exception whose message mentions a Redirect status is handled as an
					// expired session: the code box is cleared and the flow restarts with the
					// stored credentials.
					if (ex.Message.Contains("Request failed with status code Redirect"))
					{
						WriteLog($"Action expired. Please continue with login now.");
						OTPCodeTextBox.Clear();
						MessageBoxWarning("Сессия устарела. Будет произведена повторная аутентификация по логину и паролю. Вам будет выслан новый код OTP.");
						
						await LoadPage();
						await VerifyUsernameAndPassword();
						return;
					}

					// Other errors are rethrown with their flattened messages to the outer catch.
					throw new Exception(ex.GetAllErrorMessages());
				}
				
				// Вернулась страница ввода OTP?
				if (_confirmOTPCodeResponse.ResponseUri.AbsoluteUri.Contains(confirmOTPCodeRequest.Resource))
				{
					// Данные введены неверно
					if (_confirmOTPCodeResponse.Content.Contains("Invalid access code") || _confirmOTPCodeResponse.Content.Contains("Неверный код доступа"))
					{
						WriteLog($"Invalid access code.");
						SetStatusText("Неверный код OTP", true);
						return;
					}
					else if (_confirmOTPCodeResponse.Content.Contains("Action expired. Please continue with login now."))
					{
						WriteLog($"Action expired. Please continue with login now.");
						OTPCodeTextBox.Clear();
						MessageBoxWarning("Сессия устарела. Будет произведена повторная аутентификация по логину и паролю. Вам будет выслан новый код OTP.");

						await LoadPage();
						await VerifyUsernameAndPassword();
						return;
					}
				}
				// Пользователю необходимо сменить пароль
				else if (_confirmOTPCodeResponse.ResponseUri.AbsoluteUri.Contains($"{_keycloakSettings.BaseUrl}/realms/{_keycloakSettings.Realm}/login-actions/required-action?execution=UPDATE_PASSWORD"))
				{
					var form = new CAClient.UpdatePasswordForm(UpdatePasswordActionProc);
					form.ShowDialog();
				}
				else if (_confirmOTPCodeResponse.ResponseUri.AbsoluteUri.Contains(_keycloakSettings.SuccessPageUrl))
				{
					await ProcessSuccessUrl();
				}
				else
				{
					WriteLog($"Content={_confirmOTPCodeResponse.Content}");
					throw new Exception("Не удалось определить состояние потока подтверждения кода OTP.");
				}
			}
			catch (Exception ex)
			{
				WriteLog("Подтверждение OTP кода: " + ex.GetAllErrorMessages());
				MessageBoxWarning(ex.GetAllErrorMessages());
			}
		}

		/// <summary>
		/// Обработать успешное выполнение аутентификации
		/// </summary>
		private async Task ProcessSuccessUrl()
		{
			// The parameters come from the URL fragment because the auth request asked for
			// response_mode=fragment.
			WriteLog($"Код OTP успешно подтвержден");

			// Извлечь параметры для получения AccessToken
			string[] splitted = _lastResponse.ResponseUri.AbsoluteUri.Split('#');

			if (splitted.Length < 2)
			{
				throw new Exception("Не удалось извлечь параметры для получения AccessToken");
			}

			// Example: a URL ending "#state=x&code=abc" splits at '#' into two parts, and
			// ParseQueryString on "state=x&code=abc" yields code "abc".
			var authorizationCode = HttpUtility.ParseQueryString(splitted[1])["code"];

			if (string.IsNullOrEmpty(authorizationCode))
			{
				throw new Exception("Не удалось извлечь authorization_code из url");
			}

			// Формируем запрос на получение AccessToken
			var getAccessTokenRequest = new RestRequest($"{_keycloakSettings.BaseUrl}/realms/{_keycloakSettings.Realm}/protocol/openid-connect/token");

			// Form fields of the authorization_code grant; redirect_uri is the same SuccessPageUrl
			// that was sent with the auth page request.
			getAccessTokenRequest.AddParameter("grant_type", "authorization_code");
			getAccessTokenRequest.AddParameter("client_id", _keycloakSettings.Client);
			getAccessTokenRequest.AddParameter("code", authorizationCode);
			getAccessTokenRequest.AddParameter("redirect_uri", _keycloakSettings.SuccessPageUrl);

			// Выполняем запрос
			try
			{
				RestResponse response = await _restClient.PostAsync(getAccessTokenRequest);

				// Success is recognised by the body starting with the access_token key. Any other
				// body is logged and shown, and the dialog stays open.
				if (response.Content.StartsWith("{\"access_token\":"))
				{
					try
					{
						// A deserialization failure is only logged: DialogResult is not set, and
						// the dialog stays open without a message.
						this.AuthResult = JsonConvert.DeserializeObject<AuthResult>(response.Content);

						WriteLog($"AccessToken успешно получен.");

						// скрываем форму аутентификации
						this.DialogResult = DialogResult.OK;
					}
					catch (Exception ex)
					{
						WriteLog($"Ошибка при преобразовании строки в AuthData: {ex.GetAllErrorMessages()}");
					}
				}
				else
				{
					WriteLog($"Content={response.Content}");
					throw new Exception("Не удалось получить AccessToken по AuthorizationCode.");
				}
			}
			catch (Exception ex)
			{
				WriteLog($"Получение AccessToken: {ex.GetAllErrorMessages()}");
				MessageBoxWarning(ex.GetAllErrorMessages());
			}
		}

		/// <summary>
		/// Asks for a new code by posting an empty emailCode plus resend=resendCode to the first
		/// form on the latest page, then reports where the code went.
		/// </summary>
		private async void ResendOTPCodeButton_Click(object sender, EventArgs e)
		{
			try
			{
				OTPCodeTextBox.Clear();
				OTPCodeTextBox.Focus();

				// Проверка, что контент запроса кода OTP получен
				if (!_loginResponse.Content.Contains("Enter access code"))
				{
					throw new Exception("Поток аутентификации не находится на странице подтверждения кода OTP");
				}

				// Из полученного html контента, извлекаем URL
				var doc = new HtmlAgilityPack.HtmlDocument();
				doc.LoadHtml(_lastResponse.Content);
				string confirmOTPCodeUrl = doc.DocumentNode.Descendants("form").Select(x => x.Attributes["action"]).FirstOrDefault()?.Value.Replace("&amp;", "&");

				if (string.IsNullOrEmpty(confirmOTPCodeUrl))
				{
					throw new Exception("Не удалось извлечь URL для подтверждения кода OTP");
				}

				// Формируем запрос на подтверждение OTP кода
				var confirmOTPCodeRequest = new RestRequest(confirmOTPCodeUrl);

				// Параметры формы
				confirmOTPCodeRequest.AddParameter("emailCode", "");
				confirmOTPCodeRequest.AddParameter("resend", "resendCode");

				// Перекачиваем полученные Cookie
				CopyCookies(_loginResponse, confirmOTPCodeRequest);

				// Выполняем запрос
				try
				{
					// The reply replaces _lastResponse, so the next confirm or resend parses its
					// form from this page.
					_lastResponse = await _restClient.PostAsync(confirmOTPCodeRequest);
				}
				catch (Exception ex)
				{
					if (ex.Message.Contains("Request failed with status code Redirect"))
					{
						WriteLog($"Action expired. Please continue with login now.");
						OTPCodeTextBox.Clear();
						MessageBoxWarning("Сессия устарела. Будет произведена повторная аутентификация по логину и паролю. Вам будет выслан новый код OTP.");

						await LoadPage();
						await VerifyUsernameAndPassword();
						return;
					}

					throw new Exception(ex.GetAllErrorMessages());
				}

				// Вернулась страница ввода OTP?
				if (_lastResponse.ResponseUri.AbsoluteUri.Contains(confirmOTPCodeRequest.Resource))
				{
					// Действия исстекли
					if (_lastResponse.Content.Contains("Action expired. Please continue with login now."))
					{
						WriteLog($"Action expired. Please continue with login now.");
						OTPCodeTextBox.Clear();
						MessageBoxWarning("Сессия устарела. Будет произведена повторная аутентификация по логину и паролю. Вам будет выслан новый код OTP.");

						// After the restart the status checks below run against _lastResponse,
						// which by then holds the response of the restarted flow.
						await LoadPage();
						await VerifyUsernameAndPassword();
					}

					if (_lastResponse.Content.ToLower().Contains("Enter access code(SMS)".ToLower()))
					{
						SetStatusText("Отправлено на Ваш телефон.", false);
					}
					else if (_lastResponse.Content.ToLower().Contains("Enter access code(EMAIL)".ToLower()))
					{
						SetStatusText("Отправлено на Вашу электронную почту.", false);
					}
					else
						SetStatusText("", false);
				}
				else
				{
					WriteLog($"Content={_lastResponse.Content}");
					throw new Exception("Не удалось определить состояние потока подтверждения кода OTP.");
				}
			}
			catch (Exception ex)
			{
				WriteLog("Запрос нового OTP кода: " + ex.GetAllErrorMessages());
				MessageBoxWarning(ex.GetAllErrorMessages());
			}
		}

		/// <summary>
		/// Выполнить изменение пароля
		/// </summary>
		async Task<bool> UpdatePasswordActionProc(string newPassword)
		{
			var doc = new HtmlAgilityPack.HtmlDocument();
			doc.LoadHtml(_lastResponse.Content);
			// The action is taken from the form with id kc-passwd-update-form on the latest page.
			string updatePasswordUrl = doc.DocumentNode.Descendants("form").Where(x => x.Attributes["id"].Value == "kc-passwd-update-form").Select(x => x.Attributes["action"]).FirstOrDefault()?.Value.Replace("&amp;", "&");

			// Формируем запрос на изменение пароля
			var updatePasswordRequest = new RestRequest(updatePasswordUrl);

			// Параметры формы
			updatePasswordRequest.AddParameter("username", UsernameTextBox.Text);
			// The current password field is sent empty, and the new password is sent twice as its
			// confirmation.
			updatePasswordRequest.AddParameter("password", "");
			updatePasswordRequest.AddParameter("password-new", newPassword);
			updatePasswordRequest.AddParameter("password-confirm", newPassword);

			// Перекачиваем полученные Cookie
			CopyCookies(_lastResponse, updatePasswordRequest);

			try
			{
				_updatePasswordResponse = await _restClient.PostAsync(updatePasswordRequest);
				_lastResponse = _updatePasswordResponse;

				// A success URL means the server accepted the new password and went on to the
				// redirect with the authorization code.
				if (_updatePasswordResponse.ResponseUri.AbsoluteUri.Contains(_keycloakSettings.SuccessPageUrl))
				{
					// True is returned once the token request has been answered.
					await ProcessSuccessUrl();
					return true;
				}
				else if (_updatePasswordResponse.Content.Contains("Invalid password: must not be equal to any of last"))
				{
					WriteLog($"Некорректный пароль: Вы не можете использовать текущий пароль.");
					Utils.MessageBoxWarning("Некорректный пароль: Вы не можете использовать текущий пароль.");
				}
				else
				{
					WriteLog($"Content: {_lastResponse.Content}");
					WriteLog("Не удалось изменить пароль пользователя из за ошибки.");
					Utils.MessageBoxError("Не удалось изменить пароль пользователя из за ошибки.");
				}
			}
			catch (Exception ex)
			{
				WriteLog($"Не удалось изменить пароль пользователя из за ошибки: {ex.GetAllErrorMessages()}");
				Utils.MessageBoxError("Не удалось изменить пароль пользователя из за ошибки: " + ex.GetAllErrorMessages());
			}

			return false;
		}

		/// <summary>
		/// Adds each cookie of _pageResponse, the auth page load, to the request with its name,
		/// value, path and domain.
		/// </summary>
		void CopyCookies(RestResponse sourceResponse, RestRequest targetRequest)
		{
			foreach (Cookie cookie in _pageResponse.Cookies)
			{
				targetRequest.AddCookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain);
			}
		}

		void WriteLog(string message)
		{
			// AppendLine plus an extra NewLine leaves a blank line between log entries.
			_logBuilder.AppendLine(message + Environment.NewLine);
		}

		private void ShowAuthLogFormButton_Click(object sender, EventArgs e)
		{
			// Shows a non-modal window holding the log text as it was when opened.
			LogForm form = new LogForm(_logBuilder.ToString());
			form.Show();
		}

		private void SetStatusText(string text, bool isError)
		{
			StatusLabel.Text = text;
			// Red marks errors and green marks information; an empty text clears the label.
			StatusLabel.ForeColor = isError ? Color.Red : Color.Green;
		}

		/// <summary>
		/// Shown fires after Load, so a prefilled username puts the cursor in the password box.
		/// </summary>
		private void LoginForm_Shown(object sender, EventArgs e)
		{
			// Устанавливаем фокус ввода в зависимости от заполнения полей
			if (string.IsNullOrWhiteSpace(UsernameTextBox.Text))
				UsernameTextBox.Focus();
			else
				PasswordTextBox.Focus();
		}

		/// <summary>
		/// Exactly one panel is visible; both share the same location and size, so switching swaps
		/// them in place. Any other panel passed here hides both.
		/// </summary>
		void SetVisiblePanel(PanelControl panel)
		{
			// Установка видимости панелей формы
			UsernamePasswordPanel.Visible = panel == UsernamePasswordPanel;
			ConfirmOTPCodePanel.Visible   = panel == ConfirmOTPCodePanel;

			// Фокус ввода кода OTP
			if (ConfirmOTPCodePanel.Visible)
			{
				OTPCodeTextBox.Focus();
			}
		}

		private void PasswordTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Нажат 'enter'
			if (e.KeyCode == Keys.Return)
			{
				// Runs the same path as clicking Login, so the visible panel decides which step is
				// run.
				LoginButton_Click(null, null);
			}
		}

		void MessageBoxWarning(string text)
		{
			MessageBox.Show(text, "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// KeyPreview is on, so the form receives Ctrl+L whichever control has focus.
		/// </summary>
		private void LoginForm_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl + L
			if (e.KeyCode == Keys.L && e.Control)
			{
				// Show debug window of authentication
				ShowAuthLogFormButton_Click(null, null);
			}
		}

		private void OTPCodeTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter in the code box is ignored while Login is disabled.
			if (e.KeyCode == Keys.Return)
			{
				// Enter in the code box confirms as the login button does, and not while a code
				// is being checked.
				if (LoginButton.Enabled)
					LoginButton_Click(null, null);
			}
		}

		/// <summary>
		/// With a password entered, Enter verifies the credentials directly, bypassing
		/// LoginButton_Click and its disabling of the button; otherwise it moves focus to the
		/// password box.
		/// </summary>
		private async void UsernameTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				if(!string.IsNullOrEmpty(PasswordTextBox.Text))
				{
					await VerifyUsernameAndPassword();
				}
				else
				{
					PasswordTextBox.Focus();
				}
			}
		}
	}
}
