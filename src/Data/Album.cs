/*
 * Builds one album from its Hashtable, keeping the raw table in Hash and creating each entry
 * through Item.Create with the album's datasource, the item's position and this album's index.
 */
using System;
using System.Collections;

namespace Data
{
	public class Album
	{
		public Album ()
		{
		}
		
		public string Version { get; private set; }		
		public string Id { get; private set; }		
		public string Title { get; private set; }		
		public Item[] Items { get; private set; }
		public int Index { get; set; }		
		public Hashtable Hash { get; private set; }		
		
		public static Album Create (Hashtable table, string datasource, int index = 0)
		{
			Album album = new Album();		
			album.Hash = table;
			album.Index = index;
		
			// Direct string casts pass null for a missing key but throw InvalidCastException for a
			// value of another type.
			album.Version = (string)table["version"];
			album.Id = (string)table["id"];
			album.Title = (string)table["title"];
			
			ArrayList items = (table["items"] as ArrayList);
			Item[] itemArray = new Item[items.Count];
			for (int i = 0; i < items.Count; i++) {
				itemArray[i] = Item.Create(items[i] as Hashtable, datasource, i, index);
			}
			
			album.Items = itemArray;
			return album;
		}
			
		public override string ToString ()
		{			
			return string.Format ("[Album: Version={0}, Id={1}, Title={2}, Items={3}, Index={4}, Hash={5}]", 
					Version, Id, Title, Items, Index, Hash);
		}
	}
}
