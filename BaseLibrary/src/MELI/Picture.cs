/*
 * Describes a picture and works with the pictures endpoints. Upload posts raw bytes and copies the
 * returned id into this instance, and LinkToListing attaches a picture id to an item. A local Uri
 * supplies fileName. IsRGB decodes bytes into a Bitmap and classifies its color format, so callers
 * can test an image before uploading it.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;

namespace BaseLibrary.MELI
{
	public sealed class Picture
	{
		public Picture()
		{
		}
		public Picture(Uri uri)
		{
			this.uri = uri;
		}

		public Picture(string fileName)
		{
			// UriKind.Absolute makes a relative path throw UriFormatException, so a full path such
			// as C:\img\a.jpg is needed.
			uri = new Uri(fileName, UriKind.Absolute);
		}

		public string source { get; set; }
		public string id { get; set; }
		public string url { get; set; }
		public string secure_url { get; set; }
		public string size { get; set; }
		public string max_size { get; set; }
		public string quality { get; set; }

		public Uri uri { get; set; }

		public string fileName
		{
			get
			{
				if (uri == null)
					return string.Empty;

				return uri.Segments[uri.Segments.Length - 1];
			}
		}

		public void Upload(string access_token, byte[] pictureBytes, string contentType)
		{
			IRestResponse irResponse = new MELIAuthentication().GetMeliAPI().PostFile("/pictures",
																					   new List<Parameter>() {
																					   new Parameter("access_token", access_token, ParameterType.UrlSegment)},
																					   pictureBytes, contentType);
			// Only a Created reply updates id; any other status leaves id as it was.
			if (irResponse.StatusCode == System.Net.HttpStatusCode.Created)
			{
				Picture pic = JsonConvert.DeserializeObject<Picture>(irResponse.Content);
				id = pic.id;
			}
		}

		public void LinkToListing(string access_token, string item_id, string picture_id)
		{
			// The picture id travels in an IdWrapper body, and the reply is not passed back to the
			// caller.
			new MELIAuthentication().GetMeliAPI().Post("/items/" + item_id + "/pictures",
																					   new List<Parameter>() {
																					   new Parameter("access_token", access_token, ParameterType.UrlSegment)},
																					   new IdWrapper<string>(picture_id));
		}
		/// <summary>
		/// Image Color Format.
		/// </summary>
		public enum ImageColorFormat
		{
			Rgb,
			Cmyk,
			Indexed,
			Grayscale
		}
		public static bool IsRGB(byte[] bytes)
		{
			// Call GetImageColorFormat method
			ImageColorFormat imageFormat = GetImageColorFormat(bytes);

			// Returns true only for the 'Rgb' color format
			return imageFormat == ImageColorFormat.Rgb;
		}
		/// <summary>
		/// Gets the color format of the image.
		/// </summary>
		/// <returns>Color format of the image.</returns>
		private static ImageColorFormat GetImageColorFormat(byte[] p)
		{
			// The converter decodes the bytes into a Bitmap; bytes that are not an image make this
			// throw.
			Bitmap imageToAnalyse = (Bitmap)TypeDescriptor.GetConverter(typeof(Bitmap)).ConvertFrom(p);
			ImageFlags flags = (ImageFlags)imageToAnalyse.Flags;
			// Color space flags are checked before the pixel format, and CMYK or YCCK before gray,
			// so an image flagged both ways counts as Cmyk.
			if ((flags & ImageFlags.ColorSpaceCmyk) == ImageFlags.ColorSpaceCmyk ||
				(flags & ImageFlags.ColorSpaceYcck) == ImageFlags.ColorSpaceYcck)
				return ImageColorFormat.Cmyk;

			if ((flags & ImageFlags.ColorSpaceGray) == ImageFlags.ColorSpaceGray)
				return ImageColorFormat.Grayscale;

			// Pixel format checks run in this order: one exact value gives Cmyk, a set 0x10000 bit
			// gives Indexed, another exact value gives Grayscale, and anything left is Rgb.
			int format = (int)imageToAnalyse.PixelFormat;
			if (format == 8207)
				return ImageColorFormat.Cmyk;

			if ((format & 0x10000) != 0)
				return ImageColorFormat.Indexed;

			if (format == 0x1004)
				return ImageColorFormat.Grayscale;

			return ImageColorFormat.Rgb;
		}
	}
}
