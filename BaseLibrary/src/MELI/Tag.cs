/*
 * Carries two flags, required and allow_variations, both false until set; unlike SellerAddress,
 * this class is not sealed.
 */
using System;

namespace BaseLibrary.MELI
{
    [Serializable()]
    public class Tag
    {
        private bool _required;
        private bool _allow_variations;

        public bool required { get { return _required; } set { _required = value; } }
        public bool allow_variations { get { return _allow_variations; } set { _allow_variations = value; } }
    }
}
