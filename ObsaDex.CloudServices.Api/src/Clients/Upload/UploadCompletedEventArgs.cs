/*
 * Carries the name of the file whose upload finished, for completion event handlers.
 */
using System;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    public class UploadCompletedEventArgs : EventArgs
    {
        public UploadCompletedEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
