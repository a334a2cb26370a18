/*
 * Holds a file's metadata together with its content, which comes either from a byte array set
 * directly or from a stream. BinaryContent reads the stream into a buffer the first time it is
 * requested and then keeps returning that buffer, so a later change to FileStream has no effect
 * once the buffer exists.
 */
namespace ralmeVio.Web
{
    using System.IO;
    using System;

    [Serializable]
    public class AttachedFile
    {
        /// <summary>
        /// Cache behind BinaryContent; it stays null until it is set or until a non-empty stream is
        /// first read.
        /// </summary>
        private byte[] binaryData;

        public int FileId { get; set; }
        public string FileName { get; set; }

        public string LocalFile { get; set; }

        public int FileSize { get; set; }

        public string FileSizeFriendly { get; set; }

        public string FilePath { get; set; }

        public string ContentType { get; set; }
        public Stream FileStream { get; set; }


        public bool Uploaded { get; set; }

        public byte[] BinaryContent
        {
            get
            {
                // An absent or zero-length stream leaves the result null rather than giving an
                // empty array.
                if (this.binaryData == null && this.FileStream != null && FileStream.Length > 0)
                {
                    // The buffer is sized from Length and the read starts by resetting Position,
                    // so the stream must be seekable.
                    this.binaryData = new byte[FileStream.Length];
                    // Reads from the start of the stream, repeating until the array is filled
                    // or the stream ends.
                    this.FileStream.Position = 0;
                    int offset = 0, read;
                    while (offset < binaryData.Length && (read = this.FileStream.Read(binaryData, offset, binaryData.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                }
                return this.binaryData;
            }
            set
            {
                this.binaryData = value;
            }
        }
    }
}
