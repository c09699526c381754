/*
 * Plain mutable ISector holder for an array of IBlock, a permission flag, a modified flag and an
 * integer number; each setter stores the value as given and keeps the caller's array rather than a
 * copy.
 */
using System;

namespace Common.IO
{
    internal class Sector : ISector
    {
        #region ISector implementations
        public IBlock[] Blocks
        {
            get
            {
                return mBlocks;
            }
            set
            {
                mBlocks = value;
            }
        }

        public bool Permission
        {
            get
            {
                return mPermission;
            }
            set
            {
                mPermission = value;
            }
        }

        /// <summary>
        /// Modified is only stored; nothing here sets it when Blocks or their data change, so
        /// callers must keep it current.
        /// </summary>
        public bool Modified
        {
            get
            {
                return mModified;
            }
            set
            {
                mModified = value;
            }
        }

        public Int32 No
        {
            get
            {
                return mNo;
            }
            set
            {
                mNo = value;
            }
        }
        #endregion


        #region Data Members
        private IBlock[] mBlocks;
        private bool mPermission;
        private bool mModified;
        Int32 mNo;
        #endregion
    }
}
