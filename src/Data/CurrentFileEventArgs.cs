using System;

namespace Zenvelia.Data
{
    public class CurrentFileEventArgs : EventArgs
    {
        public CurrentFileEventArgs(int currentFileId, bool visible)
        {
            CurrentFileId = currentFileId;
            Visible = visible;
        }

        /// <summary>
        /// The index of the file in NextObject.Files.
        /// </summary>
        public int CurrentFileId { get; }
        public bool Visible { get; }
    }
}
