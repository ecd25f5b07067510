/*
 * Holds one country's code, name and a settable selection flag.
 */
namespace BrideZo
{
    public class CountryModel
    {
        public bool isSelected { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
    }
}
