/*
 * Bundles a gallery's version, notification text, albums and item count; Create is the only place
 * the private setters are filled.
 */
using System;

namespace Data
{
	public class GalleryData
	{
		public GalleryData() {}
			
		public Album[] Albums { get; private set; }		
		public string Notification { get; private set; }		
		public string Version { get; private set; }		
		public int ItemCount { get; private set; }

        public static GalleryData Create (string version, string notification, Album[] albums, int itemCount = 0) 
		{
			return new GalleryData{ Version = version, Notification = notification, Albums = albums, ItemCount = itemCount};
		}
		
		public override string ToString ()
		{
			// Albums.Length throws when Albums is null.
			return string.Format ("[GalleryData: Albums={0}, Album Length={1}, Notification={2}, Version={3}]", Albums, Albums.Length, Notification, Version);
		}
	}
}
