/*
 * Member profile carried in ClientInfo: name, BirtDate, phone number split into country code and
 * number, external id and bonus point balance.
 */
using System;

namespace RentaRa.SmartWaves
{
    public class PersonalInfo
    {
        public string Name { get; set; }
        public DateTime BirtDate { get; set; }
        public int Gender { get; set; }
        public int CountryCode { get; set; }//+47
        public string PhoneNumber { get; set; }
        public string ExternalId { get; set; }
        public int BonusPoints { get; set; }
        public bool SendWelcomeMessage { get; set; }
    }
}
