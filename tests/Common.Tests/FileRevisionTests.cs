/*
 * Checks FileRevision's comparisons. Two revisions of an unchanged file match both shallowly and
 * deeply, and rewriting the content breaks the deep match. Streams of equal content match deeply,
 * and a DBRowRevision never compares equal, even to itself.
 */
using System;
using System.IO;

using Common.IO;
using Xunit;

namespace Common.Tests
{
    public class FileRevisionTests
    {
        [Fact]
        public void FileRevisionsCompareByFileState()
        {
            String path = Path.GetTempFileName();
            File.WriteAllText(path, "first");
            FileRevision before = new FileRevision(path);
            FileRevision unchanged = new FileRevision(path);

            Assert.True(before.ShallowCompare(unchanged));
            Assert.True(before.DeepCompare(unchanged));

            // "other" has the same five-byte length as "first", so only the differing content hash
            // can make DeepCompare false here.
            File.WriteAllText(path, "other");
            Assert.False(before.DeepCompare(new FileRevision(path)));
            File.Delete(path);
        }

        [Fact]
        public void StreamRevisionsOfEqualContentAreDeepEqual()
        {
            FileRevision first = new FileRevision(new MemoryStream(new Byte[] { 1, 2, 3 }));
            FileRevision second = new FileRevision(new MemoryStream(new Byte[] { 1, 2, 3 }));

            Assert.True(first.DeepCompare(second));
        }

        [Fact]
        public void DBRowRevisionNeverComparesEqual()
        {
            DBRowRevision revision = new DBRowRevision();

            Assert.False(revision.ShallowCompare(revision));
            Assert.False(revision.DeepCompare(revision));
        }
    }
}
