/*
 * Event data that carries one integer index. The -1 field initializer never survives, because the
 * only constructor overwrites it.
 */
using System;

namespace VelveNix.BusinessLogic.Concepts
{
    public class AudioSessionChangedEventArgs : EventArgs
    {
        public int LeftRightIndex { get { return _leftRightIndex; } set { _leftRightIndex = value; } }
        private int _leftRightIndex = -1;

        public AudioSessionChangedEventArgs(int leftRightIndex)
        {
            _leftRightIndex = leftRightIndex;
        }
    }
}
