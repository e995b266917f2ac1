/*
 * Request payload for registering a serial number with company, purchase date and place, plus
 * contact and address details.
 */
using System;

namespace ZENREVEX.Server.Entities.Registration
{
    public class RegisterArgs
    {
        public string Company { get; set; }
        /// <summary>
        /// A DateTime property that is never set keeps its default value, DateTime.MinValue.
        /// </summary>
        public DateTime PurchaseDate { get; set; }
        public string PlaceOfPurchase { get; set; }
        public string SerialNumber { get; set; }
        public ContactInfo Contact { get; set; }
        public AddressInfo Address { get; set; }
    }
}
