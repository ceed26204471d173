using System.Threading;
using System.Threading.Tasks;
using System;
using System.Net.Http;
using AlveMex.App;

namespace AlveMex.Communication;

sealed class HACameraEntity : HAEntity, ICameraConnection
{
    public HACameraEntity(string id) : base(id) 
    {
    }

    public event EventHandler Connected;

    public bool IsConnected => Owner?.IsConnected == true;

    public async Task<CameraStream> GetStream(string url, CancellationToken token)
    {
        var response = await Owner.Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);

        string mediaType;
        string boundary;

        // Content type and multipart boundary come from the response headers, before the body is read.
        response.Content.Headers.TryParseContentType(out mediaType, out boundary);

        var stream = await response.Content.ReadAsStreamAsync();

        return new CameraStream(stream, boundary, mediaType);
    }

    public StreamProperties GetStreamProperties(string url)
    {
        return new StreamProperties
        {
            Codec = StreamDecoder.Mjpeg,
            Url = url
        };
    }

    public Task TakeSnapshot(CancellationToken token)
    {
        return Task.FromResult(0);
    }

    public Task<CameraStream> GetPoster(CancellationToken token)
    {
        throw new NotSupportedException();
    }

    public override async Task SetVariableFromView(HomeAssistantVariable item, string value, CancellationToken token)
    {
        switch (item.Attribute)
        {
            case "state":
                // The state value is spliced into the service name, so "on" runs "turn_on" and
                // "off" runs "turn_off".
                await CallService($"turn_{value}", token);

                break;

            // Only the "state" attribute can be set; any other attribute throws.
            default: throw new NotSupportedException();
        }
    }

    protected override bool TryGetCustomAttribute(string name, out object value)
    {
        if (name == "video_stream")
        {
            // The video stream is derived from the entity_picture attribute, so it throws if that
            // attribute is absent or not a string.
            value = GetAbsoluteUrl((string)Attributes["entity_picture"]);
            return true;
        }

        value = null;
        return false;
    }
}
