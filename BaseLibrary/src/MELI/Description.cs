/*
 * Plain holder for a description's id, with no other fields or logic.
 */
namespace BaseLibrary.MELI
{
    public sealed class Description
    {
        private string _id;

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
    }
}
