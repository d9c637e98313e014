// Stand-in for the three servers the plug-in calls, none of which can be reached here: the
// organization's portal (translate.mt-portal.example), Baidu's general translation API
// (api.fanyi.baidu.com) and Tencent Cloud's machine translation API (tmt.tencentcloudapi.com).
// The plug-in's plain-http requests reach it through an http proxy setting; it answers each by the
// request's host. The portal is the plug-in's licence server and never grants activation.
// No package translates text, so a "translation" is the target code in brackets before the text.
// Usage: mono StandInServices.exe PORT ORGANIZATION[,ORGANIZATION...] BAIDU_APPID:KEY TENCENT_SECRETID:SECRETKEY
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

public class StandInServices
{
    private static readonly JavaScriptSerializer serializer = new JavaScriptSerializer();
    private readonly string[] organizations, baidu, tencent;

    public static void Main(string[] args)
    {
        Start(int.Parse(args[0]), args[1].Split(','), args[2], args[3]);
        Console.WriteLine("Stand-in services listening on port " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Serves on the port until the returned listener is stopped.</summary>
    public static HttpListener Start(int port, string[] organizations, string baiduAppIdAndKey, string tencentSecretIdAndKey)
    {
        var services = new StandInServices(organizations, baiduAppIdAndKey.Split(':'), tencentSecretIdAndKey.Split(':'));
        var listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try { services.handle(listener.GetContext()); }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException) { }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    private StandInServices(string[] organizations, string[] baidu, string[] tencent)
    {
        this.organizations = organizations;
        this.baidu = baidu;
        this.tencent = tencent;
    }

    private void handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        int status = 200;
        string answer;
        switch (request.Url.Host)
        {
            case "translate.mt-portal.example": answer = portal(request, body, ref status); break;
            case "api.fanyi.baidu.com": answer = baiduApi(body); break;
            case "tmt.tencentcloudapi.com": answer = tencentApi(request, body); break;
            default: status = 404; answer = "No such host: " + request.Url.Host; break;
        }
        byte[] data = Encoding.UTF8.GetBytes(answer);
        context.Response.StatusCode = status;
        context.Response.ContentType = answer.StartsWith("{") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
    }

    private static string translate(object text, object target)
    {
        return "[" + target + "] " + text;
    }

    // GET /<organization>/Index: the organization's page, or with the login query its Auth_Return
    // answer; POST /<organization>/Translate: the batch translation.
    private string portal(HttpListenerRequest request, string body, ref int status)
    {
        string[] path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/').Split('/');
        if (path.Length != 2 || !organizations.Contains(path[0]))
        {
            status = 404;
            return "Organization not found";
        }
        if (path[1] == "Index" && request.QueryString["username"] != null)
            return serializer.Serialize(new Dictionary<string, string> { { "Activation", "N" } });
        if (path[1] == "Index")
            return "Organization " + path[0];
        if (path[1] == "Translate" && request.HttpMethod == "POST")
        {
            var query = (Dictionary<string, object>)serializer.DeserializeObject(body);
            var texts = ((IEnumerable)query["QueryTexts"]).Cast<object>();
            return serializer.Serialize(new Dictionary<string, object> { { "data", texts.Select(t => translate(t, query["target"])).ToArray() } });
        }
        status = 404;
        return "No such page";
    }

    private string baiduApi(string body)
    {
        var form = HttpUtility.ParseQueryString(body);
        string q = form["q"] ?? "";
        if (form["appid"] != baidu[0])
            return baiduError("52003", "UNAUTHORIZED USER");
        if (form["sign"] != hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(baidu[0] + q + form["salt"] + baidu[1]))))
            return baiduError("54001", "Invalid Sign");
        var results = q.Split('\n').Select(line => new Dictionary<string, string> { { "src", line }, { "dst", translate(line, form["to"]) } });
        return serializer.Serialize(new Dictionary<string, object> { { "from", form["from"] }, { "to", form["to"] }, { "trans_result", results.ToArray() } });
    }

    private static string baiduError(string code, string message)
    {
        return serializer.Serialize(new Dictionary<string, string> { { "error_code", code }, { "error_msg", message } });
    }

    private string tencentApi(HttpListenerRequest request, string body)
    {
        Match auth = Regex.Match(request.Headers["Authorization"] ?? "",
            "^TC3-HMAC-SHA256 Credential=([^/]*)/([0-9-]{10})/tmt/tc3_request, SignedHeaders=content-type;host, Signature=([0-9a-f]{64})$");
        if (!auth.Success || auth.Groups[1].Value != tencent[0])
            return tencentAnswer("Error", new Dictionary<string, string> { { "Code", "AuthFailure.SecretIdNotFound" }, { "Message", "The SecretId is not found." } });
        // Tencent Cloud rejects a request whose X-TC-Timestamp is too far from its own clock; this
        // one checks no time, so an old or future timestamp passes as long as the signature fits.
        string date = auth.Groups[2].Value, timestamp = request.Headers["X-TC-Timestamp"];
        string canonical = "POST\n/\n\ncontent-type:" + request.ContentType + "\nhost:" + request.Headers["Host"]
            + "\n\ncontent-type;host\n" + hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(body)));
        string toSign = "TC3-HMAC-SHA256\n" + timestamp + "\n" + date + "/tmt/tc3_request\n" + hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonical)));
        byte[] key = Encoding.UTF8.GetBytes("TC3" + tencent[1]);
        foreach (string part in new[] { date, "tmt", "tc3_request", toSign })
            key = new HMACSHA256(key).ComputeHash(Encoding.UTF8.GetBytes(part));
        if (hex(key) != auth.Groups[3].Value)
            return tencentAnswer("Error", new Dictionary<string, string> { { "Code", "AuthFailure.SignatureFailure" }, { "Message", "The provided credentials could not be validated." } });
        if (request.Headers["X-TC-Action"] != "TextTranslateBatch" || request.Headers["X-TC-Version"] != "2018-03-21")
            return tencentAnswer("Error", new Dictionary<string, string> { { "Code", "InvalidAction" }, { "Message", "The action or version is not supported." } });
        var query = (Dictionary<string, object>)serializer.DeserializeObject(body);
        var texts = ((IEnumerable)query["SourceTextList"]).Cast<object>();
        return tencentAnswer("TargetTextList", texts.Select(t => translate(t, query["Target"])).ToArray(), query["Source"], query["Target"]);
    }

    private static string tencentAnswer(string name, object value, object source = null, object target = null)
    {
        var response = new Dictionary<string, object> { { name, value }, { "RequestId", Guid.NewGuid().ToString() } };
        if (target != null)
        {
            response["Source"] = source;
            response["Target"] = target;
        }
        return serializer.Serialize(new Dictionary<string, object> { { "Response", response } });
    }

    private static string hex(byte[] bytes)
    {
        return string.Concat(bytes.Select(b => b.ToString("x2")));
    }
}
