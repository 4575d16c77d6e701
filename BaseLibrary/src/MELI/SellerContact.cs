/*
 * Holds a seller's contact details as eight string properties over private fields, with no
 * validation or normalization. Any of them may be null, empty or freely formatted, so callers must
 * check values before using them.
 */
using System;

namespace BaseLibrary.MELI
{
    [Serializable()]
    public sealed class SellerContact
    {
        private string _contact;
        private string _other_info;
        private string _area_code;
        private string _phone;
        private string _area_code2;
        private string _phone2;
        private string _email;
        private string _webpage;

        /// <summary>
        /// Phone data is split into separate area-code and number strings, with a second pair for
        /// another number.
        /// </summary>
        public string contact { get { return _contact; } set { _contact = value; } }
        public string other_info { get { return _other_info; } set { _other_info = value; } }
        public string area_code { get { return _area_code; } set { _area_code = value; } }
        public string phone { get { return _phone; } set { _phone = value; } }
        public string area_code2 { get { return _area_code2; } set { _area_code2 = value; } }
        public string phone2 { get { return _phone2; } set { _phone2 = value; } }
        public string email { get { return _email; } set { _email = value; } }
        public string webpage { get { return _webpage; } set { _webpage = value; } }
    }
}
