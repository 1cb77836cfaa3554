namespace ObsaDex.CloudServices.Api.Apis.WebAssembly
{
    /// <summary>
    /// What a new project is made from. The multiplexing hint, when set, is also sent as a header.
    /// </summary>
    public class ProjectCreationParameters
    {
        public string Name { get; set; }
        public string Owner { get; set; }
        public object ProjectFileData { get; set; }
        public string ServerUrl { get; set; }
        public string MultiplexingHint { get; set; }
    }
}
