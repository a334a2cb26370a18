// Stands in for a file of darrenjohnstone.net.FileUpload's upload status (the library is not served by any
// registry). Named PostedUpload so it doesn't clash with the application's own UploadedFile entity, which the same
// pages name unqualified.
using System.Collections.Generic;

namespace darrenjohnstone.net.FileUpload
{
    /// <summary>
    /// One file posted with the request.
    /// </summary>
    public class PostedUpload
    {
        public PostedUpload(string fileName, string fieldName, object identifier)
        {
            FileName = fileName;
            Identifier = identifier;
            HeaderItems = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("name", fieldName),
                new KeyValuePair<string, string>("DJFileUploadID", fieldName),
                new KeyValuePair<string, string>("filename", fileName)
            };
        }

        /// <summary>
        /// The file name as the browser sent it (some send the whole client path).
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// What the file processor returned for it, or 0 when no processor stored it.
        /// </summary>
        public object Identifier { get; private set; }

        /// <summary>
        /// The part's headers: the form field name (under "name" and "DJFileUploadID") and the file name.
        /// </summary>
        public List<KeyValuePair<string, string>> HeaderItems { get; private set; }
    }
}
