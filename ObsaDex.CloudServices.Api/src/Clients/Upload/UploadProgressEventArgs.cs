/*
 * Reports one file's upload progress as bytes sent against its total. For example, 2,097,152 of
 * 8,388,608 bytes gives a handler 25%.
 */
using System;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    public class UploadProgressEventArgs : EventArgs
    {
        public UploadProgressEventArgs(string fileName, long totalBytes, long bytesUploaded)
        {
            FileName = fileName;
            TotalBytes = totalBytes;
            BytesUploaded = bytesUploaded;
        }

        public string FileName { get; private set; }
        public long TotalBytes { get; private set; }
        public long BytesUploaded { get; private set; }
    }
}
