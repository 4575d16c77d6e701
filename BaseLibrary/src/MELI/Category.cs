/*
 * Models a marketplace category and loads categories over HTTP, deserializing responses with
 * Newtonsoft.Json by matching the snake_case property names. Requests go through the MeliAPI
 * client from MELIAuthentication or through raw HttpWebRequest calls. Static methods fetch one
 * category, a site's top-level list, or a whole subtree by recursive requests. Instance methods
 * add attributes to a loaded category, return its listing types, or build a readable path from
 * path_from_root. LoadCategories and LoadCategoriesFromFile turn an untyped JSON array into
 * categories through cached runtime binder call sites, and LoadCategoriesFromFile reads the file
 * that GetCategories writes.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;

namespace BaseLibrary.MELI
{
    public class Category
    {
        private string _id;

        private string _name;

        private string _permalink;

        private int _totalItemsInThisCategory;

        /// <summary>
        /// Ordered from the root down and read by position. GetPathDescription leaves out the last
        /// entry, and GetCategoryTree takes the next-to-last entry as the parent.
        /// </summary>
        private List<Category> _pathFromRoot;

        /// <summary>
        /// Filled from the category response; GetCategoryTree issues one further request per entry
        /// here, recursively.
        /// </summary>
        private List<Category> _childrenCategories;

        private List<Attribute> _attributes;

        /// <summary>
        /// GetCategoryTree overwrites parent_id and parent_name from path_from_root, replacing
        /// whatever deserialization put there.
        /// </summary>
        private string _parentId;

        private string _parentName;

        private string _attributeTypes;

        /// <summary>
        /// Filled when GetAvailableListingTypes deserializes its response as a Category. That
        /// method returns this list from the new object and does not store it on the instance it
        /// was called on.
        /// </summary>
        private List<ListingType> _available;

        private int _aux;

        public string attribute_types
        {
            get
            {
                return this._attributeTypes;
            }
            set
            {
                this._attributeTypes = value;
            }
        }

        public List<Attribute> attributes
        {
            get
            {
                return this._attributes;
            }
            set
            {
                this._attributes = value;
            }
        }

        public int aux
        {
            get
            {
                return this._aux;
            }
            set
            {
                this._aux = value;
            }
        }

        public List<ListingType> available
        {
            get
            {
                return this._available;
            }
            set
            {
                this._available = value;
            }
        }

        public List<Category> children_categories
        {
            get
            {
                return this._childrenCategories;
            }
            set
            {
                this._childrenCategories = value;
            }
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

        public string name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        public string parent_id
        {
            get
            {
                return this._parentId;
            }
            set
            {
                this._parentId = value;
            }
        }

        public string parent_name
        {
            get
            {
                return this._parentName;
            }
            set
            {
                this._parentName = value;
            }
        }

        public List<Category> path_from_root
        {
            get
            {
                return this._pathFromRoot;
            }
            set
            {
                this._pathFromRoot = value;
            }
        }

        public string permalink
        {
            get
            {
                return this._permalink;
            }
            set
            {
                this._permalink = value;
            }
        }

        public int total_items_in_this_category
        {
            get
            {
                return this._totalItemsInThisCategory;
            }
            set
            {
                this._totalItemsInThisCategory = value;
            }
        }

        public Category()
        {
        }

        /// <summary>
        /// Looks up the current user with the given access token, then requests that user's
        /// classifieds promotion packs filtered to this category's id. A non-OK status throws
        /// ApplicationException, unlike the static getters, which return null. The body is read as
        /// a Category and only its available list is returned, which is null if the body has no
        /// such field.
        /// </summary>
        public IEnumerable<ListingType> GetAvailableListingTypes(string accessToken = null)
        {
            MELIAuthentication authentication = new MELIAuthentication();
            MercadoLibre.SDK.Meli meliApi = authentication.GetMeliAPI();
            User myUser = authentication.GetMyUser(accessToken);
            // The token sent in the query and parameters is authentication.AccessToken, not the
            // accessToken argument directly; the user id in the path comes from GetMyUser, so that
            // lookup runs first.
            IRestResponse restResponse = meliApi.Get(string.Format("/users/{0}/classifieds_promotion_packs?category_id={1}&access_token={2}", myUser.id, this.id, authentication.AccessToken), new List<Parameter>()
            {
                new Parameter("category_id", this.id, ParameterType.UrlSegment),
                new Parameter("access_token", authentication.AccessToken, ParameterType.UrlSegment)
            });
            if (restResponse.StatusCode != HttpStatusCode.OK)
            {
                string[] messageParts = new string[] { "Bad requets received : code :", null, null, null, null, null, null, null };
                // GetHashCode on HttpStatusCode gives its numeric value, so a NotFound response
                // puts 404 in the message.
                int hashCode = restResponse.StatusCode.GetHashCode();
                messageParts[1] = hashCode.ToString();
                messageParts[2] = " Exception: ";
                // string.Concat treats null parts as empty, so a missing exception or error
                // message leaves its label followed by nothing.
                messageParts[3] = (restResponse.ErrorException != null ? restResponse.ErrorException.ToString() : null);
                messageParts[4] = "  Error: ";
                messageParts[5] = restResponse.ErrorMessage;
                messageParts[6] = "  Content: ";
                messageParts[7] = restResponse.Content;
                throw new ApplicationException(string.Concat(messageParts));
            }
            return JsonConvert.DeserializeObject<Category>(restResponse.Content).available;
        }

        /// <summary>
        /// Joins ancestor names, each wrapped as "(name)-", and ends with this category's own name.
        /// With pathCount 0 it uses every path_from_root entry but the last, so the Drills category
        /// with path [Home, Tools, Drills] gives "(Home)-(Tools)-Drills". A positive pathCount
        /// takes that many entries from the root instead, so 1 gives "(Home)-Drills".
        /// </summary>
        public string GetPathDescription(int pathCount = 0)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // An empty path_from_root gives -1, so the loop is skipped and only the name is
            // returned. A pathCount above the list length makes the indexer throw
            // ArgumentOutOfRangeException.
            int entryCount = (pathCount > 0 ? pathCount : this.path_from_root.Count - 1);
            for (int i = 0; i < entryCount; i++)
            {
                stringBuilder.Append(string.Format("({0})-", this.path_from_root[i].name));
            }
            stringBuilder.Append(this.name);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Fetches one category by id. Any non-OK status returns null instead of throwing, so
        /// callers must check for null.
        /// </summary>
        public static Category GetCategory(string id)
        {
            IRestResponse restResponse = new MELIAuthentication().GetMeliAPI().Get(string.Format("/categories/{0}", id));
            if (restResponse.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<Category>(restResponse.Content);
        }

        /// <summary>
        /// Sends the same /categories request as GetCategory. The children are whatever
        /// children_categories the response carries, and null is returned on a non-OK status.
        /// </summary>
        public static Category GetCategoryWithChildren(string id)
        {
            IRestResponse restResponse = new MELIAuthentication().GetMeliAPI().Get(string.Format("/categories/{0}", id));
            if (restResponse.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<Category>(restResponse.Content);
        }

        /// <summary>
        /// Recursive depth-first walk; each node costs one request, so a large tree means many
        /// sequential calls. The parent id and name stamped here come from the next-to-last entry
        /// of path_from_root, and are null for a top-level category. Returns null if any request of
        /// the walk fails.
        /// </summary>
        public static List<Category> GetCategoryTree(string parentId, string parentName)
        {
            List<Category> categories = new List<Category>();
            IRestResponse restResponse = new MELIAuthentication().GetMeliAPI().Get(string.Format("/categories/{0}", parentId));
            if (restResponse.StatusCode != HttpStatusCode.OK)
            {
                // A failed node returns null, and each level above returns null in turn, so one
                // failed request fails the whole walk as a failed top request does.
                return null;
            }
            Category category = JsonConvert.DeserializeObject<Category>(restResponse.Content);
            // For path_from_root [Home, Tools, Drills], the parent is Tools.
            Category parentCategory = (category.path_from_root != null && category.path_from_root.Count > 1 ? category.path_from_root[category.path_from_root.Count - 2] : null);
            category.parent_id = (parentCategory != null ? parentCategory.id : null);
            category.parent_name = (parentCategory != null ? parentCategory.name : null);
            // The node is added before its descendants, so the list is in pre-order: each category
            // comes before its whole subtree.
            categories.Add(category);
            if (category.children_categories != null && category.children_categories.Count > 0)
            {
                foreach (Category childrenCategory in category.children_categories)
                {
                    // Each child is refetched by its id, so its fields come from its own response
                    // rather than from the summary entry in children_categories.
                    List<Category> childCategories = Category.GetCategoryTree(childrenCategory.id, childrenCategory.name);
                    if (childCategories == null)
                    {
                        return null;
                    }
                    categories.AddRange(childCategories);
                }
            }
            return categories;
        }

        /// <summary>
        /// Returns the site's top-level categories as listed by /sites/{site}/categories, with only
        /// the fields that listing returns, or null on any non-OK status.
        /// </summary>
        public static List<Category> GetSiteCategories(string site)
        {
            IRestResponse restResponse = new MELIAuthentication().GetMeliAPI().Get(string.Format("/sites/{0}/categories", site));
            if (restResponse.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<List<Category>>(restResponse.Content);
        }

        /// <summary>
        /// Replaces attributes with the list from /categories/{id}/attributes. On a non-OK status
        /// it leaves attributes as it was and reports nothing, so a caller cannot tell a failed
        /// load from an unchanged one.
        /// </summary>
        public void LoadAttributes()
        {
            IRestResponse restResponse = new MELIAuthentication().GetMeliAPI().Get(string.Format("/categories/{0}/attributes", this.id));
            if (restResponse.StatusCode == HttpStatusCode.OK)
            {
                this.attributes = JsonConvert.DeserializeObject<List<Attribute>>(restResponse.Content);
            }
        }

        /// <summary>
        /// Downloads a site's categories with a raw HttpWebRequest instead of the MeliAPI client,
        /// using a URL template and header value from EmbeddedStringTable. It builds the list from
        /// each element of the returned JSON array. No status check is made here, because
        /// GetResponse throws WebException on an error status.
        /// </summary>
        public static List<Category> LoadCategories(string site)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format(EmbeddedStringTable.GetString(958746879), site));
            request.Headers.Add(HttpRequestHeader.AcceptEncoding, EmbeddedStringTable.GetString(958746931));
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream stream = response.GetResponseStream();
            // When ContentEncoding, lower-cased, contains the first table string, the stream is
            // wrapped in GZipStream. Otherwise, if it contains the second, it is wrapped in
            // DeflateStream; any other encoding is read unchanged.
            if (response.ContentEncoding.ToLower().Contains(EmbeddedStringTable.GetString(958746926)))
            {
                stream = new GZipStream(stream, CompressionMode.Decompress);
            }
            else if (response.ContentEncoding.ToLower().Contains(EmbeddedStringTable.GetString(958746897)))
            {
                stream = new DeflateStream(stream, CompressionMode.Decompress);
            }
            // The whole body is read as UTF-8 before the response and stream are closed, so
            // nothing is read from them afterwards.
            string content = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            response.Close();
            stream.Close();
            // Deserialized as object, Newtonsoft.Json yields a JToken, which the enumerable call
            // site converts to IEnumerable so each array element can be visited.
            object json = JsonConvert.DeserializeObject<object>(content);
            List<Category> categories = new List<Category>();
            // Each call site is created only while its static field is still null, then reused by
            // later iterations and later calls.
            if (WebCallSites.enumerableSite == null)
            {
                WebCallSites.enumerableSite = CallSite<Func<CallSite, object, IEnumerable>>.Create(
                    Binder.Convert(CSharpBinderFlags.None, typeof(IEnumerable), typeof(Category)));
            }
            foreach (object item in WebCallSites.enumerableSite.Target(WebCallSites.enumerableSite, json))
            {
                if (WebCallSites.addItemSite == null)
                {
                    WebCallSites.addItemSite = CallSite<Action<CallSite, List<Category>, object>>.Create(
                        Binder.InvokeMember(CSharpBinderFlags.ResultDiscarded, EmbeddedStringTable.GetString(958746887), null, typeof(Category), new CSharpArgumentInfo[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null),
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
                }
                if (WebCallSites.deserializeObjectSite == null)
                {
                    WebCallSites.deserializeObjectSite = CallSite<Func<CallSite, Type, object, object>>.Create(
                        Binder.InvokeMember(CSharpBinderFlags.None, EmbeddedStringTable.GetString(958746889), new Type[] { typeof(Category) }, typeof(Category), new CSharpArgumentInfo[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType | CSharpArgumentInfoFlags.IsStaticType, null),
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
                }
                if (WebCallSites.toStringSite == null)
                {
                    WebCallSites.toStringSite = CallSite<Func<CallSite, object, object>>.Create(
                        Binder.InvokeMember(CSharpBinderFlags.None, EmbeddedStringTable.GetString(958746977), null, typeof(Category), new CSharpArgumentInfo[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
                }
                if (WebCallSites.getMemberSite == null)
                {
                    WebCallSites.getMemberSite = CallSite<Func<CallSite, object, object>>.Create(
                        Binder.GetMember(CSharpBinderFlags.None, EmbeddedStringTable.GetString(958746960), typeof(Category), new CSharpArgumentInfo[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
                }
                // Each element passes through three dynamic steps. First a member named by a table
                // string is read; then a parameterless method named by another table string is
                // invoked on that value; then the result goes to a static JsonConvert method named
                // by a third.
                object member = WebCallSites.getMemberSite.Target(WebCallSites.getMemberSite, item);
                object text = WebCallSites.toStringSite.Target(WebCallSites.toStringSite, member);
                // typeof(JsonConvert) is flagged IsStaticType, so the binder resolves a static
                // member of JsonConvert with Category as its type argument, rather than a method
                // on a Type object.
                object category = WebCallSites.deserializeObjectSite.Target(WebCallSites.deserializeObjectSite, typeof(JsonConvert), text);
                // The list is bound by its compile-time type List<Category> and the value by its
                // runtime type. A value that fits no overload of the bound member fails here with
                // a binder exception.
                WebCallSites.addItemSite.Target(WebCallSites.addItemSite, categories, category);
            }
            return categories;
        }

        /// <summary>
        /// Performs the same download and decompression as LoadCategories but does no parsing. It
        /// writes the decoded text to the file path from EmbeddedStringTable, replacing any
        /// existing file, and LoadCategoriesFromFile later reads that same path.
        /// </summary>
        public static void GetCategories(string site)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format(EmbeddedStringTable.GetString(958746879), site));
            request.Headers.Add(HttpRequestHeader.AcceptEncoding, EmbeddedStringTable.GetString(958746931));
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream stream = response.GetResponseStream();
            if (response.ContentEncoding.ToLower().Contains(EmbeddedStringTable.GetString(958746926)))
            {
                stream = new GZipStream(stream, CompressionMode.Decompress);
            }
            else if (response.ContentEncoding.ToLower().Contains(EmbeddedStringTable.GetString(958746897)))
            {
                stream = new DeflateStream(stream, CompressionMode.Decompress);
            }
            string content = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            response.Close();
            stream.Close();
            File.WriteAllText(EmbeddedStringTable.GetString(958746948), content);
        }

        /// <summary>
        /// Reads the file written by GetCategories and builds categories the same way as
        /// LoadCategories, using its own FileCallSites cache. If the file does not exist,
        /// File.ReadAllText throws FileNotFoundException, so GetCategories must have run first.
        /// </summary>
        public static List<Category> LoadCategoriesFromFile()
        {
            object json = JsonConvert.DeserializeObject<object>(File.ReadAllText(EmbeddedStringTable.GetString(958746948)));
            List<Category> categories = new List<Category>();
            if (FileCallSites.enumerableSite == null)
            {
                FileCallSites.enumerableSite = CallSite<Func<CallSite, object, IEnumerable>>.Create(
                    Binder.Convert(CSharpBinderFlags.None, typeof(IEnumerable), typeof(Category)));
            }
            foreach (object item in FileCallSites.enumerableSite.Target(FileCallSites.enumerableSite, json))
            {
                if (FileCallSites.addItemSite == null)
                {
                    FileCallSites.addItemSite = CallSite<Action<CallSite, List<Category>, object>>.Create(
                        Binder.InvokeMember(CSharpBinderFlags.ResultDiscarded, EmbeddedStringTable.GetString(958746887), null, typeof(Category), new CSharpArgumentInfo[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null),
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
                }
                if (FileCallSites.deserializeObjectSite == null)
                {
                    FileCallSites.deserializeObjectSite = CallSite<Func<CallSite, Type, object, object>>.Create(
                        Binder.InvokeMember(CSharpBinderFlags.None, EmbeddedStringTable.GetString(958746889), new Type[] { typeof(Category) }, typeof(Category), new CSharpArgumentInfo[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType | CSharpArgumentInfoFlags.IsStaticType, null),
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
                }
                if (FileCallSites.toStringSite == null)
                {
                    FileCallSites.toStringSite = CallSite<Func<CallSite, object, object>>.Create(
                        Binder.InvokeMember(CSharpBinderFlags.None, EmbeddedStringTable.GetString(958746977), null, typeof(Category), new CSharpArgumentInfo[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
                }
                if (FileCallSites.getMemberSite == null)
                {
                    FileCallSites.getMemberSite = CallSite<Func<CallSite, object, object>>.Create(
                        Binder.GetMember(CSharpBinderFlags.None, EmbeddedStringTable.GetString(958746960), typeof(Category), new CSharpArgumentInfo[]
                        {
                            CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                        }));
                }
                object member = FileCallSites.getMemberSite.Target(FileCallSites.getMemberSite, item);
                object text = FileCallSites.toStringSite.Target(FileCallSites.toStringSite, member);
                object category = FileCallSites.deserializeObjectSite.Target(FileCallSites.deserializeObjectSite, typeof(JsonConvert), text);
                FileCallSites.addItemSite.Target(FileCallSites.addItemSite, categories, category);
            }
            return categories;
        }

        /// <summary>
        /// Binder call sites for LoadCategories, filled lazily and kept for the life of the
        /// process. FileCallSites holds a separate set, built from the same binders, for
        /// LoadCategoriesFromFile.
        /// </summary>
        private static class WebCallSites
        {
            public static CallSite<Func<CallSite, object, object>> getMemberSite;

            public static CallSite<Func<CallSite, object, object>> toStringSite;

            public static CallSite<Func<CallSite, Type, object, object>> deserializeObjectSite;

            public static CallSite<Action<CallSite, List<Category>, object>> addItemSite;

            public static CallSite<Func<CallSite, object, IEnumerable>> enumerableSite;
        }

        private static class FileCallSites
        {
            public static CallSite<Func<CallSite, object, object>> getMemberSite;

            public static CallSite<Func<CallSite, object, object>> toStringSite;

            public static CallSite<Func<CallSite, Type, object, object>> deserializeObjectSite;

            public static CallSite<Action<CallSite, List<Category>, object>> addItemSite;

            public static CallSite<Func<CallSite, object, IEnumerable>> enumerableSite;
        }
    }
}
