using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Models
{
    /// <summary>
    /// A new upload; with a parent id and type it is a supporting file of that parent.
    /// </summary>
    public class NewUploadDetails
    {
        public NewUploadDetails(string fileName)
        {
            FileName = fileName;
        }

        public NewUploadDetails(string fileName, string parentId, string supportingFileType)
            : this(fileName)
        {
            ParentId = parentId;
            SupportingFileType = supportingFileType;
        }

        public string FileName { get; private set; }
        public string ParentId { get; private set; }
        public string SupportingFileType { get; private set; }
        public IMultiplexingHint MultiplexingHint { get; set; }
        public string SharedStorageId { get; set; }
        public bool ShouldGenerateAssessment { get; set; }
    }
}
