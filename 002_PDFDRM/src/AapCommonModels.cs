namespace AapCommonModels
{
    public class DocumentValidationResultModel
    {
        public int TotalActivations { get; set; }
        public bool IsAlreadyActivated { get; set; }
    }

    public class DocumentViewLogModel
    {
        public string LogId { get; set; }
        public string DocumentId { get; set; }
        public double EntryDate { get; set; }
        public string ViewBy { get; set; }
        public string FileTitle { get; set; }
    }
}
