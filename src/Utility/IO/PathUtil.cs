using System;
using System.IO;

namespace Common.Utility.IO
{
    /// <summary>
    /// class contains file path utilities.
    /// </summary>
    public class PathUtil
    {

        /// <summary>
        /// ensures the target path's directory exists creating any combination of directories nested as needed
        ///
        /// returns the number of directories created to achieve the existing state
        /// 0 if no directory was created
        /// </summary>
        public static Int32 EnsurePathExists(String lTargetPath, int? lCreateDepth)
        {
            // A negative depth ends the recursion, and null means no limit.
            if (lCreateDepth != null && lCreateDepth < 0)
            {
                return 0; // <-------- no directories created exit early
            }

            Int32 result = 0;

            // get the directory name from the target. results in null if target is a root directory
            //
            String targetPath = System.IO.Path.GetDirectoryName(lTargetPath);

            // see if the directory exists
            //
            if (targetPath != null && (Directory.Exists(targetPath) == false))
            {
                // Missing ancestors are counted first. For C:\a\b\file.txt with neither a nor b
                // present, the result is 2.
                result += EnsurePathExists(targetPath, lCreateDepth != null ? lCreateDepth - 1 : null);

                // CreateDirectory would also make the ancestors that the depth limit left missing.
                if (lCreateDepth == null || Directory.Exists(System.IO.Path.GetDirectoryName(targetPath)))
                {
                    Directory.CreateDirectory(targetPath);
                    result += 1;
                }
            }

            return result;
        }



        /// <summary>
        /// ensures the target path exists creating any combination of directories nested as needed
        ///
        /// returns the number of directories created to achieve the existing state
        /// 0 if no directory was created
        /// </summary>
        public static Int32 EnsurePathExists(String lTargetPath)
        {
            return EnsurePathExists(lTargetPath, null);
        }

    }
}
