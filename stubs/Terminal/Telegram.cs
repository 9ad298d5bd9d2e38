// Stand-in for Telegram's Bot API server, which this machine can't reach. The terminal registers it
// with WebRequest.RegisterPrefix for the server's address before any bot runs, so a bot's
// WebClient reaches it unchanged: sendMessage prints the chat id and the decoded text and answers
// as the Bot API does; any other method, or a message with no chat or text, gets an error answer.
namespace Terminal
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;

    public class Telegram : IWebRequestCreate
    {
        public const string Address = "https://api.telegram.org/";

        static int sent;

        public WebRequest Create(Uri uri)
        {
            return new Request(uri);
        }

        static string Answer(Uri uri)
        {
            string method = uri.AbsolutePath.Substring(uri.AbsolutePath.LastIndexOf('/') + 1);
            ILookup<string, string> query = uri.Query.TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .ToLookup(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
            string chat = query["chat_id"].FirstOrDefault(), text = query["text"].FirstOrDefault();
            if (method != "sendMessage" || string.IsNullOrEmpty(chat) || string.IsNullOrEmpty(text))
                return "{\"ok\":false,\"error_code\":400,\"description\":\"Bad Request\"}";
            Console.WriteLine("Telegram to chat " + chat + ": " + text.Replace("\n", " / "));
            return "{\"ok\":true,\"result\":{\"message_id\":" + ++sent + "}}";
        }

        class Request : WebRequest
        {
            readonly Uri uri;

            public Request(Uri uri)
            {
                this.uri = uri;
            }

            public override Uri RequestUri { get { return uri; } }
            public override string Method { get; set; }
            public override WebHeaderCollection Headers { get; set; } = new WebHeaderCollection();
            public override string ContentType { get; set; }
            public override long ContentLength { get; set; }
            public override ICredentials Credentials { get; set; }
            public override IWebProxy Proxy { get; set; }
            public override int Timeout { get; set; }

            public override WebResponse GetResponse()
            {
                return new Response(uri, Encoding.UTF8.GetBytes(Answer(uri)));
            }
        }

        class Response : WebResponse
        {
            readonly Uri uri;
            readonly byte[] body;

            public Response(Uri uri, byte[] body)
            {
                this.uri = uri;
                this.body = body;
            }

            public override Uri ResponseUri { get { return uri; } }
            public override long ContentLength { get { return body.Length; } set { } }
            public override string ContentType { get { return "application/json"; } set { } }
            public override WebHeaderCollection Headers { get; } = new WebHeaderCollection();

            public override Stream GetResponseStream()
            {
                return new MemoryStream(body);
            }
        }
    }
}
