/*
 * Packs a PDF and a JSON settings payload into a password-protected AES-256 zip, and later unpacks
 * such archives and decides whether the PDF may be shown. ExtractPDF is the main path: it extracts
 * the archive and takes the payload from the archive or from the caller. It then runs checks in a
 * fixed order (reader version, first-open expiry, expiry date, country, public IP, device
 * activation) and returns a failed ExtractionResultModel at the first refusal. The checks call a
 * document service with form-encoded POSTs, a device geolocation and reverse-geocoding step, and
 * public web servers for the current time. Every archive method uses the one password decrypted in
 * the constructor.
 */
using Aap.Security;
using AapCommonModels;
using Ionic.Zip;
using Ionic.Zlib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using StringSearcher;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net;
using System.Windows.Forms;

namespace PDFDRM
{
    public class PayLoadController
    {
        /// <summary>
        /// Base address for every document-service POST made here; MakePostAPICall appends
        /// endpoints such as document/getvalidationinfo to it.
        /// </summary>
        private static string url = "https://docs-service.example/api";

        //Declare a delegate for extraction progress
        public delegate void ExtractEventHandler(string msg, int progress);

        //Extracting resources event
        public event ExtractEventHandler ExtractProgress;

        /// <summary>
        /// Archive password shared by ProtectPDF and all extraction methods; it stays empty until
        /// the constructor fills it.
        /// </summary>
        private string EncryptionPassword = "";

        public PayLoadController()
        {
            encryption e = new encryption();
            // The stored Key setting is passed through encryption.DecryptString, so archives made
            // here open only where the same setting yields the same password.
            EncryptionPassword = e.DecryptString(Properties.Settings.Default.Key);
        }

        #region Public Method

        /// <summary>
        /// Writes the payload as payload.json into a fresh GUID-named temp folder, then builds the
        /// archive at Output. An existing Output is deleted first so the zip is built new rather
        /// than added to. Exceptions from file or zip work propagate to the caller; whenever the
        /// method returns, the tuple is (true, Output).
        /// </summary>
        public Tuple<bool, string> ProtectPDF(string file, PayloadModel payload, string Output)
        {
            var json = JsonConvert.SerializeObject(payload);
            var tempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(tempFolder);
            var path = Path.Combine(tempFolder, "payload.json");
            File.WriteAllText(path, json);
            if (File.Exists(Output))
                File.Delete(Output);

            using (var zip = new ZipFile(Output))
            {
                zip.Password = EncryptionPassword;
                zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                // An empty directory name puts each file at the archive root, where the extraction
                // methods look for payload.json. The PDF keeps its own file name, which must match
                // the payload's FileNameV2 for ExtractPDF to find it without its fallback.
                zip.AddFile(file, "");
                zip.AddFile(path, "");
                zip.CompressionLevel = CompressionLevel.BestCompression;
                zip.Save();
            }
            return new Tuple<bool, string>(true, Output);
        }

        /// <summary>
        /// Extracts into a new temp folder and returns the payload plus the path of the PDF inside
        /// that folder. The folder is kept because the caller still needs that PDF. FileNameV2 goes
        /// through CombineWithinFolder, so a name that resolves outside the folder throws.
        /// </summary>
        public Tuple<PayloadModel, string> GetPayloadAndPDFFromPDFe(string inputFile)
        {
            string TempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()); ;
            using (var zip = new ZipFile(inputFile))
            {
                zip.Password = EncryptionPassword;
                zip.ExtractAll(TempFolder);
            }
            var jsonPath = Path.Combine(TempFolder, "payload.json");
            var model = JsonConvert.DeserializeObject<PayloadModel>(File.ReadAllText(jsonPath));
            string pdfPath = CombineWithinFolder(TempFolder, model.FileNameV2);
            return new Tuple<PayloadModel, string>(model, pdfPath);
        }

        /// <summary>
        /// Same extraction as above, but only the payload is wanted, so the temp folder is removed
        /// afterwards. A failed delete is ignored and does not affect the returned model.
        /// </summary>
        public PayloadModel GetPayloadFromPDFe(string inputFile)
        {
            string TempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()); ;
            using (var zip = new ZipFile(inputFile))
            {
                zip.Password = EncryptionPassword;
                zip.ExtractAll(TempFolder);
            }
            var jsonPath = Path.Combine(TempFolder, "payload.json");
            var model = JsonConvert.DeserializeObject<PayloadModel>(File.ReadAllText(jsonPath));
            try
            {
                Directory.Delete(TempFolder, true);
            }
            catch (Exception)
            {
            }
            return model;
        }

        /// <summary>
        /// Writes the raw archive bytes to a GUID-named file in the temp folder so that ExtractPDF,
        /// which opens archives by path, can read them. Every other argument is passed on
        /// unchanged.
        /// </summary>
        public ExtractionResultModel ExtractPDFBytes(byte[] bytes, string OutputFolder = "", bool IsInteractive = false, int ReaderVersion = 0, string DeviceId = "", PayloadModel cloudPayload = null, string userEmailAddress = "")
        {
            string temp = Path.GetTempPath();
            string tempFile = Path.Combine(temp, Guid.NewGuid().ToString());
            File.WriteAllBytes(tempFile, bytes);
            var result = ExtractPDF(tempFile, OutputFolder, IsInteractive, ReaderVersion, DeviceId, cloudPayload, userEmailAddress);
            return result;
        }

        /// <summary>
        /// Returns Success true with ResultFile set only after every enabled check passes. Each
        /// refusal returns Success false with a Reason and the payload, while any thrown exception
        /// becomes a failure with a null Payload. When OutputFolder is empty, a new GUID folder
        /// under the temp path is used.
        /// </summary>
        public ExtractionResultModel ExtractPDF(string InputFile, string OutputFolder = "", bool IsInteractive = false, int ReaderVersion = 0, string DeviceId = "", PayloadModel cloudPayload = null, string userEmailAddress = "")
        {
            try
            {
                if (IsInteractive)
                    ExtractProgress("Loading file...", 20);

                if (string.IsNullOrEmpty(OutputFolder))
                    OutputFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

                PayloadModel payload;
                var dir = Directory.CreateDirectory(OutputFolder);
                dir.Attributes = FileAttributes.Hidden | FileAttributes.Directory; //Resolve to avoid System Directory not found
                using (var zip = new ZipFile(InputFile))
                {
                    zip.Password = EncryptionPassword;
                    // All entries, the PDF and payload.json alike, land in OutputFolder. A wrong
                    // password or a damaged archive throws here and ends in the outer catch.
                    zip.ExtractAll(OutputFolder);
                }

                // A payload supplied by the caller replaces the archived payload.json, which is
                // then left unread.
                if (cloudPayload == null)
                {
                    var jsonPath = Path.Combine(OutputFolder, "payload.json");
                    payload = JsonConvert.DeserializeObject<PayloadModel>(File.ReadAllText(jsonPath));
                }
                else
                {
                    payload = cloudPayload;
                }

                if (IsInteractive)
                    ExtractProgress("Checking file version...", 40);

                try
                {
                    // Example: MinimumReaderVersion 3 with ReaderVersion 2 refuses, while the
                    // model default of 0 lets the default ReaderVersion 0 through. An exception
                    // inside this check is caught, and processing continues to the expiry step.
                    if (ReaderVersion < payload.MinimumReaderVersion)
                    {
                        var result = new ExtractionResultModel
                        {
                            Reason = "Cannot open this document as it has been created by a newer version of BrideZo. Please download the latest version of PDFe Reader from https://reader-downloads.example.",
                            ResultFile = "",
                            Success = false,
                            Payload = payload
                        };
                        return result;
                    }
                }
                catch (Exception)
                {
                }

                if (IsInteractive)
                    ExtractProgress("Checking file expiry...", 60);

                //Create epoch expiry date for documents expiring days after first opening
                if (payload.ExpireDaysAfterFirstOpen)
                {
                    // Interactive runs keep the expiry store under the user's local application
                    // data; other runs keep it under the temp folder.
                    string expDataPath = "";
                    if (IsInteractive)
                    {
                        expDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    }
                    else
                    {
                        expDataPath = Path.GetTempPath();
                    }
                    string s = Path.Combine(expDataPath, "BrideZo");

                    if (!Directory.Exists(s))
                        Directory.CreateDirectory(s);
                    string filename = Path.Combine(s, "pdfdrm.keys");
                    var settings = new SettingsProvider.Settings(filename); // this is your setting file name


                    // The stored expiry is keyed by both document and device, so each DeviceId
                    // gets its own first-open countdown for the same document. The -99 default
                    // marks a pair that is being seen for the first time.
                    string key = "DocumentExpiry_" + payload.Identifier + "_" + DeviceId;
                    var exp = settings.GetSetting(key, -99, false);
                    var prevExp = Convert.ToDouble(exp);
                    // On a first open, expiry is now plus ExpireDaysAfterOpeningNum days in epoch
                    // milliseconds, and it is saved to disk. Example: 7 days gives an expiry
                    // 604,800,000 ms after the open. Later opens reuse the stored value, so the
                    // countdown does not restart.
                    if (prevExp == -99d)
                    {
                        var expDate = DateTime.Now.AddDays(payload.ExpireDaysAfterOpeningNum);
                        var expEpoch = DateToEpoch(expDate);
                        payload.ExpiryDate = expEpoch;
                        settings.SaveSetting(key, expEpoch, false); // this is your setting key and value
                        settings.SaveToDisk(); // this is for saving
                    }
                    else
                    {
                        payload.ExpiryDate = prevExp;
                    }
                }

                // Runs for every document, not only first-open ones. Item2, when set, replaces the
                // payload's own ExpiryMessage as the reason, as in the case where internet time
                // cannot be read.
                var expriyResult = IsPDFExpired(payload);
                if (expriyResult.Item1)
                {
                    var result = new ExtractionResultModel
                    {
                        Reason = payload.ExpiryMessage,
                        ResultFile = "",
                        Success = false,
                        Payload = payload
                    };
                    if (!string.IsNullOrEmpty(expriyResult.Item2))
                        result.Reason = expriyResult.Item2;
                    return result;
                }

                if (IsInteractive)
                    ExtractProgress("Validating document properties...", 55);

                //Validate geolocked document
                if (payload.ExtendedProp != null)
                {
                    if (payload.ExtendedProp.IsGeolocked)
                    {
                        if (IsInteractive)
                            ExtractProgress("Validating country permissions...", 60);

                        // Needs working device location and reverse geocoding. A failed location
                        // lookup is itself a refusal, with the location service's error as the
                        // reason.
                        var geoLockResult = IsLocationAllowed(payload.ExtendedProp.AllowedCountryCodes);
                        if (!geoLockResult.Item1)
                        {
                            var result = new ExtractionResultModel
                            {
                                Reason = geoLockResult.Item2,
                                ResultFile = "",
                                Success = false,
                                Payload = payload
                            };
                            return result;
                        }
                    }
                }

                //Validate DomainLockedDocument
                if (payload.ExtendedProp != null)
                {
                    if (payload.ExtendedProp.IsDomainLocked)
                    {
                        if (IsInteractive)
                            ExtractProgress("Validating IP address permission...", 65);

                        // Compares the machine's public IP address, not a country, with the
                        // AllowedDomains entries, either exactly or with * wildcards.
                        var geoLockResult = IsIPAddressAllowed(payload.ExtendedProp.AllowedDomains);
                        if (!geoLockResult.Item1)
                        {
                            var result = new ExtractionResultModel
                            {
                                Reason = geoLockResult.Item2,
                                ResultFile = "",
                                Success = false,
                                Payload = payload
                            };
                            return result;
                        }
                    }
                }

                //Validate DeviceLockedDocument
                if (payload.ExtendedProp != null)
                {
                    // A MaxDevices value of -1 or below turns the device check off even when
                    // IsDeviceLocked is set.
                    if (payload.ExtendedProp.IsDeviceLocked && payload.ExtendedProp.MaxDevices > -1)
                    {
                        if (IsInteractive)
                            ExtractProgress("Validating device...", 70);

                        var deviceLockResult = ValidatedDeviceLockedDocument(payload, IsInteractive, DeviceId, userEmailAddress);
                        if (!deviceLockResult.Item1)
                        {
                            // The refusal text is also copied into the payload's ExpiryMessage, so
                            // callers that read only the payload still see it.
                            payload.ExpiryMessage = deviceLockResult.Item2;
                            var result = new ExtractionResultModel
                            {
                                Reason = deviceLockResult.Item2,
                                ResultFile = "",
                                Success = false,
                                Payload = payload
                            };
                            return result;
                        }

                    }
                }

                // The PDF is expected under the payload's FileNameV2. CombineWithinFolder throws
                // if that name resolves outside OutputFolder, and the throw becomes a failed
                // result.
                string resultFile = CombineWithinFolder(OutputFolder, payload.FileNameV2);

                if (!File.Exists(resultFile))
                {
                    //try find PDF in folder and move
                    var pdfFiles = Directory.GetFiles(OutputFolder, "*.pdf");
                    if (pdfFiles.Length > 0)
                    {
                        // When the named file is missing, the first PDF in the directory listing
                        // is renamed to the expected name, so the returned ResultFile still uses
                        // FileNameV2.
                        var invalidDrmFilePath = pdfFiles[0];
                        File.Move(invalidDrmFilePath, resultFile);
                    }
                    else
                    {
                        throw new Exception("No valid file found in PDFe file");
                    }
                }

                return new ExtractionResultModel
                {
                    Reason = "File is valid",
                    ResultFile = resultFile,
                    Success = true,
                    Payload = payload
                };
            }
            catch (Exception ex)
            {
                // Reason carries the full exception text, stack trace included, because ToString
                // is used rather than Message.
                return new ExtractionResultModel
                {
                    Reason = ex.ToString(),
                    ResultFile = "",
                    Success = false,
                    Payload = null
                };
            }
        }

        /// <summary>
        /// Asks the document service to remove this machine's activation for the document,
        /// identifying the machine by its raw fingerprint. Success requires the response body to be
        /// exactly true. Any other body, an HTTP error or an exception yields false with a
        /// connection message.
        /// </summary>
        public Tuple<bool, string> DeAuthorizeDevice(string DocumentId)
        {
            try
            {
                string fingerPrint = FingerPrintController.getRawMachineFingerPrint();
                var getBody = new Dictionary<string, object>() {
                { "deviceid", fingerPrint},
                 { "documentid", DocumentId}
                };
                var head = new Dictionary<string, string>() {
                    { "content-type", "application/x-www-form-urlencoded" }
                };
                var result = MakePostAPICall(url, "document/deactivatefromdevice", head, getBody);
                if (result == "true")
                {
                    return new Tuple<bool, string>(true, "");
                }
                else
                {
                    return new Tuple<bool, string>(false, "Could not deauthorize device. Please make sure you are connected to the internet");
                }
            }
            catch (Exception)
            {
                return new Tuple<bool, string>(false, "Could not deauthorize device. Please make sure you are connected to the internet");
            }
        }

        /// <summary>
        /// Fetches the machine's public address as plain text and returns true at the first allowed
        /// entry that matches it. Entries without * must be equal to the address, and entries with
        /// * go through Searcher.IsTextLike. An empty list, or no match, gives the refusal message.
        /// A failed fetch leaves the address null, which equals no plain entry.
        /// </summary>
        public Tuple<bool, string> IsIPAddressAllowed(List<string> AllowedIps)
        {
            var curCountryCode = MakeGetAPICall("http://ipinfo.io/ip", "", default(KeyValuePair<string, string>));

            foreach (var ipAddr in AllowedIps)
            {
                //if not wildcard
                if (!ipAddr.Contains("*"))
                {
                    if (curCountryCode == ipAddr)
                    {
                        return new Tuple<bool, string>(true, "");
                    }
                }
                else//if wildcard
                {
                    if (Searcher.IsTextLike(curCountryCode, ipAddr))
                    {
                        return new Tuple<bool, string>(true, "");
                    }
                }
            }

            return new Tuple<bool, string>(false, "You cannot open this PDF from this location and address");
        }

        /// <summary>
        /// Shape of the JSON that GetLocationJson returns and that LogDocumentViewing sends as
        /// GeoLocation.
        /// </summary>
        public struct CountryLocationModel
        {
            public string CountryName { get; set; }
            public string CountryCode { get; set; }
            public double Latitude { get; set; }
            public double Longitude { get; set; }
        }

        /// <summary>
        /// Locates the device, reverse-geocodes the coordinates from the first geocoding result,
        /// and serializes the country name, the lower-cased country code and the coordinates. When
        /// location fails, it returns both country fields as unknown with zero coordinates.
        /// </summary>
        public static string GetLocationJson()
        {
            var key = "YOUR_OPENCAGE_API_KEY";
            var baseUrl = "https://api.opencagedata.com";
            GeoLocationService GeoLocationService = new GeoLocationService();
            GeoLocationService.GetDeviceLocation();

            if (GeoLocationService.Success == true)
            {
                var lat = GeoLocationService.LocationInfo.Latitude;
                var lon = GeoLocationService.LocationInfo.Longitude;

                var url = $"/geocode/v1/json?q={lat}+{lon}&key={key}";
                var result = MakeGetAPICall(baseUrl, url, new KeyValuePair<string, string>(null, null));
                JObject jObj = JObject.Parse(result);
                var components = jObj.SelectToken("results[0].components");
                var countryToken = jObj.SelectToken("results[0].components.country");
                var countryCodeToken = jObj.SelectToken("results[0].components.country_code");
                var curCountryName = countryToken.ToString();
                var curCountryCode = countryCodeToken.ToString().ToLower();


                var geoModel = new CountryLocationModel()
                {
                    CountryName = countryToken.ToString(),
                    CountryCode = countryCodeToken.ToString().ToLower(),
                    Latitude = lat,
                    Longitude = lon
                };

                var json = JsonConvert.SerializeObject(geoModel);
                return json;
            }
            else
            {

                var geoModel = new CountryLocationModel()
                {
                    CountryName = "unknown",
                    CountryCode = "unknown",
                    Latitude = 0,
                    Longitude = 0
                };

                var json = JsonConvert.SerializeObject(geoModel);
                return json;
            }

        }

        /// <summary>
        /// Returns true when the device's reverse-geocoded country code appears in
        /// allowedCountryCodes, ignoring case. A failed location lookup refuses, with the service's
        /// error text as the reason.
        /// </summary>
        public Tuple<bool, string> IsLocationAllowed(List<string> allowedCountryCodes)
        {
            var key = "YOUR_OPENCAGE_API_KEY";
            var baseUrl = "https://api.opencagedata.com";
            GeoLocationService GeoLocationService = new GeoLocationService();
            GeoLocationService.GetDeviceLocation();

            if (GeoLocationService.Success == true)
            {
                var lat = GeoLocationService.LocationInfo.Latitude;
                var lon = GeoLocationService.LocationInfo.Longitude;

                var url = $"/geocode/v1/json?q={lat}+{lon}&key={key}";
                var result = MakeGetAPICall(baseUrl, url, new KeyValuePair<string, string>(null, null));
                JObject jObj = JObject.Parse(result);
                var components = jObj.SelectToken("results[0].components");
                var countryToken = jObj.SelectToken("results[0].components.country");
                var countryCodeToken = jObj.SelectToken("results[0].components.country_code");
                var curCountryName = countryToken.ToString();
                var curCountryCode = countryCodeToken.ToString().ToLower();

                // Both sides are lower-cased before matching. Example: allowed [GB, US] becomes
                // [gb, us], so a geocoded code of US, lowered to us, is allowed. ConvertAll builds
                // a new list, so the caller's list is left unchanged.
                allowedCountryCodes = allowedCountryCodes.ConvertAll(c => c.ToLower());
                if (allowedCountryCodes.Contains(curCountryCode))
                {
                    return new Tuple<bool, string>(true, "");
                }
                else
                {
                    return new Tuple<bool, string>(false, "You are not located in a country where this PDF document can be viewed. Please contact the author");
                }
            }
            else
            {
                return new Tuple<bool, string>(false, GeoLocationService.Error.ToString());
            }
        }

        #endregion Public Method

        #region Private Helpers

        /// <summary>
        /// Returns (true, reason) when the document has expired. The current time is local time, or
        /// internet time when UseInternetTime is set. It is turned into epoch milliseconds and
        /// compared strictly with ExpiryDate, so a time exactly equal to ExpiryDate still opens.
        /// </summary>
        private Tuple<bool, string> IsPDFExpired(PayloadModel payload)
        {
            var curDate = DateTime.Now;
            if (payload.UseInternetTime)
            {
                try
                {
                    curDate = GetCurrentDateFromInternet();
                }
                catch (Exception)
                {
                    //if doc expires at least 50 years from now, then fall back to local time
                    if (EpochToDate(payload.ExpiryDate).Subtract(DateTime.Now).TotalDays > (365 * 50))
                    {
                        curDate = DateTime.Now;
                    }
                    else
                    {
                        // The threshold is 365 × 50 = 18,250 days. Below it, an unreachable time
                        // source counts as expired, with this message as the reason instead of the
                        // payload's ExpiryMessage.
                        return new Tuple<bool, string>(true, "Could not validate date. Please check your internet connection");
                    }
                }
            }

            var curDateEpoch = DateToEpoch(curDate);
            if (curDateEpoch > payload.ExpiryDate)
            {
                return new Tuple<bool, string>(true, "");
            }

            return new Tuple<bool, string>(false, "");
        }

        /// <summary>
        /// The catch only rethrows, so any failure to get internet time reaches IsPDFExpired
        /// unchanged.
        /// </summary>
        private DateTime GetCurrentDateFromInternet()
        {
            try
            {
                var nistDate = GetNistTime();
                return nistDate.ToLocalTime();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the HTTP Date header from three public web servers in turn and returns the first
        /// value that parses, read as universal time. If every attempt fails, the last exception is
        /// rethrown.
        /// </summary>
        public static DateTime GetNistTime()
        {
            Exception ex = null;
            var urls = new List<string>() {
            "https://www.google.com",
            "https://www.baidu.com",
            "https://bing.com"
            };
            foreach (var url in urls)
            {
                try
                {
                    var myHttpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                    var response = myHttpWebRequest.GetResponse();
                    string todaysDates = response.Headers["date"];
                    // The Date header has a fixed layout with English day and month names, so the
                    // invariant culture is used to parse it under any current culture.
                    return DateTime.ParseExact(todaysDates, "ddd, dd MMM yyyy HH:mm:ss 'GMT'", 
                                               CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal);
                }
                catch (Exception e)
                {
                    ex = e;
                }
            }

            if (ex != null)
            {
                throw ex;
            }

            // Reached only if the list of sites is empty, since any failed attempt sets ex.
            throw new Exception("Unknown date checking error");
        }

        /// <summary>
        /// Decides whether this device may open a device-locked document, using the document
        /// service's count of activations. The device id comes from the caller; interactive calls
        /// without one fall back to the machine fingerprint, while non-interactive calls must
        /// supply one. Errors, including service failures, come back as (false, message).
        /// </summary>
        public Tuple<bool, string> ValidatedDeviceLockedDocument(PayloadModel model, bool Interactive = false, string deviceId = "", string emailAddress = "")
        {
            try
            {
                if (string.IsNullOrEmpty(deviceId) & Interactive)
                {
                    deviceId = FingerPrintController.getRawMachineFingerPrint();
                }
                else
                {
                    if (string.IsNullOrEmpty(deviceId) && !Interactive)
                        return new Tuple<bool, string>(false, "Missing device Id in request");
                }
                // Posted form fields; maxdevices is null when ExtendedProp is missing.
                var getBody = new Dictionary<string, object>() {
                { "deviceid", deviceId},
                    { "documentid", model.Identifier },
                    { "maxdevices", model.ExtendedProp?.MaxDevices },
                    { "emailaddress", emailAddress }
                };
                var head = new Dictionary<string, string>() {
                    { "content-type", "application/x-www-form-urlencoded" }
                };

                var totalActivations = 0;
                bool isAlreadyActivated = false;
                var actResults = MakePostAPICall(url, "document/getvalidationinfo", head, getBody);
                try
                {
                    var res = JsonConvert.DeserializeObject<DocumentValidationResultModel>(actResults);
                    totalActivations = res.TotalActivations;
                    isAlreadyActivated = res.IsAlreadyActivated;
                }
                catch (Exception ex)
                {
                    throw new Exception("Could not validate document\r\n" + ex.Message + "\r\n. Make sure you are connected to the internet");
                }

                //already opened by the device
                if (isAlreadyActivated)
                    return new Tuple<bool, string>(true, "");

                // This is a lifted nullable comparison. Example: with MaxDevices 3, two
                // activations allow one more device and three refuse. A null MaxDevices makes the
                // test false, so the call falls through to the refusal.
                if (totalActivations < model.ExtendedProp?.MaxDevices)
                {
                    if (Interactive)
                    {
                        // Interactive runs ask before registering, since a registration takes up
                        // one of the MaxDevices slots. Declining refuses the open.
                        var res = MessageBox.Show("Opening this document will lock it to this device. Proceed?", "BrideZo", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (res == DialogResult.Yes)
                        {
                            getBody = new Dictionary<string, object>() {
                                { "deviceid", deviceId},
                                { "documentid", model.Identifier },
                                { "maxdevices", model.ExtendedProp?.MaxDevices },
                                { "emailaddress", emailAddress }
                            };
                            // A non-OK reply throws inside MakePostAPICall and ends in the catch
                            // below as a refusal; any OK reply counts as activated.
                            MakePostAPICall(url, "document/activateondevice", head, getBody);
                            return new Tuple<bool, string>(true, "");
                        }
                        else
                        {
                            return new Tuple<bool, string>(false, "User cancelled document registration");
                        }
                    }
                    else
                    {
                        // Non-interactive callers are registered without a prompt.
                        getBody = new Dictionary<string, object>() {
                        { "deviceid", deviceId},
                        { "documentid", model.Identifier },
                         { "maxdevices", model.ExtendedProp?.MaxDevices },
                         { "emailaddress", emailAddress }
                    };
                        MakePostAPICall(url, "document/activateondevice", head, getBody);
                        return new Tuple<bool, string>(true, "");
                    }
                }

                return new Tuple<bool, string>(false, "The document could not be opened because it has already been opened on other device(s). Please contact the author.");
            }
            catch (Exception ex)
            {
                return new Tuple<bool, string>(false, ex.Message);
            }
        }

        /// <summary>
        /// Sends one view record, including the current location JSON, to the document service.
        /// Every failure, including location or network errors, is caught and ignored, so viewing
        /// does not depend on this call succeeding.
        /// </summary>
        public static void LogDocumentViewing(DocumentViewLogModel model)
        {
            try
            {
                var getBody = new Dictionary<string, object>() {
                { "LogId", model.LogId},
                { "DocumentId", model.DocumentId },
                { "EntryDate", model.EntryDate },
                { "ViewBy", model.ViewBy },
                { "GeoLocation", GetLocationJson() },
                { "FileTitle", model.FileTitle }
            };
                var head = new Dictionary<string, string>() {
                { "content-type", "application/x-www-form-urlencoded" }
            };
                MakePostAPICall(url, "document/LogDocumentView", head, getBody);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Posts the body as form parameters and returns the raw response text only for HTTP 200.
        /// Any other status, and any exception, is replaced by one generic exception message, so
        /// callers cannot tell a network failure from a server refusal.
        /// </summary>
        public static string MakePostAPICall(string url, string endpoint, Dictionary<string, string> header = null, Dictionary<string, object> body = null)
        {
            try
            {
                var client = new RestClient(url);
                var request = new RestRequest(endpoint, Method.POST);
                if (header != null)
                {
                    foreach (var item in header)
                    {
                        request.AddHeader(item.Key, item.Value);
                    }
                }

                if (body != null)
                {
                    foreach (var item in body)
                    {
                        request.AddParameter(item.Key, item.Value);
                    }
                }
                IRestResponse response = client.Execute(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var res = response.Content;
                    client = null;
                    request = null;
                    response = null;
                    return res;
                }
                else
                {
                    throw new Exception(response.Content);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not validate document. Please make sure you are connected to the internet");
            }
        }

        /// <summary>
        /// GET counterpart that returns null instead of throwing: an unsuccessful status or any
        /// exception gives null. A header is added only when its key is non-null, so
        /// default(KeyValuePair) or (null, null) sends no header.
        /// </summary>
        public static string MakeGetAPICall(string url, string endpoint, KeyValuePair<string, string> header, Dictionary<string, object> body = null)
        {
            try
            {
                var client = new RestClient(url);
                var request = new RestRequest(endpoint, Method.GET);
                if (header.Key != null)
                    request.AddHeader(header.Key, header.Value);

                if (body != null)
                {
                    foreach (var item in body)
                    {
                        request.AddParameter(item.Key, item.Value);
                    }
                }

                var response = client.Execute(request);
                if (!response.IsSuccessful)
                    return null;

                var res = response.Content;

                client = null;
                request = null;
                response = null;
                return res;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Joins fileName to folder and throws unless the fully resolved result lies inside folder,
        /// comparing without regard to case. The trailing separator on the base stops a sibling
        /// such as C:\out2 from passing as inside C:\out. Example: folder C:\out with ..\a.pdf
        /// resolves to C:\a.pdf and throws, while a.pdf resolves to C:\out\a.pdf and is returned.
        /// </summary>
        private static string CombineWithinFolder(string folder, string fileName)
        {
            var combined = Path.Combine(folder, fileName);
            var basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(combined);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new Exception("Invalid file name in PDFe file");
            return combined;
        }

        /// <summary>
        /// Milliseconds since the Unix epoch, taken after converting date to universal time.
        /// Example: one day past the epoch in UTC gives 86,400,000. Payload ExpiryDate values use
        /// this scale.
        /// </summary>
        public static double DateToEpoch(DateTime date)
        {
            DateTime Jan1st1970 = new DateTime(1970, 1, 1);
            return date.ToUniversalTime().Subtract(Jan1st1970).TotalMilliseconds;
        }

        /// <summary>
        /// Adds the millisecond count to the epoch; IsPDFExpired uses it only to measure how far
        /// away ExpiryDate is.
        /// </summary>
        public static DateTime EpochToDate(double epochDate)
        {
            DateTime Jan1st1970 = new DateTime(1970, 1, 1);
            return Jan1st1970.AddMilliseconds(epochDate).ToUniversalTime();
        }

        #endregion Private Helpers
    }
}
