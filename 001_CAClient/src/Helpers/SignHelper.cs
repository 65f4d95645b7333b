/*
 * Builds small XML requests for revoking a certificate, resuming a paused certificate and
 * certificate-based authentication, signs each as enveloped XAdES with a certificate the user
 * picks, and returns the signed XML as a string. LetUserChooseCertificate narrows the current
 * user's personal store to certificates from the embedded issuer CA, optionally to given serial
 * numbers and a subject subtype, then shows the Windows selection dialog. Every request root
 * carries the id "electronic-document", which SignXml names as the element to sign. SignXml signs
 * with RSA-SHA256 and upgrades to XAdES-T through the timestamp service shared with
 * PdfSignerHelper. A null result means no certificate was obtained, after a warning box.
 */
using CommonLib.Common;
using CommonLib.Dto.Request;
using CommonLib.Enums;
using FirmaXadesNet;
using FirmaXadesNet.Clients;
using FirmaXadesNet.Crypto;
using FirmaXadesNet.Signature;
using FirmaXadesNet.Signature.Parameters;
using FirmaXadesNet.Upgraders;
using FirmaXadesNet.Upgraders.Parameters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using CAClient.Properties;
using DevExpress.XtraEditors;

namespace CAClient.Helpers
{
    public static class SignHelper
    {
        /// <summary>
        /// validSerialNumbers filters by normalized serial strings, serialNumbers filters again
        /// through the store's serial search, and subjectSubTypeId filters by the subtype read from
        /// the certificate; a null argument skips that filter. Returns null on cancel, when the
        /// chosen certificate has no private key, when no subtype matches, or on any exception.
        /// </summary>
        public static X509Certificate2 LetUserChooseCertificate(string[] validSerialNumbers, string[] serialNumbers = null, SubjectSubTypes? subjectSubTypeId = null)
        {
            // Only the CA's Subject is used, as the issuer name to match; no signature check
            // against this certificate happens here.
            var issuerCryptoCert = new X509Certificate2(Resources.RALMETEC_ISSUER_CA);
            X509Certificate2 cert = null;

            try
            {
                var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                // OpenExistingOnly throws if the store does not exist; the catch below turns that
                // into a null result.
                store.Open(OpenFlags.OpenExistingOnly);
                // validOnly true drops certificates that fail Windows chain validation, such as
                // expired or untrusted ones.
                var certCollection = store.Certificates.Find(X509FindType.FindByIssuerDistinguishedName, issuerCryptoCert.Subject, true);

                if (validSerialNumbers != null)
                {
                    var tmpCollection = new X509Certificate2Collection();
                    foreach (X509Certificate2 validCert in certCollection)
                    {
                        // Only the store's serial is normalized, so callers must pass serials
                        // already in that normalized form; Contains is an exact string match.
                        if (validSerialNumbers.Contains(Utils.NormalizeHexString(validCert.SerialNumber)))
                            tmpCollection.Add(validCert);
                    }
                    certCollection = tmpCollection;
                }

                var certs = new X509Certificate2Collection(); //список отфильтрованных по переданному серийному номеру сертификатов
                var showCerts = new X509Certificate2Collection(); //коллекция на отображение, финальная в коториую выберем нужный нам сертификат

                if (serialNumbers != null)
                {
                    foreach (var serialNumberCert in serialNumbers)
                    {
                        // A serial repeated in serialNumbers adds the same certificate to certs
                        // again.
                        var certificates = certCollection.Find(X509FindType.FindBySerialNumber, serialNumberCert, false);

                        foreach (X509Certificate2 serialNumberCertNonRev in certificates)
                        {
                            // Repeats the issuer match as an exact string comparison of the issuer
                            // name with the CA subject.
                            if (serialNumberCertNonRev.Issuer == issuerCryptoCert.Subject)
                            {
                                certs.Add(serialNumberCertNonRev);
                            }
                        }
                    }
                }
                else certs.AddRange(certCollection);


                if (subjectSubTypeId != null)
                {
                    foreach (var certificate in certs)
                    {
                        var subSubType = certificate.GetSubjectSubTypeFromCertificate();
                        if (subSubType == subjectSubTypeId)
                            showCerts.Add(certificate);
                    }

                    // Only this filter warns on an empty result; earlier filters that leave
                    // nothing still open the dialog with an empty list.
                    if (showCerts.Count == 0)
                    {
                        // SubjectSubTypes.None selects the wording for a plain individual; any
                        // other value inserts that subtype's description attribute.
                        Utils.MessageBoxWarning("В системе отсутствуют сертификаты " + (subjectSubTypeId == SubjectSubTypes.None ? "физического лица" : ("физического лица с правовым статусом \"" + subjectSubTypeId.DescriptionAttr() + "\"")) + ".\r\nДля выполнения действия подписания требуется сертификат, удовлетворяющий данному условию.");
                        return null;
                    }
                }
                else showCerts.AddRange(certs);

                // Modal dialog; SingleSelection returns at most one certificate, and an empty
                // collection on cancel.
                var selectedCert = X509Certificate2UI.SelectFromCollection(showCerts, Const.APP_CAPTION, @"Выберите сертификат", X509SelectionFlag.SingleSelection);

                if (selectedCert != null && selectedCert.Count == 1)
                {
                    cert = selectedCert[0];
                    // Every caller signs with the returned certificate, so one without a private
                    // key is treated like no choice.
                    if (!cert.HasPrivateKey)
                    { //Verify the certificate has a private key
                        Console.WriteLine(@"This certificate does not have a private key associated with it");
                        cert = null;
                    }
                }

                store.Close();
            }
            catch (Exception)
            {
                Console.WriteLine(value: @"Unable to get the private key");
                // Any failure, including one raised by the dialog, yields null, which callers
                // report as a cancelled action.
                cert = null;
            }
            return cert;
        }

        /// <summary>
        /// model.SerialNumber is both a request attribute and the only serial allowed in the
        /// picker, so a chosen signer must be the certificate being revoked. A certificate passed
        /// in is used as is, without that serial filter.
        /// </summary>
        public static string CreateCertificateRevocationRequestSignedXmlString(CertificateRevocationRequestDto model, X509Certificate2 selectedCertificate)
        {
            //Создание неподписанного SignedXml формата xades-enveloped
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            // The new document has no element yet, so root is null and InsertBefore appends the
            // declaration as the first node.
            XmlElement root = xmlDoc.DocumentElement;
            xmlDoc.InsertBefore(xmldecl, root);

            XmlElement certificateRevocationRequest = xmlDoc.CreateElement(string.Empty, "CertificateRevocationRequest", string.Empty);
            XmlAttribute idAttr = xmlDoc.CreateAttribute("id");
            // SignXml passes this id as ElementIdToSign; changing it here without changing SignXml
            // leaves nothing to sign.
            idAttr.Value = "electronic-document";
            certificateRevocationRequest.Attributes.Append(idAttr);
            XmlAttribute serialNumberValueAttr = xmlDoc.CreateAttribute("CertificateSerialNumber");
            serialNumberValueAttr.Value = model.SerialNumber;
            certificateRevocationRequest.Attributes.Append(serialNumberValueAttr);
            XmlAttribute reasonCodeAttr = xmlDoc.CreateAttribute("ReasonCode");
            // The reason is written as the enum's numeric value, not its name, so renumbering enum
            // members changes what is sent.
            reasonCodeAttr.Value = ((int)model.RevocationReason).ToString();
            certificateRevocationRequest.Attributes.Append(reasonCodeAttr);
            XmlAttribute commentAttr = xmlDoc.CreateAttribute("SomeComment");
            commentAttr.Value = model.RevocationReasonComment;
            certificateRevocationRequest.Attributes.Append(commentAttr);
            XmlAttribute pausedDaysAttr = xmlDoc.CreateAttribute("PausedDays");
            pausedDaysAttr.Value = $"{model.PausedDays}";
            certificateRevocationRequest.Attributes.Append(pausedDaysAttr);
            XmlAttribute pdfSignedBytesAttr = xmlDoc.CreateAttribute("PdfSignedBytes");
            // Convert.ToBase64String throws ArgumentNullException when no signed PDF bytes are
            // set.
            pdfSignedBytesAttr.Value = Convert.ToBase64String(model.PdfSignedBytes);
            certificateRevocationRequest.Attributes.Append(pdfSignedBytesAttr);
            xmlDoc.AppendChild(certificateRevocationRequest);

            string[] validSerialNumbers = { model.SerialNumber };

            if (selectedCertificate == null)
                selectedCertificate = LetUserChooseCertificate(validSerialNumbers);

            if (selectedCertificate == null)
            {
                Utils.MessageBoxWarning("Вы не выбрали сертификат. Действие отменено.");
                return null;
            }

            // SignXml overwrites the document's content with the signed version and returns the
            // same XmlDocument.
            var signed = SignXml(xmlDoc, selectedCertificate);

            using (var stringwriter = new StringWriter())
            using (var xmlTextWriter = XmlWriter.Create(stringwriter))
            {
                signed.WriteTo(xmlTextWriter);
                xmlTextWriter.Flush();
                return stringwriter.GetStringBuilder().ToString();
            }
        }

        /// <summary>
        /// Same steps as the revocation request, with only the serial and signed PDF attributes
        /// under a ResumePausedCertificateRequest root.
        /// </summary>
        public static string CreateCertificateResumeRequestSignedXmlString(CertificateResumeRequestDto model, X509Certificate2 selectedCertificate)
        {
            //Создание неподписанного SignedXml формата xades-enveloped
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            XmlElement root = xmlDoc.DocumentElement;
            xmlDoc.InsertBefore(xmldecl, root);

            XmlElement resumePausedCertificateRequest = xmlDoc.CreateElement(string.Empty, "ResumePausedCertificateRequest", string.Empty);
            XmlAttribute idAttr = xmlDoc.CreateAttribute("id");
            idAttr.Value = "electronic-document";
            resumePausedCertificateRequest.Attributes.Append(idAttr);
            XmlAttribute serialNumberValueAttr = xmlDoc.CreateAttribute("CertificateSerialNumber");
            serialNumberValueAttr.Value = model.SerialNumber;
            resumePausedCertificateRequest.Attributes.Append(serialNumberValueAttr);
            XmlAttribute pdfSignedBytesAttr = xmlDoc.CreateAttribute("PdfSignedBytes");
            pdfSignedBytesAttr.Value = Convert.ToBase64String(model.PdfSignedBytes);
            resumePausedCertificateRequest.Attributes.Append(pdfSignedBytesAttr);
            xmlDoc.AppendChild(resumePausedCertificateRequest);

            // Restricts the picker to the paused certificate itself when no certificate is passed
            // in.
            string[] validSerialNumbers = { model.SerialNumber };

            if (selectedCertificate == null)
                selectedCertificate = LetUserChooseCertificate(validSerialNumbers);

            if (selectedCertificate == null)
            {
                Utils.MessageBoxWarning("Вы не выбрали сертификат. Действие отменено.");
                return null;
            }

            var signed = SignXml(xmlDoc, selectedCertificate);

            using (var stringwriter = new StringWriter())
            using (var xmlTextWriter = XmlWriter.Create(stringwriter))
            {
                signed.WriteTo(xmlTextWriter);
                xmlTextWriter.Flush();
                return stringwriter.GetStringBuilder().ToString();
            }
        }

        /// <summary>
        /// Here the certificate is chosen first, because its own serial is the request's only data;
        /// the output carries that serial under a signature made with the same certificate.
        /// </summary>
        public static string CreateCertificateAuthRequestSignedXmlString(string[] smartCardCertsSerialNumbers)
        {
            // The given serials go in as validSerialNumbers, so only certificates with those
            // normalized serials can be picked.
            var certificate = LetUserChooseCertificate(smartCardCertsSerialNumbers);

            if (certificate == null)
            {
                Utils.MessageBoxWarning("Вы не выбрали сертификат. Действие отменено.");
                return null;
            }

            //Создание неподписанного SignedXml формата xades-enveloped
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            XmlElement root = xmlDoc.DocumentElement;
            xmlDoc.InsertBefore(xmldecl, root);

            XmlElement certificateAuthRequest = xmlDoc.CreateElement(string.Empty, "CertificateAuthRequest", string.Empty);
            XmlAttribute idAttr = xmlDoc.CreateAttribute("id");
            idAttr.Value = "electronic-document";
            certificateAuthRequest.Attributes.Append(idAttr);

            XmlAttribute serialNumberValueAttr = xmlDoc.CreateAttribute("CertificateSerialNumber");
            // The raw SerialNumber string is written, not the normalized form the filter compared
            // against.
            serialNumberValueAttr.Value = certificate.SerialNumber;
            certificateAuthRequest.Attributes.Append(serialNumberValueAttr);

            xmlDoc.AppendChild(certificateAuthRequest);

            var signed = SignXml(xmlDoc, certificate);

            using (var stringwriter = new StringWriter())
            using (var xmlTextWriter = XmlWriter.Create(stringwriter))
            {
                signed.WriteTo(xmlTextWriter);
                xmlTextWriter.Flush();
                return stringwriter.GetStringBuilder().ToString();
            }
        }

        #region GOST_SIGNING_XADES_NET

        /// <summary>
        /// Parameters to sign with xades format
        /// </summary>
        /// <returns></returns>
        private static SignatureParameters SignatureParametersObtainer()
        {
            // SigningDate is the local clock; the XAdES-T timestamp added in SignXml comes from
            // the timestamp server.
            var p = new SignatureParameters
            {
                SignatureMethod = SignatureMethod.RSAwithSHA256,
                SigningDate = DateTime.Now
            };


            return p;
        }

        /// <summary>
        /// Подписываем SignedXml сертификатом, указанным на параметре
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="certificate"></param>
        /// <returns></returns>
        private static XmlDocument SignXml(XmlDocument xmlDoc, X509Certificate2 certificate)
        {
            XadesService xadesService = new XadesService();
            SignatureParameters parameters = SignatureParametersObtainer();
            // Enveloped packaging places the signature element inside the document it signs.
            parameters.SignaturePackaging = SignaturePackaging.ENVELOPED;
            parameters.ElementIdToSign = "electronic-document";
            SignatureDocument signatureDocument;
            using (var signer = new Signer(certificate))
            {
                parameters.Signer = signer;

                // The document is re-serialized to UTF-8 bytes because XadesService.Sign reads
                // from a stream.
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlDoc.InnerXml)))
                {
                    signatureDocument = xadesService.Sign(stream, parameters);


                    UpgradeParameters upgradeParameters = new UpgradeParameters();
                    upgradeParameters.DigestMethod = DigestMethod.SHA256;
                    upgradeParameters.TimeStampClient = new TimeStampClient(PdfSignerHelper.TSA_URL);
                    XadesUpgraderService upgrader = new XadesUpgraderService();
                    // If the SHA-256 timestamp request throws for any reason, it is retried once
                    // with SHA-1; a second failure propagates to the caller uncaught.
                    try
                    {
                        upgrader.Upgrade(signatureDocument, SignatureFormat.XAdES_T, upgradeParameters);
                    }
                    catch
                    {
                        upgradeParameters.DigestMethod = DigestMethod.SHA1;
                        upgrader.Upgrade(signatureDocument, SignatureFormat.XAdES_T, upgradeParameters);
                    }
                }
            }

            // A null result from Sign is reported as an exception rather than returned.
            if (signatureDocument == null)
            {
                throw new Exception("Не удалось добавить подпись в документ XML.");
            }
            else
            {
                // Replaces the caller's document contents in place, so the input XmlDocument
                // itself ends up signed.
                xmlDoc.InnerXml = signatureDocument.Document.OuterXml;
            }

            return xmlDoc;
        }
        #endregion GOST_SIGNING_XADES_NET
    }
}
