/*
 * Holds a buyer's identity and contact data as plain get/set properties over private fields, with
 * no validation or logic. Every value stays null until it is assigned, and the phone is a separate
 * Phone object held by reference.
 */
namespace BaseLibrary.MELI
{
    public class Buyer
    {
        private string _id;

        private string _nickname;

        private string _firstName;

        private string _lastName;

        private string _email;

        private Phone _phone;

        public Buyer()
        {
        }

        public string id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        public string nickname
        {
            get
            {
                return this._nickname;
            }
            set
            {
                this._nickname = value;
            }
        }

        /// <summary>
        /// Newtonsoft.Json works from the public properties, so the snake_case names such as
        /// first_name, not the private field names, are what appear in serialized JSON. Renaming a
        /// property changes that mapping.
        /// </summary>
        public string first_name
        {
            get
            {
                return this._firstName;
            }
            set
            {
                this._firstName = value;
            }
        }

        public string last_name
        {
            get
            {
                return this._lastName;
            }
            set
            {
                this._lastName = value;
            }
        }

        public string email
        {
            get
            {
                return this._email;
            }
            set
            {
                this._email = value;
            }
        }

        public Phone phone
        {
            get
            {
                return this._phone;
            }
            set
            {
                this._phone = value;
            }
        }
    }
}
