namespace BrideZo.Models
{
    public enum BusinessAccountEditionEnum { STANDARD, GOLD, PLATINUM, DIAMOND }

    public class BusinessAccountModel
    {
        public string Id { get; set; }
        public string EmailAddress { get; set; }
        public string CompanyName { get; set; }
        /// <summary>
        /// CheckAndCreateTable stores this as INTEGER, because an enum's type code is that of its
        /// underlying integer.
        /// </summary>
        public BusinessAccountEditionEnum BusinessEdition { get; set; }
    }

    public class BusinessActivationModel
    {
        public string CompanyName { get; set; }
        public string EmailAddress { get; set; }
        public string MachineName { get; set; }
    }
}
