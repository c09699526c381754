/*
 * Checks PathUtil.EnsurePathExists on a file path under a fresh temp folder. It creates the
 * missing folders, returns how many it made and returns 0 once they exist, and a depth argument
 * limits what it creates.
 */
using System;
using System.IO;

using Common.Utility.IO;
using Xunit;

namespace Common.Tests
{
    public class PathUtilTests
    {
        [Fact]
        public void EnsurePathExistsCreatesMissingFoldersOnce()
        {
            String root = Directory.CreateTempSubdirectory().FullName;
            String file = Path.Combine(root, "a", "b", "file.txt");

            Assert.Equal(2, PathUtil.EnsurePathExists(file));
            Assert.True(Directory.Exists(Path.Combine(root, "a", "b")));
            Assert.Equal(0, PathUtil.EnsurePathExists(file));
            Directory.Delete(root, true);
        }

        [Fact]
        public void DepthLimitCreatesNothingBeyondIt()
        {
            String root = Directory.CreateTempSubdirectory().FullName;
            String file = Path.Combine(root, "a", "b", "file.txt");

            // Here -1 and 0 create nothing and return 0, while 1 creates both missing levels a and
            // b and returns 2.
            Assert.Equal(0, PathUtil.EnsurePathExists(Path.Combine(root, "a", "file.txt"), -1));
            Assert.Equal(0, PathUtil.EnsurePathExists(file, 0));
            Assert.False(Directory.Exists(Path.Combine(root, "a")));
            Assert.Equal(2, PathUtil.EnsurePathExists(file, 1));
            Directory.Delete(root, true);
        }
    }
}
