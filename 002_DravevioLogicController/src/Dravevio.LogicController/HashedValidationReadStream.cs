/*
 * Read-only stream over a source whose last 16 bytes are an MD5 hash of everything before them.
 * Reads stop at that payload and pass through the hasher. On Close, if the whole payload was read,
 * the trailing hash is read, stored in Hash and compared, and a mismatch throws
 * InvalidDataException.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Dravevio.LogicController
{
    using System;

    public class HashedValidationReadStream: Stream, IHashStream
    {
        public HashedValidationReadStream(String filename)
            : this(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            
        }

        public HashedValidationReadStream(Stream stream)
        {
            _stream = stream;
            // The source must start at position 0, because the hash covers the payload from its
            // first byte.
            if (stream.Position != 0)
            {
                throw new NotSupportedException("non-seekable streams mus start at position 0");
            }
        }

        public byte[] Hash { get; private set; }

        public override void Flush()
        {
           _stream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("Cannot seek stream");
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("Cannot set length");
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Caps each read at the end of the payload, so the hash bytes never reach the caller
            // or the hasher. A 116-byte source gives a Length of 100.
            count = Math.Min(count, (int)(Length - Position));
            var result = _stream.Read(buffer, offset, count);
            // Feeds only the bytes actually returned into the running hash.
            _hasher.TransformBlock(buffer, offset, result, null, 0);
            return result;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Cannot write");
        }

        public override bool CanRead { get { return true; } }

        public override bool CanSeek { get { return false; } }

        public override bool CanWrite { get { return false; } }

        /// <summary>
        /// HashSize is in bits (128 for MD5), so 16 bytes are excluded from the length.
        /// </summary>
        public override long Length { get { return _stream.Length - _hasher.HashSize / 8; } }

        public override long Position 
        { 
            get { return _stream.Position; }
            set { throw new NotSupportedException("Cannot seek stream"); }
        }

        public override void Close()
        {
            if(_stream != null)
            {
                // If the payload was not read to its end, no check is made and Close succeeds.
                if(Position == Length)
                {
                    _hasher.TransformFinalBlock(new byte[0], 0, 0);
                    var readHash = new byte[_hasher.HashSize / 8];
                    _stream.Read(readHash, 0, readHash.Length);

                    // Hash is stored before the comparison, so it holds the read hash even when
                    // the check fails.
                    Hash = readHash;

                    if(!readHash.SequenceEqual(_hasher.Hash))
                    {
                        // base.Close calls Dispose(true), which disposes the source and nulls it,
                        // so the source is released before the exception is thrown.
                        base.Close();
                        throw new InvalidDataException("Hash is not valid");
                    }
                }

                base.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The null check makes repeated Dispose or Close calls do nothing.
            if (_stream != null)
            {
                base.Dispose(disposing);
                _stream.Dispose();
                _stream = null;
            }
        }

        private readonly MD5 _hasher = MD5.Create();
        private Stream _stream;
    }
}
