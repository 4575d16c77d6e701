/*
 * Models a marketplace item listing and wraps the REST calls that create, validate, price, update,
 * relist and fetch items through a Meli client built by MELIAuthentication. Upload builds a
 * reduced payload with GetAnonymousListing, stores its JSON in Json, raises ListingAboutToUpload,
 * then POSTs it and copies the returned id and permalink back onto the same instance.
 * UploadListingsWithValidation runs ValidateListings over the whole batch first, and only when
 * every listing passes does it upload them in parallel, sorting them into success and failure
 * collections. The event backing fields are static, so handlers see notifications for every
 * Listing on every thread.
 */
using System.Collections.Concurrent;
using System.Dynamic;
using System.Net;
using System.Threading.Tasks;
using MercadoLibre.SDK;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Text;
using System.Globalization;

namespace BaseLibrary.MELI
{
    public sealed class Listing
    {
        /// <summary>
        /// Static backing delegate for ListingAboutToUpload; Upload invokes it synchronously on the
        /// calling thread, so during UploadListingsWithValidation handlers can run concurrently on
        /// several worker threads.
        /// </summary>
        static EventHandler<GenericEventArgs<Listing>> ListingAboutToUploadEvent;
        public static event EventHandler<GenericEventArgs<Listing>> ListingAboutToUpload { add { ListingAboutToUploadEvent += value; } remove { ListingAboutToUploadEvent -= value; } }
        
        static EventHandler<GenericEventArgs<Listing>> ListingUploadedEvent;
        public static event EventHandler<GenericEventArgs<Listing>> ListingUploaded { add { ListingUploadedEvent += value; } remove { ListingUploadedEvent -= value; } }

        

        /// <summary>
        /// Set by Upload to the serialized payload just before ListingAboutToUpload fires, so
        /// handlers can read exactly what will be posted; listings obtained through Get leave it
        /// unset.
        /// </summary>
        string _Json;
        public string Json
        {
            get { return _Json; }
            set { _Json = value; }
        }

        string _id;
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        string _site_id;
        public string site_id
        {
            get { return _site_id; }
            set { _site_id = value; }
        }

        string _title;
        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        string _subtitle;
        public string subtitle
        {
            get { return _subtitle; }
            set { _subtitle = value; }
        }

        string _seller_id;
        public string seller_id
        {
            get { return _seller_id; }
            set { _seller_id = value; }
        }

        string _category_id;
        public string category_id
        {
            get { return _category_id; }
            set { _category_id = value; }
        }

        decimal? _price;
        /// <summary>
        /// Nullable, so a listing without a price compares false against 0 in ValidateListing and
        /// adds no local message there; a null price is sent as-is in the payload and in Relist.
        /// </summary>
        public decimal? price
        {
            get { return _price; }
            set { _price = value; }
        }

        decimal _base_price;
        public decimal base_price
        {
            get { return _base_price; }
            set { _base_price = value; }
        }

        string _currency_id;
        public string currency_id
        {
            get { return _currency_id; }
            set { _currency_id = value; }
        }

        uint _initial_quantity;
        public uint initial_quantity
        {
            get { return _initial_quantity; }
            set { _initial_quantity = value; }
        }

        /// <summary>
        /// Unsigned, so the "&lt;= 0" check in ValidateListing only fires for exactly 0.
        /// </summary>
        uint _available_quantity;
        public uint available_quantity
        {
            get { return _available_quantity; }
            set { _available_quantity = value; }
        }

        uint _sold_quantity;
        public uint sold_quantity
        {
            get { return _sold_quantity; }
            set { _sold_quantity = value; }
        }

        string _buying_mode;
        public string buying_mode
        {
            get { return _buying_mode; }
            set { _buying_mode = value; }
        }

        string _listing_type_id;
        public string listing_type_id
        {
            get { return _listing_type_id; }
            set { _listing_type_id = value; }
        }

        /// <summary>
        /// Nullable; ValidateListing checks the start date only when a value is present, and the
        /// value is copied into the upload payload unchanged.
        /// </summary>
        DateTime? _start_time;
        public DateTime? start_time
        {
            get { return _start_time; }
            set { _start_time = value; }
        }

        DateTime _stop_time;
        public DateTime stop_time
        {
            get { return _stop_time; }
            set { _stop_time = value; }
        }

        DateTime _end_time;
        public DateTime end_time
        {
            get { return _end_time; }
            set { _end_time = value; }
        }

        string _condition;
        public string condition
        {
            get { return _condition; }
            set { _condition = value; }
        }

        string _permalink;
        public string permalink
        {
            get { return _permalink; }
            set { _permalink = value; }
        }

        string _thumbnail;
        public string thumbnail
        {
            get { return _thumbnail; }
            set { _thumbnail = value; }
        }

        Picture[] _pictures;
        public Picture[] pictures
        {
            get { return _pictures; }
            set { _pictures = value; }
        }

        string _video_id;
        public string video_id
        {
            get { return _video_id; }
            set { _video_id = value; }
        }

        Description[] _descriptions;
        public Description[] descriptions
        {
            get { return _descriptions; }
            set { _descriptions = value; }
        }

        bool _accepts_mercadopago;
        public bool accepts_mercadopago
        {
            get { return _accepts_mercadopago; }
            set { _accepts_mercadopago = value; }
        }

        NonMercadoPagoPaymentMethods[] _non_mercado_pago_payment_methods;
        public NonMercadoPagoPaymentMethods[] non_mercado_pago_payment_methods
        {
            get { return _non_mercado_pago_payment_methods; }
            set { _non_mercado_pago_payment_methods = value; }
        }

        Shipping _shipping;
        public Shipping shipping
        {
            get { return _shipping; }
            set { _shipping = value; }
        }

        SellerAddress _seller_address;
        public SellerAddress seller_address
        {
            get { return _seller_address; }
            set { _seller_address = value; }
        }

        SellerContact _seller_contact;
        public SellerContact seller_contact
        {
            get { return _seller_contact; }
            set { _seller_contact = value; }
        }

        Location _location;
        public Location location
        {
            get { return _location; }
            set { _location = value; }
        }

        Geolocation _geolocation;
        public Geolocation geolocation
        {
            get { return _geolocation; }
            set { _geolocation = value; }
        }

        string[] _coverage_areas;
        public string[] coverage_areas
        {
            get { return _coverage_areas; }
            set { _coverage_areas = value; }
        }

        Attribute[] _attributes;
        public Attribute[] attributes
        {
            get { return _attributes; }
            set { _attributes = value; }
        }

        Variation[] _variations;
        public Variation[] variations
        {
            get { return _variations; }
            set { _variations = value; }
        }

        string _status;
        public string status
        {
            get { return _status; }
            set { _status = value; }
        }

        string[] _sub_status;
        public string[] sub_status
        {
            get { return _sub_status; }
            set { _sub_status = value; }
        }

        string[] _tags;
        public string[] tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

        string _warranty;
        public string warranty
        {
            get { return _warranty; }
            set { _warranty = value; }
        }

        string _catalog_product_id;
        public string catalog_product_id
        {
            get { return _catalog_product_id; }
            set { _catalog_product_id = value; }
        }

        string _seller_custom_field;
        public string seller_custom_field
        {
            get { return _seller_custom_field; }
            set { _seller_custom_field = value; }
        }

        string _parent_item_id;
        public string parent_item_id
        {
            get { return _parent_item_id; }
            set { _parent_item_id = value; }
        }

        DateTime _date_created;
        public DateTime date_created
        {
            get { return _date_created; }
            set { _date_created = value; }
        }

        DateTime _last_updated;
        public DateTime last_updated
        {
            get { return _last_updated; }
            set { _last_updated = value; }
        }

        /// <summary>
        /// This plain string, not the descriptions array, is what GetAnonymousListing puts in the
        /// upload payload and what ValidateListing requires to be non-empty.
        /// </summary>
        string _description;
        public string description
        {
            get { return _description; }
            set { _description = value; }
        }

        string _POSTerror;
        public string POSTerror
        {
            get { return _POSTerror; }
            set { _POSTerror = value; }
        }

        string _real_state_type;
        public string real_state_type
        {
            get { return _real_state_type; }
            set { _real_state_type = value; }
        }

        string _real_state_operation;
        public string real_state_operation
        {
            get { return _real_state_operation; }
            set { _real_state_operation = value; }
        }

        string _real_state_neighborhood;
        public string real_state_neighborhood
        {
            get { return _real_state_neighborhood; }
            set { _real_state_neighborhood = value; }
        }

        string _real_state_sector;
        public string real_state_sector
        {
            get { return _real_state_sector; }
            set { _real_state_sector = value; }
        }

        string _real_state_city;
        public string real_state_city
        {
            get { return _real_state_city; }
            set { _real_state_city = value; }
        }

        string _category;
        public string category
        {
            get { return _category; }
            set { _category = value; }
        }

        /// <summary>
        /// Given a new Guid by the constructor; Newtonsoft calls that constructor when
        /// deserializing, so listings returned by Get also get a fresh identifier unless the JSON
        /// carries one.
        /// </summary>
        Guid _unique_identifier;
        public Guid unique_identifier
        {
            get { return _unique_identifier; }
            set { _unique_identifier = value; }
        }

        string _validation_result;
        public string validation_result
        {
            get { return _validation_result; }
            set { _validation_result = value; }
        }

        string _original_row;
        public string original_row
        {
            get { return _original_row; }
            set { _original_row = value; }
        }

        public string PaymentMethodsAsString
        {
            get
            {
                // Null and empty arrays both give an empty string rather than throwing.
                if (non_mercado_pago_payment_methods == null || non_mercado_pago_payment_methods.Count() == 0)
                    return string.Empty;

                // Joins only the method ids, e.g. two methods with ids "a" and "b" give "a;b".
                return string.Join(";", non_mercado_pago_payment_methods.Select(p => p.id));
            }
        }

        #region Constructors
        public Listing()
        {
            // Runs for every instance, including those created by JSON deserialization in Upload
            // and Get.
            unique_identifier = Guid.NewGuid();
        }
        #endregion

        #region Methods

        public Listing Upload(string access_token)
        {
            // Delegates to the static overload, passing this instance, so the same object gets id
            // and permalink filled in or an exception is thrown.
            return Listing.Upload(access_token, this);
        }

        public static object GetAnonymousListing(Listing listing)
        {
            // The ExpandoObject's members become the JSON object keys, so only the fields assigned
            // below are ever sent to /items or /items/validate; id, seller data, variations and
            // other properties stay local.
            dynamic anonymous = new ExpandoObject();

            //Serializing
            anonymous.title = listing.title;
            anonymous.category_id = listing.category_id;
            anonymous.listing_type_id = listing.listing_type_id;
            anonymous.price = listing.price;
            anonymous.currency_id = listing.currency_id;
            anonymous.available_quantity = listing.available_quantity;
            anonymous.buying_mode = listing.buying_mode;
            anonymous.accepts_mercadopago = listing.accepts_mercadopago;
            anonymous.non_mercado_pago_payment_methods = listing.non_mercado_pago_payment_methods;
            anonymous.condition = listing.condition;
            anonymous.description = listing.description;
            anonymous.video_id = listing.video_id;
            anonymous.pictures = listing.pictures;
            anonymous.site_id = listing.site_id;
            anonymous.warranty = listing.warranty;
            anonymous.start_time = listing.start_time;
            anonymous.shipping = listing.shipping;
            anonymous.attributes = listing.attributes;
            anonymous.location = listing.location;
            //Serializing

            return anonymous;
        }

        /// <summary>
        /// Each call builds its own authenticated client from the token, so parallel calls share no
        /// client state.
        /// </summary>
        static public Listing Upload(string access_token, Listing listing)
        {
            Meli meli;

            MELIAuthentication meli_authentication = new MELIAuthentication();

            meli = meli_authentication.GetMeliAPI(access_token);

            dynamic anonymous = GetAnonymousListing(listing);

            // Serializing before the event lets handlers inspect the final payload; the POST below
            // sends the same dynamic object.
            listing.Json = JsonConvert.SerializeObject(anonymous);

            //We need to notify here about the listing that will be uploaded
            if (ListingAboutToUploadEvent != null)
                ListingAboutToUploadEvent(listing, new GenericEventArgs<Listing>(listing));

            // The access token goes both into the client and as a request parameter.
            IRestResponse response = meli.Post("/items", new List<Parameter>() { new Parameter("access_token", access_token, ParameterType.UrlSegment) }, anonymous);

            // Only 201 Created counts as success; any other status, including other 2xx codes,
            // takes the throwing branch.
            if (response.StatusCode == HttpStatusCode.Created)
            {
                // Deserializing into a new Listing and copying just id and permalink keeps the
                // caller's instance, including its unique_identifier, as the returned object.
                dynamic responseAsDynamic = JsonConvert.DeserializeObject<Listing>(response.Content);

                listing.id = responseAsDynamic.id;

                listing.permalink = responseAsDynamic.permalink;

                return listing;
            }
            else
            {
                // The exception message is the raw response body, which
                // UploadListingsWithValidation discards when it catches.
                throw new ApplicationException(response.Content.ToString());
            }
        }

        /// <summary>
        /// Returns an empty string when every listing passes; otherwise each failing listing
        /// contributes a "Producto: &lt;title&gt;" line followed by its messages. Listings that
        /// pass the local checks each cost one /items/validate request, made one after another.
        /// </summary>
        static public string ValidateListings(IEnumerable<Listing> listingsToUpload, string access_token)
        {
            StringBuilder StrB = new StringBuilder();

            foreach (Listing listing in listingsToUpload)
            {
                string validation_result = ValidateListing(listing, access_token);

                if (!string.IsNullOrEmpty(validation_result))
                {
                    StrB.AppendLine("Producto: " + listing.title);

                    StrB.AppendLine(validation_result);
                }
            }

            return StrB.ToString();
        }

        /// <summary>
        /// The input sequence is enumerated twice, once by ValidateListings and once by
        /// Parallel.ForEach, so a lazily built sequence is evaluated twice. One validation failure
        /// anywhere stops the whole batch with an ApplicationException before any upload starts.
        /// </summary>
        static public IEnumerable<Listing> UploadListingsWithValidation(string access_token, IEnumerable<Listing> listingsToUpload, out IEnumerable<Listing> listingWithErrors)
        {
            string validationErrors = ValidateListings(listingsToUpload, access_token);

            if (!string.IsNullOrEmpty(validationErrors))
                throw new ApplicationException(validationErrors);

            // BlockingCollection allows concurrent Add from the parallel workers; the resulting
            // order depends on completion order, not input order.
            BlockingCollection<Listing> listingsWithoutErrors = new BlockingCollection<Listing>();

            BlockingCollection<Listing> ltistingsWithErrors = new BlockingCollection<Listing>();

            Parallel.ForEach(listingsToUpload, (listing) =>
            {
                Listing listingResult;

                // Any exception from Upload, whether a non-201 status or a network failure, is
                // swallowed here and the original listing is routed to the error collection
                // without its message.
                try
                {
                    listingResult = Upload(access_token, listing);
                }
                catch
                {
                    listingResult = null;
                }

                if (listingResult != null)
                    listingsWithoutErrors.Add(listingResult);
                else
                    ltistingsWithErrors.Add(listing);
            }
               );

            // Successful entries are the same instances that were passed in, now carrying id and
            // permalink; failed ones are unchanged apart from Json.
            listingWithErrors = ltistingsWithErrors;

            return listingsWithoutErrors;
        }

        /// <summary>
        /// Runs cheap local checks first and returns their messages without any network call; only
        /// a listing with no local errors is sent to /items/validate. An empty return value means
        /// valid.
        /// </summary>
        static public string ValidateListing(Listing listing, string access_token)
        {
            StringBuilder validationResult = new StringBuilder();

            //Validations
            if (string.IsNullOrEmpty(listing.title))
                validationResult.AppendLine("No ha definido el título del producto");

            if (string.IsNullOrEmpty(listing.category_id))
                validationResult.AppendLine("No ha definido la categoria del producto");
  
            if (string.IsNullOrEmpty(listing.description))
                validationResult.AppendLine("No ha definido la descripción del producto");

            // Lifted comparison: a null price yields false, so only a set price of zero or less is
            // reported.
            if (listing.price <= 0)
                validationResult.AppendLine("El precio debe ser mayor que 0");

            if (string.IsNullOrEmpty(listing.currency_id))
                validationResult.AppendLine("No ha definido la moneda en la que vende el producto");

            if (listing.available_quantity <= 0)
                validationResult.AppendLine("La cantidad del producto para la venta es inválida");

            if (string.IsNullOrEmpty(listing.buying_mode))
                validationResult.AppendLine("No ha seleccionado el tipo de compra del producto");

            if (string.IsNullOrEmpty(listing.listing_type_id))
                validationResult.AppendLine("No ha seleccionado el tipo de publicación");

            if (string.IsNullOrEmpty(listing.condition))
                validationResult.AppendLine("No ha definido el estado del producto");

            if (listing.start_time.HasValue)
            {
                // The cut-off is the current UTC time moved back three hours. With UTC now at
                // 12:00 the cut-off is 09:00, so a start_time of 10:00 passes and 08:00 is
                // rejected.
                if (listing.start_time < DateTime.UtcNow.AddHours(-3))
                    validationResult.AppendLine("La fecha de inicio de la publicación no puede ser anterior a hoy");
            }
            //Validations
            
            if (validationResult.Length > 0)
                return validationResult.ToString();
            else
            {
                Meli meli;

                MELIAuthentication meli_authentication = new MELIAuthentication();

                meli = meli_authentication.GetMeliAPI(access_token);

                dynamic anonymous = GetAnonymousListing(listing);

                IRestResponse response = meli.Post("/items/validate", new List<Parameter>() { new Parameter("access_token", access_token, ParameterType.UrlSegment) }, anonymous);

                // 204 No Content is treated as valid; any other status returns the raw response
                // body as the validation message.
                if (response.StatusCode != HttpStatusCode.NoContent)
                {
                    return response.Content;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses a client built without an access token.
        /// </summary>
        static public ListingPrice GetListingPrice(string site, decimal price, string listing_type_id)
        {
            // "0.##" with en-US gives a dot separator, no grouping and at most two decimals, e.g.
            // 1234.567m becomes "1234.57" and 10m becomes "10".
            string priceAsRequestString = price.ToString("0.##", new CultureInfo("en-US"));

            MELIAuthentication MELIAuthentication = new MELIAuthentication();

            Meli meli = MELIAuthentication.GetMeliAPI();

            IRestResponse response = meli.Get(String.Format("sites/{0}/listing_prices", site), new List<Parameter>() { new Parameter("price", priceAsRequestString, ParameterType.UrlSegment), new Parameter("listing_type_id", listing_type_id, ParameterType.UrlSegment) });

            if (response.StatusCode == HttpStatusCode.OK)
            {
                var listingPrices = JsonConvert.DeserializeObject<List<ListingPrice>>(response.Content);

                // Only the first returned price is used; an empty array yields null instead of an
                // exception.
                ListingPrice listingPrice = listingPrices.FirstOrDefault();

                return listingPrice;

            }
            else
            {
                // Any status other than 200 OK throws with the response body as the message.
                throw new ApplicationException(response.Content.ToString());
            }
        }

        /// <summary>
        /// Builds one T per separator-delimited piece of p. With p "a | b", separator "|" and
        /// propertyName "id", it yields two items whose id is "a" and "b". RemoveEmptyEntries drops
        /// only zero-length pieces, so "a| |b" still yields a middle item whose value is the empty
        /// string after trimming.
        /// </summary>
        static public T[] GetItems<T>(string p, string propertyName, string separator) where T : new()
        {
            //We split the p into abc | xyz
            string[] itemsSplit = p.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);

            List<T> items = new List<T>();

            foreach (string itemSplit in itemsSplit)
            {
                T item = new T();

                // The property must exist on T and accept a string; otherwise GetProperty returns
                // null and this line throws, or SetValue throws for a type mismatch.
                item.GetType().GetProperty(propertyName).SetValue(item, itemSplit.Trim(), null);

                items.Add(item);
            }
            return items.ToArray();
        }

        // HTTP PUT

        static public IRestResponse Pause(string access_token, string item_id)
        {
            // Make a PUT for item update
            Meli meli = new MELIAuthentication().GetMeliAPI();
            // Sends only a status change to paused; the client has no token, so the token travels
            // only as a request parameter. The raw response is returned unchecked, so callers must
            // inspect StatusCode themselves.
            return meli.Put("/items/" + item_id, new List<Parameter>() { new Parameter("access_token", access_token, ParameterType.UrlSegment) }, new { status = "paused" });
        }

        static public IRestResponse Reactivate(string access_token, string item_id)
        {
            // Make a PUT for item update
            Meli meli = new MELIAuthentication().GetMeliAPI();
            // Same request as Pause with status "active"; the response is returned without a
            // status check.
            return meli.Put("/items/" + item_id, new List<Parameter>() { new Parameter("access_token", access_token, ParameterType.UrlSegment) }, new { status = "active" });
        }

        static public IRestResponse Finalize(string access_token, string item_id)
        {
            // Make a PUT for item update
            Meli meli = new MELIAuthentication().GetMeliAPI();
            // Same request as Pause with status "closed"; the response is returned without a
            // status check.
            return meli.Put("/items/" + item_id, new List<Parameter>() { new Parameter("access_token", access_token, ParameterType.UrlSegment) }, new { status = "closed" });
        }

        static public IRestResponse Modify(string access_token, string item_id, decimal price, uint available_quantity)
        {
            // Make a PUT for item update
            Meli meli = new MELIAuthentication().GetMeliAPI();
            // Price and quantity are always sent together, so changing one still overwrites the
            // other with the passed value.
            return meli.Put("/items/" + item_id, new List<Parameter>() { new Parameter("access_token", access_token, ParameterType.UrlSegment) }, new { price = price, available_quantity = available_quantity });
        }

        static public IRestResponse ModifyDescription(string access_token, string item_id, string description)
        {
            // Make a PUT for item update
            Meli meli = new MELIAuthentication().GetMeliAPI();
            // Targets the description sub-resource and sends the text under plain_text; the
            // response is returned unchecked.
            return meli.Put("/items/" + item_id + "/description", new List<Parameter>() { new Parameter("access_token", access_token, ParameterType.UrlSegment) }, new { plain_text = description });
        }

        // RELIST ITEM
        static public IRestResponse Relist(string access_token, Listing listing)
        {
            // Checked locally before any request; a listing_type_id outside these three values, or
            // a null one, throws ApplicationException.
            if (!new[] { "gold_premium", "gold_pro", "gold_special" }.Contains(listing.listing_type_id))
                throw new ApplicationException("El relistado solo está permitido para los tipos de aviso gold_premium | gold_pro | gold_special");

            // Make a POST for item relist
            Meli meli = new MELIAuthentication().GetMeliAPI(access_token);
            // The relist body takes price, available_quantity as quantity, and listing_type_id
            // from the listing; listing.id must already be set, and the raw response is returned.
            return meli.Post("/items/" + listing.id + "/relist", new List<Parameter>() { new Parameter("access_token", access_token, ParameterType.UrlSegment) }, new { price = listing.price, quantity = listing.available_quantity, listing_type_id = listing.listing_type_id });
        }

        // Get ITEM
        static public List<Listing> GetListings(IEnumerable<string> item_ids)
        {
            // Fetches items one at a time in input order; ids whose request does not return 200
            // are skipped, so the result can be shorter than the input.
            List<Listing> listings = new List<Listing>();

            foreach (string item_id in item_ids)
            {
                Listing listing = Get(item_id);

                if (listing != null)
                    listings.Add(listing);
            }

            return listings;
        }

        static public Listing Get(string id)
        {
             // Uses a client without an access token.
             Meli meli = new MELIAuthentication().GetMeliAPI();

            IRestResponse response = meli.Get(string.Format("/items/{0}", id));

            if (response.StatusCode == HttpStatusCode.OK)
            {
                // The response JSON maps onto the snake_case properties by name; Json is not
                // populated here.
                return JsonConvert.DeserializeObject<Listing>(response.Content);
            }

            // Any non-200 status, including not-found, yields null rather than an exception.
            return null;
        }

        #endregion
    }
}
