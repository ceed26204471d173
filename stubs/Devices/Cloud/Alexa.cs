// Stand-in for the Alexa Voice Service: Login with Amazon (the sign-in page on www.amazon.com, the token endpoint on
// api.amazon.com) and the events endpoint of avs-alexa-*.amazon.com. A Recognize event (a multipart body: the event's
// JSON and the spoken audio, a WAV) is answered as the service does, multipart: a SpeechSynthesizer.Speak directive
// and the audio of the reply (16 kHz, 16-bit mono samples), as long as its text takes to say.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    sealed class Alexa : CloudVendor
    {
        const int Rate = 16000;

        public override string[] Hosts => new[] { "www.amazon.com", "api.amazon.com", "avs-alexa-na.amazon.com", "avs-alexa-eu.amazon.com", "avs-alexa-fe.amazon.com" };

        public override Task<CloudReply> Handle(CloudRequest request)
        {
            if (request.Host == "www.amazon.com" && request.Path == "/ap/oa")
                return Task.FromResult(Authorize(request));
            if (request.Host == "api.amazon.com" && request.Path == "/auth/o2/token")
                return Task.FromResult(Token(request));
            if (!request.Host.StartsWith("avs-alexa-") || request.Method != "POST" || request.Path != "/v20160207/events")
                return Task.FromResult<CloudReply>(null);
            if (!Valid(request.Bearer))
                return Task.FromResult(Exception(403, "UNAUTHORIZED_REQUEST_EXCEPTION", "Unable to authenticate the request. Please provide a valid authorization token."));

            var parts = Parts(request);
            var metadata = parts.Select(p => p.Name == "metadata" ? JsonNode.Parse(Encoding.UTF8.GetString(p.Body)) : null).FirstOrDefault(j => j != null);
            var header = metadata?["event"]?["header"];
            var audio = parts.FirstOrDefault(p => p.Name == "audio").Body;
            if ((string)header?["namespace"] != "SpeechRecognizer" || (string)header["name"] != "Recognize" || audio == null)
                return Task.FromResult(Exception(400, "INVALID_REQUEST_EXCEPTION", "The request is not a Recognize event with its audio."));

            // The WAV's data after its 44-byte header: 2 bytes a sample.
            double seconds = Math.Max(0, audio.Length - 44) / 2.0 / Rate;
            string text = $"I heard {seconds:0.0} seconds of speech";
            string boundary = "------abcde123";
            var body = new MemoryStream();
            void Write(string s) => body.Write(Encoding.UTF8.GetBytes(s));
            Write($"--{boundary}\r\nContent-Type: application/json; charset=UTF-8\r\n\r\n");
            Write(new JsonObject
            {
                ["directive"] = new JsonObject
                {
                    ["header"] = new JsonObject { ["namespace"] = "SpeechSynthesizer", ["name"] = "Speak", ["messageId"] = Guid.NewGuid().ToString(), ["dialogRequestId"] = (string)header["dialogRequestId"] },
                    ["payload"] = new JsonObject { ["url"] = "cid:speak-1", ["token"] = Guid.NewGuid().ToString("N") },
                },
            }.ToJsonString());
            Write($"\r\n--{boundary}\r\nContent-Type: application/octet-stream\r\nContent-ID: <speak-1>\r\n\r\n");
            byte[] speech = Speech(text);
            body.Write(speech);
            Write($"\r\n--{boundary}--\r\n");
            var reply = new CloudReply { ContentType = $"multipart/related; boundary={boundary}; type=\"application/json\"", Body = body.ToArray() };
            reply.Note = $"Recognize: {audio.Length} bytes of audio ({seconds:0.0} s) -> Speak \"{text}\" ({speech.Length} bytes)";
            return Task.FromResult(reply);
        }

        static CloudReply Exception(int status, string code, string description) => CloudReply.Json(new JsonObject
        {
            ["header"] = new JsonObject { ["namespace"] = "System", ["name"] = "Exception", ["messageId"] = Guid.NewGuid().ToString() },
            ["payload"] = new JsonObject { ["code"] = code, ["description"] = description },
        }, status);

        /// <summary>The parts of a multipart body, each with the name of its Content-Disposition.</summary>
        static List<(string Name, byte[] Body)> Parts(CloudRequest request)
        {
            var parts = new List<(string, byte[])>();
            string type = request.Header("Content-Type") ?? "";
            int at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
                return parts;
            string boundary = "--" + type.Substring(at + 9).Split(';')[0].Trim('"', ' ');
            // Latin-1 keeps one char a byte, so the offsets found are those of the bytes.
            string text = Encoding.Latin1.GetString(request.Body);
            int start = text.IndexOf(boundary);
            while (start >= 0)
            {
                int headEnd = text.IndexOf("\r\n\r\n", start);
                int next = headEnd < 0 ? -1 : text.IndexOf("\r\n" + boundary, headEnd);
                if (next < 0)
                    break;
                string head = text.Substring(start, headEnd - start);
                int name = head.IndexOf("name=", StringComparison.OrdinalIgnoreCase);
                parts.Add((name < 0 ? null : head.Substring(name + 5).Split(';', '\r')[0].Trim('"', ' '), request.Body[(headEnd + 4)..next]));
                start = next + 2;
            }
            return parts;
        }

        /// <summary>The reply's audio: as long as its text takes to say (80 ms a character, 16 kHz 16-bit mono samples); what it says is the directive's business.</summary>
        static byte[] Speech(string text) => new byte[text.Length * Rate * 80 / 1000 * 2];
    }
}
