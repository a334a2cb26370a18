// Stands in for darrenjohnstone.net.FileUpload's DJUploadController (the library is not served by any registry):
// reads the files posted with the request and hands each to the application's file processor.
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.UI;

namespace darrenjohnstone.net.FileUpload
{
    /// <summary>
    /// The upload controller of a page's request: the status of the files posted with it.
    /// </summary>
    public class DJUploadController
    {
        private readonly HttpRequest _request;
        private UploadStatus _status;

        private DJUploadController(HttpRequest request)
        {
            _request = request;
        }

        /// <summary>
        /// The controller of the page's request (one per request).
        /// </summary>
        public static DJUploadController GetController(Page page)
        {
            var controller = page.Items[typeof(DJUploadController)] as DJUploadController;
            if (controller == null)
            {
                controller = new DJUploadController(page.Request);
                page.Items[typeof(DJUploadController)] = controller;
            }
            return controller;
        }

        /// <summary>
        /// The posted files, read (and stored by the processor) on first use.
        /// </summary>
        public UploadStatus Status
        {
            get
            {
                if (_status == null)
                    _status = ReadPostedFiles();
                return _status;
            }
        }

        private UploadStatus ReadPostedFiles()
        {
            var status = new UploadStatus();
            IFileProcessor processor = CreateProcessor();
            for (int i = 0; i < _request.Files.Count; i++)
            {
                HttpPostedFile file = _request.Files[i];
                if (string.IsNullOrEmpty(file.FileName))
                    continue;
                var contents = new MemoryStream();
                file.InputStream.Position = 0;
                file.InputStream.CopyTo(contents);
                object identifier = processor != null ? processor.Store(file.FileName, file.ContentType, contents.ToArray()) : 0;
                status.UploadedFiles.Add(new PostedUpload(file.FileName, _request.Files.AllKeys[i], identifier));
                status.TotalSize += file.ContentLength;
                if (processor != null)
                    status.CurrentFileIdentifier = Convert.ToInt32(identifier);
            }
            return status;
        }

        private static IFileProcessor CreateProcessor()
        {
            string typeName = ConfigurationManager.AppSettings["DJUploadController.FileProcessor"];
            if (string.IsNullOrEmpty(typeName))
                return null;
            return (IFileProcessor)Activator.CreateInstance(Type.GetType(typeName, true));
        }
    }
}
