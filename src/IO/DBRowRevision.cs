/*
 * FileRevision built with no path or from a stream; every comparison reports a mismatch, and
 * Timestamp returns the current local time on each read.
 */
using System;
using System.IO;

namespace Common.IO
{
    [Serializable]
    public class DBRowRevision : FileRevision
    {
        public DBRowRevision() :
            base((String)null)
        { }

        public DBRowRevision(Stream pStream) :
            base(pStream)
        { }

        public override bool DeepCompare(FileRevision pRhs)
        {
            return false;
        }

        public override bool ShallowCompare(FileRevision pRhs)
        {
            return false;
        }

        public override DateTime Timestamp
        {
            get
            {
                return DateTime.Now;
            }
        }

    }
}
