/*
 * Maps host language codes to engine codes through a JSON mapping file, probes a URL, and sends
 * batches of source texts to one of three translation services. Each mt_ method runs on a
 * thread-pool task, builds its service's request, posts it through send, and writes the
 * translations into column [2] of the rows it was given, returning that same list. An error that a
 * service reports in its JSON body and an HTTP error status both end the task with an exception.
 * All methods share the one JavaScriptSerializer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using SelvoVo;

namespace DemoMTPlugin
{
    /// <summary>
    /// The engine names the options dialog stores (its cbEngine items).
    /// </summary>
    public static class EngineName
    {
        public const string Baidu = "BAIDU(NMT)";
        public const string Tencent = "TENCENT(NMT)";
        /// <summary>
        /// Served through the organization's portal, which needs no keys.
        /// </summary>
        public const string Aloe = "WATSON(SMT)";
    }

    public static class Common
    {
        /// <summary>
        /// The executing assembly's version number as text.
        /// </summary>
        public static readonly string productversion = typeof(Common).Assembly.GetName().Version.ToString();

        /// <summary>
        /// The engine names in the options dialog's order.
        /// </summary>
        public static readonly List<string> enginelist = new List<string> { EngineName.Baidu, EngineName.Tencent, EngineName.Aloe };

        private static readonly JavaScriptSerializer serializer = new JavaScriptSerializer();

        /// <summary>
        /// Cuts the list into consecutive chunks of size items, and only the last may be shorter: 5
        /// items with size 2 give chunks of 2, 2 and 1, and an empty list gives no chunks. GetRange
        /// copies only references, so for a list of rows each chunk holds the same row lists, and
        /// filling a chunk's rows fills the original rows.
        /// </summary>
        public static List<List<T>> splitList<T>(List<T> list, int size)
        {
            List<List<T>> chunks = new List<List<T>>();
            for (int i = 0; i < list.Count; i += size)
                chunks.Add(list.GetRange(i, Math.Min(size, list.Count - i)));
            return chunks;
        }

        public static string stripTags(string text)
        {
            // Removes everything from a "<" to the next ">", so "a <b>x</b>" becomes "a x"; a "<"
            // with no later ">" is kept.
            return Regex.Replace(text, "<[^>]*>", "");
        }

        /// <summary>
        /// The engine's own codes for the two host language codes, or an empty list when the
        /// engine or either code is not in the mapping file.
        /// </summary>
        public static List<string> getMTLanguageCode(string path, string engine, string srcLangCode, string trgLangCode)
        {
            // The file is read and parsed again on every call, and the first Data entry whose
            // Engine equals engine is used; a missing or malformed file throws here.
            Json_Data entry = serializer.Deserialize<Parse_Json>(File.ReadAllText(path)).Data.FirstOrDefault(d => d.Engine == engine);
            Json_Setting[] settings = entry == null ? new Json_Setting[0] : entry.Setting;
            Json_Setting src = settings.FirstOrDefault(s => s.MemoQ_Language_Code == srcLangCode);
            Json_Setting trg = settings.FirstOrDefault(s => s.MemoQ_Language_Code == trgLangCode);
            // The list holds the source code first and the target code second.
            return src == null || trg == null ? new List<string>() : new List<string> { src.Language_Code, trg.Language_Code };
        }

        /// <summary>
        /// Sends a GET with a 10-second timeout and answers true only for status 200; GetResponse
        /// throws for error statuses, so those, timeouts and unreachable hosts all give false.
        /// </summary>
        public static bool checkUrlVisit(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 10000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Each mt_ call takes rows of [0] index, [1] source text, [2] empty and hands them back
        /// with [2] holding the translation of [1].
        /// </summary>
        public static Task<List<List<string>>> mt_Aloe(List<List<string>> rows, string srcLangCode, string trgLangCode, string organization)
        {
            return Task.Run(() =>
            {
                // All texts go out in one request, and the answer's data array is matched to the
                // rows by position in fill.
                Google_MT_Data request = new Google_MT_Data { QueryTexts = rows.Select(r => r[1]).ToArray(), source = srcLangCode, target = trgLangCode, organization = organization, engine = EngineName.Aloe };
                string answer = send("http://translate.mt-portal.example/" + organization + "/Translate", "application/json", serializer.Serialize(request), null);
                return fill(rows, serializer.Deserialize<MT_Return>(answer).data);
            });
        }

        public static Task<List<List<string>>> mt_Baidu(List<List<string>> rows, string srcLangCode, string trgLangCode, string appId, string secretKey)
        {
            return Task.Run(() =>
            {
                // The rows travel as one newline-joined q, because the service answers with one
                // trans_result per line.
                string q = string.Join("\n", rows.Select(r => r[1]));
                // The salt is a five-digit number from 10000 to 99999.
                string salt = new Random().Next(10000, 100000).ToString();
                string sign;
                using (MD5 md5 = MD5.Create())
                    sign = hex(md5.ComputeHash(Encoding.UTF8.GetBytes(appId + q + salt + secretKey)));
                string body = "q=" + Uri.EscapeDataString(q) + "&from=" + srcLangCode + "&to=" + trgLangCode
                    + "&appid=" + Uri.EscapeDataString(appId) + "&salt=" + salt + "&sign=" + sign;
                string text = send("http://api.fanyi.baidu.com/api/trans/vip/translate", "application/x-www-form-urlencoded", body, null);
                var answer = (Dictionary<string, object>)serializer.DeserializeObject(text);
                // An error answer carries error_code instead of trans_result, so it is caught
                // before the typed parse.
                if (answer.ContainsKey("error_code"))
                    throw new Exception(answer["error_code"] + " " + answer["error_msg"]);
                // One trans_result per line of q: a text of several lines takes its lines back.
                List<string> lines = serializer.Deserialize<Baidu_MT_Return>(text).trans_result.Select(t => t.dst).ToList();
                int next = 0;
                foreach (List<string> row in rows)
                {
                    // A row takes back as many results as it has lines: rows "a" and "b\nc" make q
                    // "a\nb\nc" and three results; the first row takes one and the second takes
                    // the next two joined by "\n".
                    int count = row[1].Split('\n').Length;
                    row[2] = string.Join("\n", lines.Skip(next).Take(count));
                    next += count;
                }
                return rows;
            });
        }

        /// <summary>
        /// The request is signed with TC3-HMAC-SHA256, which names the account by secretId; the
        /// request has no field for the AppId (ProjectId is a project number), so appId is unused.
        /// </summary>
        public static Task<List<List<string>>> mt_Tencent(List<List<string>> rows, string srcLangCode, string trgLangCode, string appId, string secretId, string secretKey)
        {
            return Task.Run(() =>
            {
                const string host = "tmt.tencentcloudapi.com", contentType = "application/json; charset=utf-8";
                // The signature covers the hash of exactly these bytes, so the body must be sent
                // just as it is serialized here.
                string body = serializer.Serialize(new Tencent_MT_Multiple { SourceTextList = rows.Select(r => r[1]).ToArray(), Source = srcLangCode, Target = trgLangCode });
                long timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // The date is the UTC day of the same timestamp rather than a second clock
                // reading, so the scope, the key and X-TC-Timestamp always agree, even across
                // midnight.
                string date = DateTimeOffset.FromUnixTimeSeconds(timestamp).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                string scope = date + "/tmt/tc3_request";
                // The canonical request: method, path "/", an empty query, the two signed headers
                // in lowercase, their names, then the body's SHA-256 hex.
                string canonical = "POST\n/\n\ncontent-type:" + contentType + "\nhost:" + host + "\n\ncontent-type;host\n" + hex(sha256(body));
                string toSign = "TC3-HMAC-SHA256\n" + timestamp + "\n" + scope + "\n" + hex(sha256(canonical));
                // The signing key is chained HMAC-SHA256: the date under "TC3" plus secretKey,
                // then "tmt", then "tc3_request"; the signature is that key's HMAC of toSign.
                byte[] key = hmac(hmac(hmac(Encoding.UTF8.GetBytes("TC3" + secretKey), date), "tmt"), "tc3_request");
                var headers = new Dictionary<string, string>
                {
                    { "Authorization", "TC3-HMAC-SHA256 Credential=" + secretId + "/" + scope + ", SignedHeaders=content-type;host, Signature=" + hex(hmac(key, toSign)) },
                    { "X-TC-Action", "TextTranslateBatch" },
                    { "X-TC-Version", "2018-03-21" },
                    { "X-TC-Timestamp", timestamp.ToString(CultureInfo.InvariantCulture) },
                    { "X-TC-Region", "ap-beijing" }
                };
                string text = send("http://" + host + "/", contentType, body, headers);
                // Tencent's answer nests everything under Response, and an Error object there
                // means the call failed.
                var response = (Dictionary<string, object>)((Dictionary<string, object>)serializer.DeserializeObject(text))["Response"];
                if (response.ContainsKey("Error"))
                {
                    var error = (Dictionary<string, object>)response["Error"];
                    throw new Exception(error["Code"] + " " + error["Message"]);
                }
                return fill(rows, serializer.Deserialize<MT_Return_Multiple>(text).Response.TargetTextList);
            });
        }

        /// <summary>
        /// Matches by position: translations needs at least as many items as rows, or an index
        /// exception is thrown; extra items are ignored.
        /// </summary>
        private static List<List<string>> fill(List<List<string>> rows, string[] translations)
        {
            for (int i = 0; i < rows.Count; i++)
                rows[i][2] = translations[i];
            return rows;
        }

        /// <summary>
        /// POSTs the body; an error status becomes an exception carrying the answer's text.
        /// </summary>
        private static string send(string url, string contentType, string body, Dictionary<string, string> headers)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = contentType;
            request.Timeout = 30000;
            if (headers != null)
                foreach (var header in headers)
                    request.Headers[header.Key] = header.Value;
            byte[] data = Encoding.UTF8.GetBytes(body);
            using (Stream stream = request.GetRequestStream())
                stream.Write(data, 0, data.Length);
            // The 30-second timeout covers connecting and waiting for the answer. Only a
            // WebException that carries a response becomes an exception holding the server's text;
            // a timeout or a connection failure passes on as the WebException itself.
            try
            {
                using (WebResponse response = request.GetResponse())
                    return read(response);
            }
            catch (WebException ex) when (ex.Response != null)
            {
                throw new Exception(read(ex.Response));
            }
        }

        private static string read(WebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Two lowercase hex digits per byte: {0x0A, 0xFF} gives "0aff".
        /// </summary>
        private static string hex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the text.
        /// </summary>
        private static byte[] sha256(string text)
        {
            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// The key is used as raw bytes and the text is taken as UTF-8.
        /// </summary>
        private static byte[] hmac(byte[] key, string text)
        {
            using (HMACSHA256 mac = new HMACSHA256(key))
                return mac.ComputeHash(Encoding.UTF8.GetBytes(text));
        }
    }
}
