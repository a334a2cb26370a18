// Stands in for darrenjohnstone.net.FileUpload's upload status (the library is not served by any registry).
using System.Collections.Generic;

namespace darrenjohnstone.net.FileUpload
{
    /// <summary>
    /// The files posted with the current request.
    /// </summary>
    public class UploadStatus
    {
        public UploadStatus()
        {
            UploadedFiles = new List<PostedUpload>();
        }

        public List<PostedUpload> UploadedFiles { get; private set; }

        /// <summary>
        /// Identifier of the last file stored, or 0 when none was.
        /// </summary>
        public int CurrentFileIdentifier { get; internal set; }

        /// <summary>
        /// Bytes posted in all files.
        /// </summary>
        public int TotalSize { get; internal set; }
    }
}
