/*
 * Plain mutable IBlock holder that pairs a byte array with an integer number; both setters store
 * the value as given, with no null or range checks and no copy of the array.
 */
using System;

namespace Common.IO
{
    internal class Block : IBlock
    {
        #region IBlock implementations
        public Byte[] Data
        {
            get
            {
                return mData;
            }
            set
            {
                mData = value;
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
        private Byte[] mData;
        private Int32 mNo;
        #endregion
    }
}
