/*
 * Describes one variation of a listing: its attribute combinations, price, stock counts, picture
 * ids and a seller-defined field, all as get/set properties. The price is a decimal, so amounts
 * like 0.10 are stored exactly rather than as binary fractions.
 */
using System;

namespace BaseLibrary.MELI
{
    [Serializable()]
    public sealed class Variation
    {
        private string _id;
        private AttributeCombination[] _attribute_combinations;
        private decimal _price;
        /// <summary>
        /// Both quantities are uint, so they cannot be negative; casting a negative int such as -1
        /// to uint in an unchecked context wraps to 4294967295.
        /// </summary>
        private uint _initial_quantity;
        private uint _available_quantity;
        private string[] _picture_ids;
        private string _seller_custom_field;

        public string id { get { return _id; } set { _id = value; } }
        public AttributeCombination[] attribute_combinations { get { return _attribute_combinations; } set { _attribute_combinations = value; } }
        public decimal price { get { return _price; } set { _price = value; } }
        public uint initial_quantity { get { return _initial_quantity; } set { _initial_quantity = value; } }
        public uint available_quantity { get { return _available_quantity; } set { _available_quantity = value; } }
        public string[] picture_ids { get { return _picture_ids; } set { _picture_ids = value; } }
        public string seller_custom_field { get { return _seller_custom_field; } set { _seller_custom_field = value; } }
    }
}
