/*
 * Calls a certificate-authority REST API from the desktop client and handles its bearer-token
 * session. Each public method builds a fresh client from the ApiUrl setting and a request with the
 * long timeout, then sends it through ExecuteRestClientAuthenticated. That method adds the access
 * token from the shared AuthResult and, on an Unauthorized failure, refreshes the token once
 * through Keycloak and retries. Each caller then checks for HTTP 200, deserializes the body with
 * Newtonsoft, and throws if the result is null or its OK flag is false. AuthResult must be set
 * before any call, and MainForm must be set before a refresh can happen.
 */
using CommonLib.Common;
using CommonLib.Dto;
using CommonLib.Dto.Base;
using CommonLib.Dto.Request;
using CommonLib.Dto.Result;
using CommonLib.Enums;
using KeycloakAuth;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Threading.Tasks;

namespace CAClient
{
    public static class RestUtils
    {
        #region Constants

        /// <summary>
        /// 600000 ms is 10 minutes; CreateRestRequest puts this timeout on every request, including
        /// the token refresh.
        /// </summary>
        public const int REST_CALL_TIMEOUT_MSEC = 600000;

        #endregion Constants

        #region Public properties

        /// <summary>
        /// Read only by RefreshToken, to update the session end time in the status bar; if it is
        /// null when a refresh succeeds, that call throws NullReferenceException.
        /// </summary>
        public static MainForm MainForm { get; set; }

        /// <summary>
        /// Shared session state: every call reads AccessToken from it, RefreshToken reads its
        /// RefreshToken and then replaces the whole object, and a rejected refresh sets
        /// IsSessionExpired on it.
        /// </summary>
        public static AuthResult AuthResult { get; set; }

        #endregion Public properties

        #region Public static methods

        #region Ca actions

        /// <summary>
        /// Wraps the subject and the certificate into one request DTO and posts it; the whole
        /// result DTO is returned so callers can read its other fields.
        /// </summary>
        public static async Task<AddCertificateRequestToCAResultDto> AddCertificateRequestToCA(SubjectDto subjectDto, CertificateDto certificateDto)
        {
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/AddCertificateRequestToCA");
            restRequest.AddJsonBody(new AddCertificateRequestToCARequestDto
            {
                Subject = subjectDto,
                Certificate = certificateDto
            });

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Post);
            // A non-200 status is handed to Utils.GenerateRestResponseException before the body is
            // parsed; the same pattern repeats in every method below.
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<AddCertificateRequestToCAResultDto>(restResponse.Content);
            // There are two failure levels: a null deserialized result, and a server result whose
            // OK flag is false, which surfaces the server's ErrorMessage as the exception text.
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);

            return result;
        }

        /// <summary>
        /// Sends clientId as a GET query parameter and unwraps the certificate list from the result
        /// DTO.
        /// </summary>
        public static async Task<IEnumerable<CertificateDto>> GetCertificates(Guid clientId)
        {
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/GetCertificates");
            restRequest.AddQueryParameter("clientId", clientId);

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Get);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var data = JsonConvert.DeserializeObject<GetCertificatesResultDto>(restResponse.Content);
            if (data == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!data.OK) throw new Exception(data.ErrorMessage);
            // This extra check means that, on success, callers always receive a non-null sequence,
            // although it may be empty.
            if (data.Certificates == null)
                throw new Exception("Получен не инициализированный массив сертификатов");
            return data.Certificates;
        }

        /// <summary>
        /// Posts the signed request DTO as is; only the base OK/ErrorMessage result is checked, so
        /// success is signalled by the absence of an exception.
        /// </summary>
        public static async Task RevokeCertificate(CertificateRevocationSignedRequestDto signedRequest)
        {
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/RevokeCertificate");
            restRequest.AddJsonBody(signedRequest);

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Post);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<BaseResultDto>(restResponse.Content);
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);
        }

        /// <summary>
        /// Mirrors RevokeCertificate with the resume endpoint and the same base-result handling.
        /// </summary>
        public static async Task ResumeCertificate(CertificateResumeSignedRequestDto signedRequest)
        {
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/ResumeCertificate");
            restRequest.AddJsonBody(signedRequest);

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Post);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<BaseResultDto>(restResponse.Content);
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);
        }

        /// <summary>
        /// Looks up a certificate by serial number through a GET query parameter.
        /// </summary>
        public static async Task<CertificateStatuses> CheckIsValidCertificate(string serialNumber)
        {
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/CheckIsValidCertificate");
            restRequest.AddQueryParameter("serialNumber", serialNumber);

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Get);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<CheckIsValidCertificateResultDto>(restResponse.Content);
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);

            // The numeric Disposition is cast straight to CertificateStatuses; a number with no
            // matching enum member passes through as that raw value.
            return (CertificateStatuses)result.Disposition;
        }

        /// <summary>
        /// Запросить на отправку сообщения о подтверждении e-mail
        /// </summary>
        /// <returns>ID, использующийся для проверки кода подтверждения</returns>
        public static async Task<Guid> AddConfirmation(string email)
        {
            // The returned Id is the handle to pass to CheckConfirmation together with the code
            // the user received.
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/AddConfirmation");
            restRequest.AddJsonBody(new AddConfirmationRequestDto
            {
                EMail = email,
            });

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Post);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<AddConfirmationResultDto>(restResponse.Content);
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);

            return result.Id;
        }

        /// <summary>
        /// Проверить код подтверждения e-mail
        /// </summary>
        public static async Task<bool> CheckConfirmation(Guid id, string checkCode)
        {
            // OK and IsSuccess are separate: OK false throws with ErrorMessage, while IsSuccess
            // false comes back to the caller as a plain false.
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/CheckConfirmation");
            restRequest.AddJsonBody(new CheckConfirmationRequestDto
            {
                Id = id,
                CheckCode = checkCode,
            });

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Post);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<CheckConfirmationResultDto>(restResponse.Content);
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);

            return result.IsSuccess;
        }

        /// <summary>
        /// Only the wrapper result is checked for null; result.ClientDto is returned as
        /// deserialized, so callers should be ready for it to be null.
        /// </summary>
        public static async Task<ClientDto> GetClientByUserId(Guid userId)
        {
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/GetClientByUserId");
            restRequest.AddQueryParameter("userId", userId);

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Get);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<GetClientByIdResultDto>(restResponse.Content);
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);
            return result.ClientDto;
        }

        /// <summary>
        /// GETs the confirmed flag for an address; the flag is returned only after the OK check
        /// passes.
        /// </summary>
        public static async Task<bool> GetIsEmailConfirmed(string email)
        {
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/GetIsEmailConfirmed");
            restRequest.AddQueryParameter("email", email);

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Get);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<GetIsEmailConfirmedResultDto>(restResponse.Content);
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);
            return result.IsEmailConfirmed;
        }

        /// <summary>
        /// Posts the caller's DTO unchanged and returns the full result rather than a single field.
        /// </summary>
        public static async Task<ConfirmCertificateRequestResultDto> ConfirmCertificateRequest(ConfirmCertificateRequestRequestDto dto)
        {
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/ConfirmCertificateRequest");
            restRequest.AddJsonBody(dto);

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Post);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<ConfirmCertificateRequestResultDto>(restResponse.Content);
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);
            return result;
        }

        /// <summary>
        /// Posts the statement parameters and returns a result typed as
        /// CreateDocumentRegistryReportPdfResultDto, so callers read the report from that DTO.
        /// </summary>
        public static async Task<CreateDocumentRegistryReportPdfResultDto> CreateStatementForRevokeResumeCertificateReport(CreateStatementForRevokeResumeCertificateReportRequestDto dto)
        {
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/CreateStatementForRevokeResumeCertificateReport");
            restRequest.AddJsonBody(dto);

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Post);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<CreateDocumentRegistryReportPdfResultDto>(restResponse.Content);
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);
            return result;
        }

        /// <summary>
        /// This call is a POST with no body: requestId travels only as a query parameter.
        /// </summary>
        public static async Task<PushCertificateRequestResultDto> PushCertificateRequest(int requestId)
        {
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/PushCertificateRequest");
            restRequest.AddQueryParameter("requestId", requestId);

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Post);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<PushCertificateRequestResultDto>(restResponse.Content);
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);
            return result;
        }

        #endregion Ca actions

        /// <summary>
        /// Although it sits outside the CA region, it uses the same ca/ route prefix, the same
        /// authenticated path and the same result checks.
        /// </summary>
        public static async Task<SoftVersionDto> GetSoftVersion(string softName)
        {
            RestClient restClient = CreateRestClient(ConfigurationManager.AppSettings["ApiUrl"]);

            RestRequest restRequest = CreateRestRequest($"ca/GetSoftVersion");
            restRequest.AddQueryParameter("softName", softName);

            var restResponse = await ExecuteRestClientAuthenticated(restClient, restRequest, Method.Get);
            if (restResponse.StatusCode != HttpStatusCode.OK)
                Utils.GenerateRestResponseException(restResponse);

            var result = JsonConvert.DeserializeObject<SoftVersionResultDto>(restResponse.Content);
            if (result == null) throw new Exception("Получен пустой ответ от сервера!");
            if (!result.OK) throw new Exception(result.ErrorMessage);
            return result.SoftVersion;
        }

        #endregion Public static methods

        #region Private static methods

        /// <summary>
        /// The Method.Get given here does not decide the verb: ExecuteWebAction sends the request
        /// with GetAsync or PostAsync, and those choose the verb.
        /// </summary>
        private static RestRequest CreateRestRequest(string url)
        {
            return new RestRequest(url, Method.Get)
            {
                Timeout = TimeSpan.FromMilliseconds(REST_CALL_TIMEOUT_MSEC),
            };
        }

        /// <summary>
        /// A new client is created per call; the Newtonsoft serializer makes AddJsonBody use the
        /// same library that JsonConvert uses to read responses.
        /// </summary>
        private static RestClient CreateRestClient(string baseUrl)
        {
            var restClient = new RestClient(new RestClientOptions(baseUrl),
            configureSerialization: s => s.UseNewtonsoftJson());
            return restClient;
        }

        /// <summary>
        /// Performs the OAuth2 refresh_token grant against the Keycloak realm's token endpoint,
        /// using the realm and client id from app settings.
        /// </summary>
        private static async Task RefreshToken()
        {
            string baseUrl = ConfigurationManager.AppSettings["keycloak_base_url"];
            string keycloak_realm = ConfigurationManager.AppSettings["keycloak_realm"];
            string keycloak_client = ConfigurationManager.AppSettings["keycloak_client"];

            var restClient = CreateRestClient(baseUrl);

            // The resource is built as a full absolute URL from the base URL, so it is not joined
            // to the client's base path.
            var restRequest = CreateRestRequest($"{baseUrl}/realms/{keycloak_realm}/protocol/openid-connect/token");
            // These parameters go on a POST that has no JSON body, so RestSharp sends them as form
            // fields, which is what the token endpoint reads.
            restRequest.AddParameter("client_id", keycloak_client);
            restRequest.AddParameter("grant_type", "refresh_token");
            restRequest.AddParameter("refresh_token", RestUtils.AuthResult.RefreshToken);

            // PostAsync throws when the status is not successful; ExecuteRestClientAuthenticated
            // relies on that exception's text to tell a rejected refresh (BadRequest) from other
            // errors.
            var response = await restClient.PostAsync(restRequest);
            // Replacing AuthResult swaps both tokens at once, so the retry in
            // ExecuteRestClientAuthenticated picks up the new access token.
            AuthResult = JsonConvert.DeserializeObject<KeycloakAuth.AuthResult>(response.Content);
            MainForm.UpdateSessionEndTimeStatusBarItemCaption();
        }

        /// <summary>
        /// Sends the request with the current access token; AddOrUpdateHeader replaces the header,
        /// so retrying the same request object carries only the refreshed token.
        /// </summary>
        private static async Task<RestResponse> ExecuteWebAction(RestClient restClient, RestRequest restRequest, Method method)
        {
            restRequest.AddOrUpdateHeader("authorization", $"Bearer {AuthResult.AccessToken}");
            // Only GET and POST are mapped; any other verb throws before anything is sent.
            switch (method)
            {
                case Method.Get:
                    return await restClient.GetAsync(restRequest);

                case Method.Post:
                    return await restClient.PostAsync(restRequest);

                default:
                    throw new Exception($"Метод {method} не реализован в ExecuteRestClientAuthenticated");
            }
        }

        /// <summary>
        /// Sends the request and handles an expired access token with at most one refresh and one
        /// retry per call.
        /// </summary>
        private static async Task<RestResponse> ExecuteRestClientAuthenticated(RestClient restClient, RestRequest restRequest, Method method)
        {
            try
            {
                return await ExecuteWebAction(restClient, restRequest, method);
            }
            catch (Exception ex)
            {
                // The check matches the exception's own message text, as RestSharp's
                // GetAsync/PostAsync phrase it for a 401; any other failure skips the refresh.
                if (ex.Message.Contains(@"Request failed with status code Unauthorized"))
                {
                    try
                    {
                        await RefreshToken();
                    }
                    catch (Exception exc)
                    {
                        // A refresh rejected with BadRequest is treated as the end of the session:
                        // the flag is set on the existing AuthResult and SessionExpiredException
                        // is thrown so the UI can react.
                        if (exc.GetAllErrorMessages().Contains("Request failed with status code BadRequest"))
                        {
                            AuthResult.IsSessionExpired = true;
                            throw new SessionExpiredException();
                        }
                        else
                        {
                            // Any other refresh failure is rethrown as a plain Exception that
                            // carries the combined message text.
                            throw new Exception(exc.GetAllErrorMessages());
                        }
                    }

                    // The retry sits outside the try block, so if it also gets Unauthorized, that
                    // exception reaches the caller directly and no second refresh is attempted.
                    return await ExecuteWebAction(restClient, restRequest, method);
                }
                else
                {
                    // Non-401 failures are rethrown as a plain Exception carrying the text from
                    // GetAllErrorMessages, so callers see a message rather than the original
                    // exception type.
                    throw new Exception(ex.GetAllErrorMessages());
                }
            }
        }

        #endregion Private static methods
    }
}
