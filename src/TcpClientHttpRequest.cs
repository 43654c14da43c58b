/*
 * Sends one HTTP/1.0 request over a raw TCP connection, wrapped in TLS for https, and keeps the
 * response body text in Response.Xml. Connection: close makes the server end the stream after
 * replying, so the read runs to the end; the body is everything after the first blank line, and
 * the status code is never checked.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;

namespace MLLoginForPC
{
    /// <summary>
    /// 以 TcpClient 發送 HTTP 請求（https 走 SslStream），正文以表單格式發送
    /// </summary>
    internal class TcpClientHttpRequest
    {
        public string Method = "GET";
        public string Action;
        public TcpClientHttpResponse Response = new TcpClientHttpResponse();

        //失敗時拋出異常，由調用者處理
        public void Send(string body)
        {
            Uri uri = new Uri(Action);
            // Content-Length counts UTF-8 bytes, not characters: "a=順" is 3 characters but 5
            // bytes.
            byte[] content = Encoding.UTF8.GetBytes(body ?? "");
            string head = Method + " " + uri.PathAndQuery + " HTTP/1.0\r\n"
                + "Host: " + uri.Authority + "\r\n"
                + "Content-Type: application/x-www-form-urlencoded\r\n"
                + "Content-Length: " + content.Length + "\r\n"
                + "Connection: close\r\n\r\n";
            using (TcpClient client = new TcpClient(uri.Host, uri.Port))
            {
                Stream stream = client.GetStream();
                if (uri.Scheme == Uri.UriSchemeHttps)
                {
                    SslStream sslStream = new SslStream(stream);
                    // Authenticates against the host name from the URL; a handshake failure
                    // throws.
                    sslStream.AuthenticateAsClient(uri.Host);
                    stream = sslStream;
                }
                using (stream)
                {
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(content, 0, content.Length);
                    stream.Flush();

                    MemoryStream answer = new MemoryStream();
                    stream.CopyTo(answer);
                    // The whole reply is buffered and decoded as UTF-8 before splitting, so
                    // headers and body share that decoding.
                    string reply = Encoding.UTF8.GetString(answer.ToArray());
                    int bodyStart = reply.IndexOf("\r\n\r\n");
                    if (bodyStart < 0)
                    {
                        throw new IOException("HTTP 回應不完整");
                    }
                    // Response.Xml changes only here, so a Send that throws leaves the previous
                    // value.
                    Response.Xml = reply.Substring(bodyStart + 4);
                }
            }
        }
    }

    internal class TcpClientHttpResponse
    {
        //回應正文
        public string Xml;
    }
}
