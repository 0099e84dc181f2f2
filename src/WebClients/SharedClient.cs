/*
 * Wraps every call the app makes to the web API at StaticUtilities.StaticWebApiUrl, using one
 * shared static HttpClient. Each method builds an HttpRequestMessage, adds the X-PublicKey,
 * X-Timestamp and X-Signature headers from GetHeaders, sends the request, and turns the body into
 * a model. No method checks the HTTP status code; only the body is read. The three card methods
 * wrap the serialized request in an EncryptedObject and decrypt a quoted response through
 * StaticUtilities, and they let encryption and send failures reach the caller. All the other
 * methods send and read plain JSON and swallow every exception, returning a default value instead.
 */
using Android.App;
using Android.Runtime;
using Android.Widget;
using Android.OS;
using zalraLin.Models;
using System.Net.Http;
using Newtonsoft.Json;
using zalraLin.AppCode;
using System.Collections.Generic;
using System.Text;
using zalraLin.SqLiteRepositories;
using zalraLin.SqLiteEntities;
using System;
using System.Net.Http.Headers;

namespace zalraLin.WebClients
{
    public static class SharedClient
    {
        /// <summary>
        /// One HttpClient serves every call, so its default headers are shared too. That is why
        /// SetDefaultHeaders rewrites Accept before each request.
        /// </summary>
        private static HttpClient client = new HttpClient();
        private static readonly string _baseUrl = StaticUtilities.StaticWebApiUrl;
        private static readonly string _publicKey = "YOUR_PUBLIC_KEY";

        private static void SetDefaultHeaders()
        {
            // Clearing first keeps exactly one application/json entry in Accept; without it, each
            // call would add another copy to the shared client.
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Runs once per request and returns the three per-request headers. The signature is
        /// StaticUtilities.Encrypt applied to the same timestamp string, so the two headers only
        /// match when built in the same call.
        /// </summary>
        private static Dictionary<string, string> GetHeaders()
        {
            SetDefaultHeaders();
            // Uses local time, not UTC, to whole seconds.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string signature = StaticUtilities.Encrypt(timestamp);

            var headers = new Dictionary<string, string>();
            headers.Add("X-PublicKey", _publicKey ?? "");
            headers.Add("X-Timestamp", timestamp ?? "");
            headers.Add("X-Signature", signature ?? "");

            return headers;
        }

        /// <summary>
        /// Posts the card request encrypted and returns the decrypted ValidateCardResponse. If the
        /// body is empty or the literal null, it returns the default object with CardID "0". If
        /// unwrapping, decrypting or parsing fails, it returns null. Exceptions from Encrypt or
        /// SendAsync are not caught.
        /// </summary>
        public async static System.Threading.Tasks.Task<ValidateCardResponse> ValidatePostGresCredentials(ValidateCardRequest pRequest)
        {
            ValidateCardResponse results = new ValidateCardResponse() { CardID = "0", CardNumber = "", CurrentPoints = "" };
            string jsonWrapper = JsonConvert.SerializeObject(pRequest);
            // The body is the JSON of an EncryptedObject whose RequestObject holds the encrypted
            // JSON of pRequest, so the request is serialized twice.
            EncryptedObject encryptedObject = new EncryptedObject()
            {
                RequestObject = StaticUtilities.Encrypt(jsonWrapper)
            };

            string encryptedJson = JsonConvert.SerializeObject(encryptedObject);

            using (StringContent stringContent = new StringContent(encryptedJson, Encoding.UTF8, "application/json"))
            {
                // The URL is _baseUrl with a fixed path appended directly, so StaticWebApiUrl must
                // end with a slash.
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "MobileApp/ValidateCardMemberUserRizurBunker");

                foreach (var header in GetHeaders())
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }

                requestMessage.Content = stringContent;

                // ConfigureAwait(false) lets the rest of the method run on a thread-pool thread
                // rather than the caller's context; nothing after this touches the UI.
                var response = await client.SendAsync(requestMessage).ConfigureAwait(false);
                string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // The status code is ignored; any non-empty body other than null goes on to
                // decryption.
                if (!string.IsNullOrEmpty(content) && content != "null")
                {
                    try
                    {
                        // These two lines drop the first and last characters, such as the quotes
                        // around a JSON string. For example, "abc" (length 5) becomes abc" and
                        // then abc. A one-character body makes the second Substring throw, which
                        // lands in the catch and returns null.
                        content = content.Substring(1);
                        content = content.Substring(0, content.Length - 1);

                        string decryptedContent = StaticUtilities.Decrypt(content);
                        results = JsonConvert.DeserializeObject<ValidateCardResponse>(decryptedContent);
                    }
                    catch
                    {
                        results = null;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Does the same encrypted round trip as ValidatePostGresCredentials, against
        /// GetCardPointsRizurBunker, with the same default, null and exception rules. When
        /// CurrentPoints is anything but "-1", CardNumber is copied from pRequest onto the result;
        /// when it is "-1", the server's CardNumber is kept.
        /// </summary>
        public async static System.Threading.Tasks.Task<ValidateCardResponse> GetCardPointsRizurBunker(ValidateCardResponse pRequest)
        {
            ValidateCardResponse results = new ValidateCardResponse() { CardID = "0", CardNumber = "", CurrentPoints = "" };
            string jsonWrapper = JsonConvert.SerializeObject(pRequest);
            EncryptedObject encryptedObject = new EncryptedObject()
            {
                RequestObject = StaticUtilities.Encrypt(jsonWrapper)
            };

            string encryptedJson = JsonConvert.SerializeObject(encryptedObject);

            using (StringContent stringContent = new StringContent(encryptedJson, Encoding.UTF8, "application/json"))
            {
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "MobileApp/GetCardPointsRizurBunker");

                foreach (var header in GetHeaders())
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }

                requestMessage.Content = stringContent;

                var response = await client.SendAsync(requestMessage).ConfigureAwait(false);
                string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(content) && content != "null")
                {
                    try
                    {
                        content = content.Substring(1);
                        content = content.Substring(0, content.Length - 1);

                        string decryptedContent = StaticUtilities.Decrypt(content);
                        results = JsonConvert.DeserializeObject<ValidateCardResponse>(decryptedContent);
                        // If the body decrypts to JSON null, results is null here and reading
                        // CurrentPoints throws, so the method returns null.
                        if (results.CurrentPoints != "-1")
                        {
                            results.CardNumber = pRequest.CardNumber;
                        }
                    }
                    catch
                    {
                        results = null;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Uses the same encrypted round trip as the two methods above, but results starts as null.
        /// An empty or null body and a decode failure therefore all return null rather than a
        /// default object.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<CardClub>> SelectCardMemberClubsRizurBunker(ValidateCardResponse pRequest)
        {
            List<CardClub> results = null;
            string jsonWrapper = JsonConvert.SerializeObject(pRequest);
            EncryptedObject encryptedObject = new EncryptedObject()
            {
                RequestObject = StaticUtilities.Encrypt(jsonWrapper)
            };

            string encryptedJson = JsonConvert.SerializeObject(encryptedObject);

            using (StringContent stringContent = new StringContent(encryptedJson, Encoding.UTF8, "application/json"))
            {
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "MobileApp/SelectCardMemberClubsRizurBunker");

                foreach (var header in GetHeaders())
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }

                requestMessage.Content = stringContent;

                var response = await client.SendAsync(requestMessage).ConfigureAwait(false);
                string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(content) && content != "null")
                {
                    try
                    {
                        content = content.Substring(1);
                        content = content.Substring(0, content.Length - 1);

                        string decryptedContent = StaticUtilities.Decrypt(content);
                        results = JsonConvert.DeserializeObject<List<CardClub>>(decryptedContent);
                    }
                    catch
                    {
                        results = null;
                    }
                }
            }
            return results;
        }


        /// <summary>
        /// Plain JSON from here on: the request is serialized as is, and the response is parsed
        /// directly with no encryption or quote stripping.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<Promotion>> GetDeals(PromotionRequest promotionRequest)
        {
            // Stays null on any failure, including a send error.
            List<Promotion> results = null;

            try
            {
                string json = JsonConvert.SerializeObject(promotionRequest);

                using (StringContent stringContent = new StringContent(json, Encoding.UTF8, "application/json"))
                {
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "MobileApp/GetDealsByCompanyId");

                    foreach (var header in GetHeaders())
                    {
                        requestMessage.Headers.Add(header.Key, header.Value);
                    }

                    requestMessage.Content = stringContent;

                    // There is no ConfigureAwait here, so the continuation resumes on the caller's
                    // synchronization context, unlike in the card methods.
                    HttpResponseMessage response = await client.SendAsync(requestMessage);

                    string Message = await response.Content.ReadAsStringAsync();

                    // A body that is not a JSON array of promotions throws here, and the method
                    // returns null.
                    results = JsonConvert.DeserializeObject<List<Promotion>>(Message);
                }
            }
            catch { }

            return results;
        }

        /// <summary>
        /// Returns no result: the response is never read and every exception is swallowed, so a
        /// failed update is not visible to the caller.
        /// </summary>
        public async static System.Threading.Tasks.Task UpdatePromotionUsage(PromotionUsage promotionUsageModel)
        {
            try
            {
                string json = JsonConvert.SerializeObject(promotionUsageModel);

                using (StringContent stringContent = new StringContent(json, Encoding.UTF8, "application/json"))
                {
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "MobileApp/UpdatePromotionUsage");

                    foreach (var header in GetHeaders())
                    {
                        requestMessage.Headers.Add(header.Key, header.Value);
                    }

                    requestMessage.Content = stringContent;

                    HttpResponseMessage response = await client.SendAsync(requestMessage);
                }
            }
            catch { }
        }

       /// <summary>
       /// Returns the single Promotion the server sends, or null on any failure or when the body is
       /// JSON null.
       /// </summary>
       public async static System.Threading.Tasks.Task<Promotion> SelectPromotionMessageInfo(PromotionRequest promotionRequest)
        {
            Promotion results = null;

            try
            {
                string json = JsonConvert.SerializeObject(promotionRequest);

                using (StringContent stringContent = new StringContent(json, Encoding.UTF8, "application/json"))
                {
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "MobileApp/SelectPromotionForMessageDetailByXID");

                    foreach (var header in GetHeaders())
                    {
                        requestMessage.Headers.Add(header.Key, header.Value);
                    }

                    requestMessage.Content = stringContent;

                    HttpResponseMessage response = await client.SendAsync(requestMessage);

                    string Message = await response.Content.ReadAsStringAsync();

                    results = JsonConvert.DeserializeObject<Promotion>(Message);
                }
            }
            catch { }

            return results;
        }

        /// <summary>
        /// Returns the integer the server writes as the body, parsed with Convert.ToInt32, so a
        /// body of 42 gives 42. It also returns 0 when the body is not a plain integer or the call
        /// throws, so 0 covers errors as well.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> UpSertTableDevices(Device deviceModel)
        {
            int results = 0;

            try
            {
                string json = JsonConvert.SerializeObject(deviceModel);

                using (StringContent stringContent = new StringContent(json, Encoding.UTF8, "application/json"))
                {
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "MobileApp/UpdateTableDevices");

                    foreach (var header in GetHeaders())
                    {
                        requestMessage.Headers.Add(header.Key, header.Value);
                    }

                    requestMessage.Content = stringContent;

                    HttpResponseMessage response = await client.SendAsync(requestMessage);

                    string Message = await response.Content.ReadAsStringAsync();

                    results = Convert.ToInt32(Message);
                }
            }
            catch { }

            return results;
        }
        /// <summary>
        /// Sends the email model and ignores the response; any exception is swallowed.
        /// </summary>
        public async static System.Threading.Tasks.Task InsertEmail(Email emailModel)
        {
            try
            {
                string json = JsonConvert.SerializeObject(emailModel);

                using (StringContent stringContent = new StringContent(json, Encoding.UTF8, "application/json"))
                {
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "MobileApp/InsertEmail");

                    foreach (var header in GetHeaders())
                    {
                        requestMessage.Headers.Add(header.Key, header.Value);
                    }

                    requestMessage.Content = stringContent;

                    HttpResponseMessage response = await client.SendAsync(requestMessage);
                }
            }
            catch { }
        }

        /// <summary>
        /// Follows the same pattern as InsertEmail: posts the user info and ignores both the reply
        /// and any error.
        /// </summary>
        public async static System.Threading.Tasks.Task UpdateTableDevicesUserInfo(DeviceUserInfoModel deviceUserInfoModel)
        {
            try
            {
                string json = JsonConvert.SerializeObject(deviceUserInfoModel);

                using (StringContent stringContent = new StringContent(json, Encoding.UTF8, "application/json"))
                {
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "MobileApp/UpdateTableDevicesUserInfo");

                    foreach (var header in GetHeaders())
                    {
                        requestMessage.Headers.Add(header.Key, header.Value);
                    }

                    requestMessage.Content = stringContent;

                    HttpResponseMessage response = await client.SendAsync(requestMessage);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns null on failure; an empty list only comes from a body of [].
        /// </summary>
        public async static System.Threading.Tasks.Task<List<MessageModel>> SelectMessages(MessagesRequest requestModel)
        {
            List<MessageModel> results = null;

            try
            {
                string json = JsonConvert.SerializeObject(requestModel);

                using (StringContent stringContent = new StringContent(json, Encoding.UTF8, "application/json"))
                {
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "MobileApp/SelectMessagesByCompanyXIDDeviceId");

                    foreach (var header in GetHeaders())
                    {
                        requestMessage.Headers.Add(header.Key, header.Value);
                    }

                    requestMessage.Content = stringContent;

                    HttpResponseMessage response = await client.SendAsync(requestMessage);

                    string Message = await response.Content.ReadAsStringAsync();

                    results = JsonConvert.DeserializeObject<List<MessageModel>>(Message);
                }
            }
            catch { }

            return results;
        }

        /// <summary>
        /// Sends a GET with the id in the path and returns the server's integer, or -1 when the
        /// call or parsing fails. A null tgtXID throws at Trim and also yields -1.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> UpdateMessageAsViewed(string tgtXID)
        {
            int results = -1;

            try
            {
                // The trimmed id is appended to the URL unescaped; for example, " abc " becomes
                // .../UpdateMessageAsViewed/abc.
                var requestMessage = new HttpRequestMessage(HttpMethod.Get, _baseUrl + "MobileApp/UpdateMessageAsViewed/" + tgtXID.Trim());

                foreach (var header in GetHeaders())
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }

                var response = await client.SendAsync(requestMessage).ConfigureAwait(false);
                string Message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // A body of null cannot become an int, so this throws and the method returns -1.
                results = JsonConvert.DeserializeObject<int>(Message);
            }
            catch { }

            return results;
        }

        /// <summary>
        /// Has the same contract as UpdateMessageAsViewed, against DeleteMessage: the server's
        /// integer on success, -1 on any failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> DeleteMessage(string tgtXID)
        {
            int results = -1;

            try
            {
                var requestMessage = new HttpRequestMessage(HttpMethod.Get, _baseUrl + "MobileApp/DeleteMessage/" + tgtXID.Trim());

                foreach (var header in GetHeaders())
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }

                var response = await client.SendAsync(requestMessage).ConfigureAwait(false);
                string Message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                results = JsonConvert.DeserializeObject<int>(Message);
            }
            catch { }

            return results;
        }

        /// <summary>
        /// Takes the company id from StaticUtilities rather than a parameter, so every call fetches
        /// the same company's locations. Returns null on failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<List<Location>> GetLocations()
        {
            List<Location> results = null;

            try
            {
                string companyId = StaticUtilities.StaticCompanyIdString;

                var requestMessage = new HttpRequestMessage(HttpMethod.Get, _baseUrl + "MobileApp/GetLocationsAndAmenitiesCompanyId/" + companyId.Trim());

                foreach (var header in GetHeaders())
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }

                var response = await client.SendAsync(requestMessage).ConfigureAwait(false);
                string Message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                results = JsonConvert.DeserializeObject<List<Location>>(Message);

            }
            catch { }

            return results;
        }

        /// <summary>
        /// Uses the same GET pattern as GetLocations and returns the company record, or null on
        /// failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<CompanyNew> GetCompanyData()
        {
            CompanyNew results = null;
            try
            {
                string companyId = StaticUtilities.StaticCompanyIdString;

                var requestMessage = new HttpRequestMessage(HttpMethod.Get, _baseUrl + "MobileApp/GetCompanyDataByXIDNew/" + companyId.Trim());

                foreach (var header in GetHeaders())
                {
                    requestMessage.Headers.Add(header.Key, header.Value);
                }

                var response = await client.SendAsync(requestMessage).ConfigureAwait(false);
                string Message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                results = JsonConvert.DeserializeObject<CompanyNew>(Message);

            }
            catch { }

            return results;
        }

        /// <summary>
        /// Posts to UpdateTableCouponUsage and, like UpSertTableDevices, returns the body as an
        /// integer, with 0 for a non-numeric body or any failure.
        /// </summary>
        public async static System.Threading.Tasks.Task<int> InsertTblCouponUsage(CouponUsage couponUsage)
        {
            int results = 0;
            try
            {
                string json = JsonConvert.SerializeObject(couponUsage);

                using (StringContent stringContent = new StringContent(json, Encoding.UTF8, "application/json"))
                {
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "MobileApp/UpdateTableCouponUsage");

                    foreach (var header in GetHeaders())
                    {
                        requestMessage.Headers.Add(header.Key, header.Value);
                    }

                    requestMessage.Content = stringContent;

                    HttpResponseMessage response = await client.SendAsync(requestMessage);

                    string Message = await response.Content.ReadAsStringAsync();
                    results = Convert.ToInt32(Message);
                }
            }
            catch { }

            return results;
        }
    }
}
