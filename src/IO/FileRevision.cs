using System;
using System.IO;
using System.Security.Cryptography;

namespace Common.IO
{
    /// <summary>
    /// A snapshot of a file's state when it is taken: its timestamp, its length and a SHA-256 hash
    /// of its content.
    /// </summary>
    [Serializable]
    public class FileRevision
    {
        /// <summary>
        /// Records the file's last write time. A null path or a missing file records nothing.
        /// </summary>
        public FileRevision(String pPath)
        {
            if (pPath != null && File.Exists(pPath))
            {
                mTimestamp = File.GetLastWriteTimeUtc(pPath);
                using (FileStream stream = File.OpenRead(pPath))
                {
                    Record(stream);
                }
            }
        }

        /// <summary>
        /// Reads the stream to its end. The timestamp is the time the revision is taken.
        /// </summary>
        public FileRevision(Stream pStream)
        {
            mTimestamp = DateTime.UtcNow;
            Record(pStream);
        }

        private void Record(Stream pStream)
        {
            using (IncrementalHash hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256))
            {
                Byte[] buffer = new Byte[81920];
                Int32 read;
                while ((read = pStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    hash.AppendData(buffer, 0, read);
                    mLength += read;
                }
                mHash = hash.GetHashAndReset();
            }
        }

        public virtual DateTime Timestamp
        {
            get
            {
                return mTimestamp;
            }
        }

        /// <summary>
        /// Same timestamp and length. A null pRhs compares false.
        /// </summary>
        public virtual bool ShallowCompare(FileRevision pRhs)
        {
            return pRhs != null && Timestamp == pRhs.Timestamp && mLength == pRhs.mLength;
        }

        /// <summary>
        /// Same length and content hash. A null pRhs compares false.
        /// </summary>
        public virtual bool DeepCompare(FileRevision pRhs)
        {
            return pRhs != null && mLength == pRhs.mLength && mHash.AsSpan().SequenceEqual(pRhs.mHash);
        }

        #region Data Members
        private DateTime mTimestamp;
        private Int64 mLength;
        private Byte[] mHash;
        #endregion
    }
}
