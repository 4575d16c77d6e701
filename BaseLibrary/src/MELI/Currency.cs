/*
 * Plain currency record holding an id and a display symbol, used as the element type of
 * Country.currencies.
 */
namespace BaseLibrary.MELI
{
    public class Currency
    {
        private string _id;

        private string _symbol;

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

        public string symbol
        {
            get
            {
                return this._symbol;
            }
            set
            {
                this._symbol = value;
            }
        }
    }
}
