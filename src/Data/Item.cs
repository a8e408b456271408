/*
 * Turns one gallery entry's Hashtable into an Item. Create decides the data source, maps the
 * "type" string to ItemType through GetType, then copies only the fields that type uses, keeping
 * the raw table in Hash. Fields a type does not use stay null.
 */
using System;
using System.Collections;

namespace Data
{
	public class Item
	{		
		#region Consts
		
		public const string DATA_SOURCE = "datasource";
		public const string RESOURCE = "resources";
		public const string LOCAL = "local";
		public const string SERVER = "server";

		#endregion
		
		public enum ItemType {
			Photo,
			Video,
			Bio,
			Toy,
			More
		};
		
		public Item ()
		{
		}
		
		public string Version { get; private set; }
		public string Id { get; private set; }
		public string Title { get; private set; }
		public string Description { get; private set; }
		public string Source { get; private set; }
		public int Index { get; set; }
		public int AlbumIndex { get; set; }
		public Hashtable Images { get; private set; }
		public ArrayList ExtraImages { get; private set; }
		public string Path { get; private set; }		
		public Hashtable Hash { get; private set; }
		public ItemType Type { get; private set; }
		
		public static Item Create (Hashtable table, string dataSource, int index = 0, int albumIndex = 0) 
		{
			Item item = new Item();
			
			string itemDataSource = table[Item.DATA_SOURCE] as string;

			// An item's own datasource wins over the value passed in from its album; only a
			// missing or non-string value falls back.
			if (itemDataSource != null) {
				item.Source = itemDataSource;
			} else {
				item.Source = dataSource;
			}
			
			item.Hash = table;
			item.Index = index;
			item.AlbumIndex = albumIndex;
			
			item.Version = table["version"] as string;
			item.Id = table["id"] as string;
			item.Title = table["title"] as string;
			item.Type = GetType(table["type"] as string);

			switch (item.Type)
			{
				case ItemType.Bio:
					item.Images = table["image"] as Hashtable;
					item.Description = table["copy"] as string;
					break;
				
				case ItemType.Photo:
					item.Images = table["image"] as Hashtable;
					break;
				
				case ItemType.Toy:
					item.Images = table["image"] as Hashtable;
					item.Description = table["description"] as string;
					
					// An absent extra_images key gives an empty list rather than null; a present
					// value that is not an ArrayList still yields null.
					if (table.ContainsKey("extra_images")) {
						item.ExtraImages = table["extra_images"] as ArrayList;
					} else {
						item.ExtraImages = new ArrayList();
					}
					break;
				
				case ItemType.Video:
					item.Images = table["image"] as Hashtable;
					item.Path = table["path"] as string;
					break;
				
				case ItemType.More:
					item.Images = table["image"] as Hashtable;
					// More items take their Path from android_link, where Video items use path.
					item.Path = table["android_link"] as string;
					break;
			}			
			
			return item;
		}
		
		/// <summary>
		/// Matches exact lowercase strings; anything else, including null or "Bio", becomes Photo.
		/// </summary>
		public static ItemType GetType (string type)
		{
			if (type == "bio") {
				return ItemType.Bio;
			}
			
			if (type == "photo") {
				return ItemType.Photo;
			}
			
			if (type == "toy") {
				return ItemType.Toy;
			}

			if (type == "video") {
				return ItemType.Video;
			}

			if (type == "more") {
				return ItemType.More;
			}

			return ItemType.Photo;
		}
		
		public override string ToString ()
		{			
			return string.Format ("[Item: Version={0}, Id={1}, Title={2}, Description={3}, Index={4}, AlbumIndex={5}, Images={6}, Path={7}, Hash={8}, Type={9}]",
					Version, Id, Title, Description, Index, AlbumIndex, Images, Path, Hash, Type);
		}
	}
}
