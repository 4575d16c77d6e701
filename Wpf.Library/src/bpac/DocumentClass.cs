// Stand-in for the b-PAC Document and Object COM classes (Brother label printers): there is no COM
// here, so the program creates this class, which records each label it was asked to print.
using System.Collections.Generic;
using System.IO;

namespace bpac
{
	/// <summary>
	/// A label as it would have reached the printer: the label file, the texts set on its objects
	/// and the copies.
	/// </summary>
	public class PrintJob
	{
		public string FilePath { get; set; }

		public string DocName { get; set; }

		public int Copies { get; set; }

		public PrintOptionConstants Options { get; set; }

		public IDictionary<string, string> Texts { get; set; }
	}

	public class ObjectClass : Object
	{
		public string Text { get; set; }
	}

	public class DocumentClass : IDocument
	{
		private static readonly List<PrintJob> _printed = new List<PrintJob>();

		private readonly Dictionary<string, ObjectClass> _objects = new Dictionary<string, ObjectClass>();
		private string _filePath;
		private string _docName;

		/// <summary>Every label printed in this process, oldest first.</summary>
		public static IList<PrintJob> PrintedJobs
		{
			get { lock (_printed) return _printed.ToArray(); }
		}

		public static void ClearPrintedJobs()
		{
			lock (_printed) _printed.Clear();
		}

		public bool Open(string filePath)
		{
			if (!File.Exists(filePath))
				return false;
			_filePath = filePath;
			_objects.Clear();
			return true;
		}

		public bool Close()
		{
			_filePath = null;
			return true;
		}

		public Object GetObject(string objName)
		{
			if (_filePath == null)
				return null;
			ObjectClass obj;
			if (!_objects.TryGetValue(objName, out obj))
			{
				obj = new ObjectClass();
				_objects.Add(objName, obj);
			}
			return obj;
		}

		public bool StartPrint(string docName, PrintOptionConstants option)
		{
			_docName = docName;
			return _filePath != null;
		}

		public bool PrintOut(int copyCount, PrintOptionConstants option)
		{
			if (_filePath == null)
				return false;
			Dictionary<string, string> texts = new Dictionary<string, string>();
			foreach (KeyValuePair<string, ObjectClass> obj in _objects)
			{
				if (obj.Value.Text != null)
					texts.Add(obj.Key, obj.Value.Text);
			}
			lock (_printed) _printed.Add(new PrintJob { FilePath = _filePath, DocName = _docName, Copies = copyCount, Options = option, Texts = texts });
			return true;
		}

		public bool EndPrint()
		{
			return true;
		}

		public bool SetMarginLeftRight(int left, int right)
		{
			return _filePath != null;
		}
	}
}
