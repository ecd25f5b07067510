// Stand-in for StripeBridge, the card-billing client (billing can't be had here): every charge
// answers unpaid, and no card is charged.
namespace StripeBridge
{
    public class CreditCardChargeModel
    {
        public string AddressCountry { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressState { get; set; }
        public string AddressZip { get; set; }
        public double ChargeAmount { get; set; }
        public string ChargeDescription { get; set; }
        public string CustomerDescription { get; set; }
        public string Cvc { get; set; }
        public string EmailAddress { get; set; }
        public int ExpMonth { get; set; }
        public int ExpYear { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
    }

    public class ResultModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class StripeCharge
    {
        public StripeCharge(string apiKey)
        {
        }

        public ResultModel ChargeTheCard(CreditCardChargeModel charge)
        {
            return new ResultModel { Success = false, Message = "The card was not charged: billing is not available." };
        }
    }
}
