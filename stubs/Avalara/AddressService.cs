// Stands for the Avalara.AvaTax.Adapter.AddressService namespace of the AvaTax adapter: the address
// that tax requests carry.
namespace Avalara.AvaTax.Adapter.AddressService
{
    public class Address
    {
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Line3 { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }
}
