/*
 * Stream adapter over an OkHttp ResponseBody. It takes the body's ByteStream once in the
 * constructor and forwards every Stream member to it. Disposing disposes that stream and then
 * closes the body, ignoring failures from either. ReadByte reads straight from the underlying Java
 * InputStream when the wrapped stream is an InputStreamInvoker, and turns Java IOExceptions into
 * System.IO.IOException.
 */
using Android.Runtime;
using System.IO;
using Java.IO;
using Square.OkHttp3;

namespace ModernHttpClient
{
    public class OkHttpStream : Stream
    {
        private Stream _baseStream;
        private ResponseBody _responseBody;

        public OkHttpStream(ResponseBody responseBody)
        {
            _responseBody = responseBody;
            _baseStream = responseBody.ByteStream();
        }

        /// <summary>
        /// Each cleanup step is wrapped separately, so a failure disposing the stream still lets
        /// the body be closed, and neither failure escapes Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            try { _baseStream.Dispose(); }
            catch { }
            try { _responseBody.Close(); }
            catch { }
        }

        public override bool CanRead { get { return _baseStream.CanRead; } }

        public override bool CanSeek { get { return _baseStream.CanSeek; } }

        public override bool CanWrite { get { return _baseStream.CanWrite; } }

        public override long Length { get { return _baseStream.Length; } }

        public override long Position { 
            get { return _baseStream.Position; } 
            set { _baseStream.Position = value; }
        }

        public override void Flush()
        {
            _baseStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _baseStream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _baseStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _baseStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _baseStream.Write(buffer, offset, count);
        }

        public override int ReadByte()
        {
            // Java's single-byte Read returns -1 at end of stream, the same value Stream.ReadByte
            // uses, so its result can be returned as is.
            var invoker = _baseStream as InputStreamInvoker;
            if (invoker != null)
            {
                try
                {
                    return invoker.BaseInputStream.Read();
                }
                catch (Java.IO.IOException ex)
                {
                    throw new System.IO.IOException(ex.Message, ex);
                }
            }
            else
            {
                return base.ReadByte();
            }
        }
    }
}
