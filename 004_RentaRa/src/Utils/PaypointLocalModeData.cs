/*
 * Splits one semicolon-separated record into fields and returns chosen fields by fixed position.
 * Each getter indexes the array directly, so the record needs at least 23 fields for every getter
 * to work.
 */
using System;

namespace RentaRa.Utils
{
    public class PaypointLocalModeData
    {
        private readonly string[] _data;

        public PaypointLocalModeData(string data)
        {
            _data = data.Split(';');            
        }

        /// <summary>
        /// Drops the first two characters of field 0, so "ab1234" gives "1234". A field shorter
        /// than two characters throws.
        /// </summary>
        public string GetPrimaryAccountNumber()
        {
            return _data[0].Substring(2, _data[0].Length - 2);
        }

        public string GetTime()
        {
            return _data[1];
        }

        public string GetVer()
        {
            return _data[2];
        }

        public string GetSessionNumber()
        {
            return _data[3];
        }

        public string GetReferenceNumber()
        {
            return _data[4];
        }

        /// <summary>
        /// Field 6 holds hundredths: "12550" gives 125.5. The text is parsed with the current
        /// culture.
        /// </summary>
        public decimal GetAmount()
        {
            return (decimal)(Convert.ToDouble(_data[6]) / 100);

        }

        public string GetCardProvider()
        {
            return _data[22];
        }
    }
}
