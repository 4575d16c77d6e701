/*
 * Plain data holder for a cost entry with a decimal amount, a free-text description and a time. It
 * has no logic, and time is kept as a string, so nothing here parses or checks it.
 */
namespace BaseLibrary.MELI
{
    public class Cost
    {
        private decimal _cost;

        private string _description;

        private string _time;

        public decimal cost
        {
            get
            {
                return this._cost;
            }
            set
            {
                this._cost = value;
            }
        }

        public string description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }

        public string time
        {
            get
            {
                return this._time;
            }
            set
            {
                this._time = value;
            }
        }

        public Cost()
        {
        }
    }
}
