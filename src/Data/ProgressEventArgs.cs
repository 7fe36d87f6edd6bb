using System;

namespace Zenvelia.Data
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int result)
        {
            Result = result;
        }

        /// <summary>
        /// The upload progress in percent.
        /// </summary>
        public int Result { get; }
    }
}
