// Stand-in for java.net (URL, URLConnection, URLEncoder) of the Android host, over HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        internal static readonly HttpClient Http = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = Trusted });
        readonly Uri uri;
        public URL(string spec) { uri = new Uri(spec); }
        public URLConnection OpenConnection() => new URLConnection(uri);
        public Stream OpenStream() => URLConnection.Get(uri).Content.ReadAsStream();
        public override string ToString() => uri.ToString();

        // As a device with user-installed certificates: besides the system's, it trusts those in
        // the data folder's cacerts (PEM files).
        static bool Trusted(HttpRequestMessage request, X509Certificate2 certificate, X509Chain systemChain, SslPolicyErrors errors)
        {
            var dir = Path.Combine(Android.App.DeviceHost.DataFolder, "cacerts");
            if (errors != SslPolicyErrors.RemoteCertificateChainErrors || !Directory.Exists(dir)) return errors == SslPolicyErrors.None;
            using var chain = new X509Chain();
            chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            foreach (var f in Directory.GetFiles(dir)) chain.ChainPolicy.CustomTrustStore.Add(X509Certificate2.CreateFromPem(File.ReadAllText(f)));
            return chain.Build(certificate);
        }
    }

    public class URLConnection : Java.Lang.Object
    {
        readonly Uri uri;
        HttpResponseMessage response;
        internal URLConnection(Uri uri) { this.uri = uri; }

        internal static HttpResponseMessage Get(Uri uri)
        {
            var r = URL.Http.Send(new HttpRequestMessage(HttpMethod.Get, uri), HttpCompletionOption.ResponseHeadersRead);
            if (!r.IsSuccessStatusCode) throw new IOException("HTTP " + (int)r.StatusCode + " for " + uri);
            return r;
        }

        public void Connect() => response ??= Get(uri);
        /// <summary>
        /// A request that fails throws IOException here, whereas java.net's getContentLength never
        /// throws and answers -1, or the length of the error response.
        /// </summary>
        public int ContentLength { get { Connect(); return (int)(response.Content.Headers.ContentLength ?? -1); } }
    }

    public static class URLEncoder
    {
        // As Java encodes form data: letters, digits and ".-*_" stay, space is "+", the rest is %XX.
        public static string Encode(string s, string enc)
        {
            // A charset that .NET does not know throws ArgumentException here, where Java's
            // URLEncoder.encode throws UnsupportedEncodingException.
            var e = Encoding.GetEncoding(enc);
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch < 128 && (char.IsLetterOrDigit(ch) || ".-*_".IndexOf(ch) >= 0)) sb.Append(ch);
                else if (ch == ' ') sb.Append('+');
                else foreach (var b in e.GetBytes(s.Substring(i, char.IsHighSurrogate(ch) && i + 1 < s.Length ? 2 : 1)))
                        sb.Append('%').Append(b.ToString("X2"));
                if (char.IsHighSurrogate(ch)) i++;
            }
            return sb.ToString();
        }
    }
}
