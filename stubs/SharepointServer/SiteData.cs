/*
 * Stand-in for the content side of a team site behind its Lists and Views web services: the lists,
 * their field schemas, views and items, held in memory after loading them from a plain XML data
 * file (SharepointLists.xml beside the server), together with the forms logon user. It builds the
 * reply elements of GetListCollection, GetList, GetViewCollection and GetListItems from what it
 * holds; GetListItems picks the rows and ows_ attributes from the stored items and the view or
 * fields asked for.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SharepointServer
{
	/// <summary>
	/// The lists of one site and the user allowed to log on to it.
	/// </summary>
	public class SiteData
	{
		/// <summary>
		/// Namespace of the list, view and field elements in the services' replies.
		/// </summary>
		public static readonly XNamespace Soap = "http://schemas.microsoft.com/sharepoint/soap/";
		static readonly XNamespace Rowset = "urn:schemas-microsoft-com:rowset";
		static readonly XNamespace Row = "#RowsetSchema";

		readonly List<XElement> mLists = new List<XElement>();

		/// <summary>
		/// Loads the site from a data file: a Site element holding an optional User (Name,
		/// Password) and List elements with Field, View (FieldRef children) and Item children.
		/// </summary>
		public SiteData(string dataFile)
		{
			XElement site = XDocument.Load(dataFile).Root;
			XElement user = site.Element("User");
			if (user != null)
			{
				UserName = (string)user.Attribute("Name");
				Password = (string)user.Attribute("Password");
			}
			foreach (XElement list in site.Elements("List"))
			{
				int id = 0;
				foreach (XElement item in list.Elements("Item"))
				{
					// Items without an ID are numbered after the highest one seen so far.
					if (item.Attribute("ID") == null)
					{
						item.SetAttributeValue("ID", (id + 1).ToString(CultureInfo.InvariantCulture));
					}
					id = Math.Max(id, (int)item.Attribute("ID"));
				}
				mLists.Add(list);
			}
		}

		/// <summary>
		/// Gets or sets the forms logon user name; with none, the site is not in forms mode and
		/// asks no credentials.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Gets or sets the forms logon password.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// The Lists element with one List (ID, Title, Description, ItemCount) per list.
		/// </summary>
		public XElement GetListCollection()
		{
			return new XElement(Soap + "Lists", mLists.Select(listHeader));
		}

		/// <summary>
		/// The List element of the named list with its Fields schema.
		/// </summary>
		public XElement GetList(string listName)
		{
			XElement list = findList(listName);
			XElement reply = listHeader(list);
			reply.Add(new XElement(Soap + "Fields", list.Elements("Field").Select(field => new XElement(Soap + "Field", field.Attributes()))));
			return reply;
		}

		/// <summary>
		/// The Views element with one View (Name, DisplayName, DefaultView) per view of the list.
		/// </summary>
		public XElement GetViewCollection(string listName)
		{
			XElement list = findList(listName);
			return new XElement(Soap + "Views", list.Elements("View").Select(view => new XElement(Soap + "View",
				view.Attributes(),
				new XAttribute("Type", "HTML"),
				new XAttribute("Url", "Lists/" + (string)list.Attribute("Title") + "/" + (string)view.Attribute("DisplayName") + ".aspx"))));
		}

		/// <summary>
		/// The listitems element: an rs:data holding one z:row per item of the view (the default
		/// view when viewName is empty), up to rowLimit rows (else the view's RowLimit, else all).
		/// Each row has ows_ID and an ows_ attribute for every field asked for (fieldNames, else
		/// the view's FieldRefs) that the item has a value for; dates are written in UTC when
		/// dateInUtc is set, else in the server's local time.
		/// </summary>
		public XElement GetListItems(string listName, string viewName, IList<string> fieldNames, int? rowLimit, bool dateInUtc)
		{
			XElement list = findList(listName);
			XElement view;
			if (string.IsNullOrEmpty(viewName))
			{
				view = list.Elements("View").FirstOrDefault(v => (string)v.Attribute("DefaultView") == "TRUE") ?? list.Elements("View").FirstOrDefault();
			}
			else
			{
				view = list.Elements("View").FirstOrDefault(v => sameId((string)v.Attribute("Name"), viewName));
				if (view == null)
				{
					throw new ArgumentException("The view " + viewName + " does not exist in the list " + listName + ".");
				}
			}

			if (fieldNames == null || fieldNames.Count == 0)
			{
				fieldNames = view == null ? list.Elements("Field").Select(f => (string)f.Attribute("Name")).ToList()
					: view.Elements("FieldRef").Select(f => (string)f.Attribute("Name")).ToList();
			}
			if (!fieldNames.Contains("ID"))
			{
				fieldNames = new[] { "ID" }.Concat(fieldNames).ToList();
			}
			if (rowLimit == null && view != null && view.Attribute("RowLimit") != null)
			{
				rowLimit = (int)view.Attribute("RowLimit");
			}

			List<XElement> rows = new List<XElement>();
			foreach (XElement item in list.Elements("Item"))
			{
				if (rowLimit != null && rows.Count >= rowLimit.Value)
				{
					break;
				}
				XElement row = new XElement(Row + "row");
				foreach (string name in fieldNames)
				{
					string value = (string)item.Attribute(name);
					if (string.IsNullOrEmpty(value))
					{
						continue;
					}
					XElement field = list.Elements("Field").FirstOrDefault(f => (string)f.Attribute("Name") == name);
					if (field != null && (string)field.Attribute("Type") == "DateTime")
					{
						DateTime date = XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc);
						value = dateInUtc ? date.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)
							: date.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
					}
					row.SetAttributeValue("ows_" + name, value);
				}
				rows.Add(row);
			}

			return new XElement(Soap + "listitems",
				new XAttribute(XNamespace.Xmlns + "rs", Rowset.NamespaceName),
				new XAttribute(XNamespace.Xmlns + "z", Row.NamespaceName),
				new XElement(Rowset + "data", new XAttribute("ItemCount", rows.Count), rows));
		}

		XElement listHeader(XElement list)
		{
			return new XElement(Soap + "List",
				new XAttribute("ID", (string)list.Attribute("ID")),
				new XAttribute("Title", (string)list.Attribute("Title")),
				new XAttribute("Description", (string)list.Attribute("Description") ?? string.Empty),
				new XAttribute("BaseType", "0"),
				new XAttribute("ServerTemplate", "100"),
				new XAttribute("ItemCount", list.Elements("Item").Count()));
		}

		/// <summary>
		/// Finds a list by its ID (braces optional, any case) or its title, as the Lists service
		/// accepts both.
		/// </summary>
		XElement findList(string listName)
		{
			XElement list = mLists.FirstOrDefault(l => sameId((string)l.Attribute("ID"), listName))
				?? mLists.FirstOrDefault(l => string.Equals((string)l.Attribute("Title"), listName, StringComparison.OrdinalIgnoreCase));
			if (list == null)
			{
				throw new ArgumentException("List does not exist: " + listName);
			}
			return list;
		}

		static bool sameId(string id, string name)
		{
			return id != null && name != null && string.Equals(id.Trim('{', '}'), name.Trim('{', '}'), StringComparison.OrdinalIgnoreCase);
		}
	}
}
