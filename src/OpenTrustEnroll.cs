/*
 * Sends a certificate signing request to an OpenTrust registration authority over a SOAP service
 * using mutual TLS, and returns the signed certificate. Enroll stores the request data in a field
 * and checks that every advertised extended parameter has a value. It then builds a new client for
 * the configured endpoint, using a client certificate from the local machine's personal store.
 * Next it builds a nested key/value message and calls enroll. The helpers read the stored request
 * data, so they only work after Enroll has assigned it. Initialize must supply the logger first,
 * because nearly every path writes to it.
 */
using System;
using System.Collections.Generic;
using IXVEVO.OBRANO.Contract;
using IXVEVO.OBRANO.Contract.Exception;
using IXVEVO.OBRANO.OpentrustService;
using System.ServiceModel;
using log4net;

namespace IXVEVO.OBRANO
{
    /// <summary>
    /// Reports the provider's name, authentication type and required parameters, and performs
    /// enrollment through the OpenTrust connector client.
    /// </summary>
    public class OpenTrustEnroll : IPkiProvider, IPkiProviderInfo
    {
        #region Constants

        /// <summary>
        /// Key names looked up in the request's ExtendedParams dictionary.
        /// </summary>
        private const string ClientCertificateSubjectName = "ClientCertificateSubjectName";
        private const string ProfileName = "ProfileName";
        private const string Endpoint = "Endpoint";
        private const string CommonName = "CommonName";
        private const string ContactEmail = "ContactEmail";
        private const string Zone = "Zone";
        private const string SubjectAltNameDNS = "SubjectAltNameDNS";
        internal const string SubjectAltNameIP = "SubjectAltNameIP";
        /// <summary>
        /// Keys placed inside the request-fields hash table sent to OpenTrust, which differ from
        /// the ExtendedParams keys above.
        /// </summary>
        private const string COMMON_NAME = "commonName1";
        private const string CONTACT_EMAIL = "contactEmail1";
        private const string ZONE = "zone";
        private const string SUBALTNAME_DNS = "subjectAltNameDNS1";
        private const string SUBALTNAME_IP = "subjectAltNameIP1";

        #endregion

        #region FIELDS

        /// <summary>
        /// Replaced on every Enroll call by InitiateWebServiceConnector and aborted in Enroll's
        /// finally block, so it does not outlive one enrollment.
        /// </summary>
        private OTPKIRAConnectorSOAPPortTypeClient openTrustConnectorService = null;
        /// <summary>
        /// Holds the request of the current Enroll call; GetParamValue and
        /// ConstructEnrollmentOTMessage read it rather than taking it as an argument.
        /// </summary>
        private CertificateEnrollData certificateEnrollData;
        private ILog Logger;

        #endregion

        #region CONSTRUCTOR

        public OpenTrustEnroll()
        {

        }

        #endregion

        #region Public methods

        /// <summary>
        /// Must run before Enroll, because validation, connection setup and message building all
        /// log through this logger.
        /// </summary>
        public void Initialize(ILog logger)
        {
            Logger = logger;
        }

        #endregion

        #region properties
        /// <summary>
        /// Returns a new list on each read and doubles as the validation list: ValidateParams
        /// requires a non-empty value for each of these five names. The common name is not among
        /// them because it comes from the CSR parameters.
        /// </summary>
        public List<PkiExtendedParamters> ExtendedParameters
        {
            get
            {
                return new List<PkiExtendedParamters>()
                {
                   new PkiExtendedParamters{Name = ClientCertificateSubjectName, PkiParamterDataType = PkiParamDataType.String},
                   new PkiExtendedParamters{Name = ProfileName, PkiParamterDataType = PkiParamDataType.String },
                   new PkiExtendedParamters{Name = Endpoint, PkiParamterDataType = PkiParamDataType.String},
                   new PkiExtendedParamters{Name = ContactEmail, PkiParamterDataType = PkiParamDataType.Email},
                   new PkiExtendedParamters{Name = Zone, PkiParamterDataType = PkiParamDataType.String}
                };
            }
        }

        /// <summary>
        /// Matches the binding built in InitiateWebServiceConnector, which authenticates the client
        /// with a certificate over HTTPS.
        /// </summary>
        public AuthenticationType PKIAuthenticationType => AuthenticationType.MutualSSL;

        public string PkiProviderName => "OpenTrust";

        /// <summary>
        /// The caller must supply the PKCS#10 request in CsrString, which is sent as the pkcs10
        /// field.
        /// </summary>
        public bool CanGenerateCsr => false;

        internal OTPKIRAConnectorSOAPPortTypeClient OpenTrustConnectorService
        {
            get
            {
                return openTrustConnectorService;
            }
        }

        #endregion

        #region Private methods
        private void InitiateWebServiceConnector()
        {
            Logger.Debug("Init: OpenTrust - InitiateWebServiceConnector");
            // Transport mode means HTTPS. The Certificate credential type makes the TLS handshake
            // present the certificate set below.
            BasicHttpBinding httpsSecureBinding = new BasicHttpBinding()
            {
                Name = "OTPKIRAConnectorSOAPBinding",
                Security =
                {
                    Mode = BasicHttpSecurityMode.Transport,
                    Transport =
                    {
                        ClientCredentialType = HttpClientCredentialType.Certificate
                    }
                }
            };

            // Built before the try block, so a malformed URL or a missing Endpoint value
            // propagates to Enroll without being wrapped here.
            EndpointAddress EndPointURL = new EndpointAddress(GetParamValue(Endpoint));

            try
            {
                // The certificate is found by subject name in LocalMachine/My. If no match is
                // found, the call throws, and the general catch below rethrows the error as a
                // plain Exception carrying only the message.
                openTrustConnectorService = new OTPKIRAConnectorSOAPPortTypeClient(httpsSecureBinding, EndPointURL);
                //CR-This cn must be available in local machine store
                openTrustConnectorService.ClientCredentials.ClientCertificate.SetCertificate(
                    System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine,
                    System.Security.Cryptography.X509Certificates.StoreName.My,
                    System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectName,
                    GetParamValue(ClientCertificateSubjectName)
                );
            }
            catch (UriFormatException ex)
            {
                Logger.Error("Invalid Uri " + ex.Message);
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Error("Error while initializing OpenTrust PKI " + ex.Message);
                // The new exception drops the original type, so in Enroll it reaches the general
                // catch and becomes a CertificateEnrollFaultException.
                throw new System.Exception(ex.Message);
            }

        }

        /// <summary>
        /// Builds a two-level message. The top level is an array holding key "0" (the profile name)
        /// and key "1", a hash table of request fields. That hash table holds commonName1,
        /// contactEmail1, zone and pkcs10, plus at most one DNS name and one IP subject alternative
        /// name.
        /// </summary>
        private OTMessageType ConstructEnrollmentOTMessage()
        {
            OTMessageType request = new OTMessageType
            {
                Message = new Message()
            };
            try
            {
                Item profileItem = new Item
                {
                    key = "0",
                    Item1ElementName = Item1ChoiceType.Value,
                    Item1 = GetParamValue(ProfileName)
                };

                Item commonNameItem = new Item
                {
                    key = COMMON_NAME,
                    Item1ElementName = Item1ChoiceType.Value,
                    Item1 = certificateEnrollData.PkiCsrParameters.CommonName 
                };

                Item contactEmailItem = new Item
                {
                    key = CONTACT_EMAIL,
                    Item1ElementName = Item1ChoiceType.Value,
                    Item1 = GetParamValue(ContactEmail)
                };

                Item zoneItem = new Item
                {
                    key = ZONE,
                    Item1ElementName = Item1ChoiceType.Value,
                    Item1 = GetParamValue(Zone)
                };

                Item csrItem = new Item
                {
                    key = "pkcs10",
                    Item1ElementName = Item1ChoiceType.Value,
                    Item1 = certificateEnrollData.PkiCsrParameters.CsrString
                };

                // The four base fields come first. SAN items are appended by growing the array one
                // slot at a time, so a request with both kinds ends with the DNS item and then the
                // IP item.
                Item[] itemArray = new Item[] { commonNameItem, contactEmailItem, zoneItem, csrItem };

                if (certificateEnrollData.PkiCsrParameters.SubjectAlternativeNames != null
                       && certificateEnrollData.PkiCsrParameters.SubjectAlternativeNames.Count > 0)
                {

                    if (certificateEnrollData.PkiCsrParameters.SubjectAlternativeNames.Exists(
                                                                s => s.Type == SubjectAlternativeNameType.DNSName))
                    {

                        // Picks a single DNS name in order of preference: one containing a dot and
                        // no "@", then any without "@", then any DNS entry. For example, DNS
                        // entries "host1" and "host1.example.org" yield "host1.example.org";
                        // "host1" alone yields "host1"; "a@b" alone yields "a@b".
                        SubjectAlternativeName san = certificateEnrollData.PkiCsrParameters.SubjectAlternativeNames.Find(
                            s => s.Type == SubjectAlternativeNameType.DNSName
                            && s.Name.Contains(".") && !s.Name.Contains("@"));

                        //if the subject alt name is like hostname or other invalid format, DNSName is taken as hostname
                        if (san == null)
                        {
                            san = certificateEnrollData.PkiCsrParameters.SubjectAlternativeNames.Find(
                                s => s.Type == SubjectAlternativeNameType.DNSName && !s.Name.Contains("@"));
                        }

                        //csn could be null in case emails are there in csn
                        if (san == null)
                        {
                            san = certificateEnrollData.PkiCsrParameters.SubjectAlternativeNames.Find(
                                s => s.Type == SubjectAlternativeNameType.DNSName);
                        }

                        // Because Exists confirmed at least one DNS entry, the last Find always
                        // returns one, so this branch runs whenever a DNS entry exists.
                        if (san != null)
                        {
                            Array.Resize<Item>(ref itemArray, itemArray.Length + 1);
                            Item dnsAltNameItem = new Item
                            {
                                key = SUBALTNAME_DNS,
                                Item1ElementName = Item1ChoiceType.Value,
                                Item1 = san.Name
                            };
                            itemArray[itemArray.Length - 1] = dnsAltNameItem;

                            Logger.Info(string.Format("Adding SAN for DNS Key = {0} ; Value = {1}", SUBALTNAME_DNS, san.Name));
                        }

                    }

                    // Only the first IP address entry is sent, even when the list contains
                    // several.
                    if (certificateEnrollData.PkiCsrParameters.SubjectAlternativeNames.Exists(
                                        s => s.Type == SubjectAlternativeNameType.IPAddress))
                    {

                        Array.Resize<Item>(ref itemArray, itemArray.Length + 1);
                        Item ipAltNameItem = new Item
                        {
                            key = SUBALTNAME_IP,
                            Item1ElementName = Item1ChoiceType.Value,
                            Item1 = certificateEnrollData.PkiCsrParameters.SubjectAlternativeNames.Find(s => s.Type == SubjectAlternativeNameType.IPAddress).Name
                        };
                        itemArray[itemArray.Length - 1] = ipAltNameItem;
                        Logger.Info(string.Format("Adding SAN for IP Key = {0} ; Value = {1}", SUBALTNAME_IP,
                            certificateEnrollData.PkiCsrParameters.SubjectAlternativeNames.Find(s => s.Type == SubjectAlternativeNameType.IPAddress).Name));
                    }

                    //CR: We are not handling Email Alt name.

                    //Upn is not supported in Obrano. However, upn is part of csn/san if obrano requires to log an Upn, it can be added later
                    if (certificateEnrollData.PkiCsrParameters.SubjectAlternativeNames.Exists(
                                                        s => s.Type == SubjectAlternativeNameType.UPN))
                    {

                        // The UPN is only logged; no item is added to the request.
                        string upn = certificateEnrollData.PkiCsrParameters.SubjectAlternativeNames.Find(
                            s => s.Type == SubjectAlternativeNameType.UPN).Name;
                        Logger.Info(string.Format("Adding SAN for Upn Value = {0}", upn));
                        Logger.Info("As the valid Upn key not available from Opentrust, We are skipping to send Upn.");
                    }
                }

                // The HashTable choice tells the serializer to treat Item1 as the nested field
                // array rather than a single value.
                Item requestFieldsItem = new Item
                {
                    key = "1",
                    Item1ElementName = Item1ChoiceType.HashTable,
                    Item1 = itemArray
                };

                Item[] items = new Item[] { profileItem, requestFieldsItem };

                request.Message.Item = items;
                // Marks Item as the array choice; without it the two top-level items would not be
                // read as an array.
                request.Message.ItemElementName = ItemChoiceType.Array;

            }
            catch (System.Exception ex)
            {
                Logger.Error("Error while initializing OpenTrust PKI " + ex.Message);
                // Exceptions from GetParamValue are also rewrapped here, so in Enroll they arrive
                // as a general failure rather than a missing-parameter error.
                throw new System.Exception(ex.Message);
            }
            return request;
        }

        /// <summary>
        /// TryGetValue leaves the value null when the key is absent, so IsNullOrEmpty treats absent
        /// and empty values alike and throws for both.
        /// </summary>
        private string GetParamValue(string paramKey)
        {
            string paramValue = "";
            certificateEnrollData.ExtendedParams.TryGetValue(paramKey, out paramValue);

            if (string.IsNullOrEmpty(paramValue))
            {
                Logger.Error("Certificate Enrollment request to Opentrust PKI failed due to invalid/missing params");
                throw new ParametersNotAvalibleException("Certificate Enrollment request to Opentrust PKI failed due to invalid message request due to invalid/missing params");
            }

            return paramValue;
        }

        #endregion

        /// <summary>
        /// Returns a success result holding the base64 certificate body; every failure path throws
        /// instead of returning a failed status.
        /// </summary>
        public CertificateEnrollResult Enroll(CertificateEnrollData certData)
        {
            // Must come before any helper call, since GetParamValue and
            // ConstructEnrollmentOTMessage read this field.
            certificateEnrollData = certData;
            CertificateEnrollResult result = new CertificateEnrollResult(certData.ClientRequestId);

            // Runs outside the try block, so a missing parameter reaches the caller directly
            // without being logged or wrapped here.
            ValidateParams(certData.ExtendedParams);

            try
            {
                InitiateWebServiceConnector();

                OTMessageType request = ConstructEnrollmentOTMessage();
                OTMessageType response = OpenTrustConnectorService.enroll(request);
                // The cast yields null if the response's Item holds something other than an item
                // array, so that case is rejected together with an empty array.
                Item[] responseItems = response.Message.Item as Item[];
                if (responseItems == null || responseItems.Length < 1)
                {
                    // Caught by the FaultException handler below and rethrown as
                    // CertificateEnrollFaultException.
                    throw new FaultException("Certificate message is null or empty");
                }

                // The first response item is taken as the PEM certificate; Trim removes outer
                // whitespace so the footer marker sits at the end.
                string signedCertString = responseItems[0].Item1.ToString().Trim();

                // Strips the PEM armor only when it uses LF line endings. For example, "-----BEGIN
                // CERTIFICATE-----\nMIIB…\n-----END CERTIFICATE-----" becomes "MIIB…". Line breaks
                // inside the body are kept.
                signedCertString = signedCertString.Replace("-----BEGIN CERTIFICATE-----\n", "");
                signedCertString = signedCertString.Replace("\n-----END CERTIFICATE-----", "");

                result.PkiProviderName = PkiProviderName;
                result.Status = EnrollmentStatus.Success;
                result.SignedCertString = signedCertString;
                Logger.Debug("OpenTrust - Enrollment Success for Request - " + certData.ClientRequestId);
                return result;
            }
            catch (UriFormatException ex)
            {
                // Reached when the configured Endpoint value is not a valid URI.
                Logger.Error("Invalid Uri " + ex.Message);
                throw ex;
            }
            catch (System.ServiceModel.Security.SecurityNegotiationException ex)
            {
                // TLS negotiation failures, including the client certificate case described in the
                // log text, are reported as connection errors.
                Logger.Error("This exception might occur when network service does not have access to the RA Certificate private key, Exception = " + ex.ToString());
                throw new WebServiceConnectionException("Failure while connecting to Opentrust PKI", ex);
            }
            catch(FaultException ex)
            {
                Logger.Error("Certificate Enrollment request to Opentrust PKI failed, Exception = " + ex.ToString());
                throw new CertificateEnrollFaultException("Certificate Enrollment request to Opentrust PKI failed", ex);
            }
            catch(System.TimeoutException ex)
            {
                Logger.Error("The certificate profile request timed out, Exception = " + ex.ToString());
                throw new RequestTimedOutException(false, "The certificate profile request timed out", ex);
            }
            catch (ParametersNotAvalibleException ex)
            {
                // Reached when GetParamValue fails while the endpoint address is being built,
                // since that lookup is not wrapped in InitiateWebServiceConnector.
                Logger.Error("Missing Paramters" + ex.ToString());
                throw ex;
            }
            catch (System.Exception ex)
            {
                // Catches everything not matched above, including the plain Exceptions rethrown by
                // the two private helpers.
                Logger.Error("Failure in fetching the certificate profile details from Opentrust PKI" + ex.ToString());
                throw new CertificateEnrollFaultException("Failure in fetching the certificate profile details from Opentrust PKI", ex);
            }
            finally
            {
                // Each enrollment builds its own client, so its channel is released whatever the outcome.
                if (openTrustConnectorService != null)
                    openTrustConnectorService.Abort();
            }
        }

        /// <summary>
        /// Checks names in the order of ExtendedParameters and stops at the first missing or empty
        /// value. For example, if Zone is absent, the exception names Zone.
        /// </summary>
        private void ValidateParams(Dictionary<string, string> extendedParams)
        {
            foreach (PkiExtendedParamters extendedParam in ExtendedParameters)
            {
                string paramValue = "";
                extendedParams.TryGetValue(extendedParam.Name, out paramValue);

                if (string.IsNullOrEmpty(paramValue))
                    throw new ParametersNotAvalibleException(string.Format("Required paramter not available. Parameter Name: {0}", extendedParam.Name));
            }
            Logger.Debug("OpenTrust - ValidateParams - Success");
        }
    }
}
