/*
 * Turns a decoded JSON-style Hashtable into ad records. AdvertisingDataCollection.Create reads the
 * top-level version and the "ads" list and hands each list entry to AdvertisingData.Create, which
 * copies named fields into properties. Setters are private, so Create is the only way the values
 * get filled.
 */
using System;
using System.Collections;

namespace Data
{
	public class AdvertisingDataCollection
	{
		public AdvertisingDataCollection ()
		{

		}
		
		public string Version { get; private set; }
		public AdvertisingData[] Ads { get; private set; }

		public static AdvertisingDataCollection Create (Hashtable table)
		{
			AdvertisingDataCollection data = new AdvertisingDataCollection();
			
			data.Version = table["version"] as string;
			
			ArrayList ads = (table["ads"] as ArrayList);
			// A missing or non-list "ads" value leaves ads null and Count throws; a list entry
			// that is not a Hashtable becomes null and fails inside AdvertisingData.Create.
			AdvertisingData[] dataArray = new AdvertisingData[ads.Count];
			
			Hashtable adHash = null;
			
			for (int i = 0; i < ads.Count; i++) {
				adHash = (ads[i] as Hashtable);
				dataArray[i] = AdvertisingData.Create(adHash);
			}
			
			data.Ads = dataArray;
			return data;
		}

		public override string ToString ()
		{
			string adDataText = string.Empty;
			
			foreach (AdvertisingData data in Ads) {
				adDataText += data;
			}
			
			return string.Format ("[AdvertisingDataCollection: Version={0}, Ads={1}]", Version, adDataText);
		}	

	}

	public class AdvertisingData
	{
		public AdvertisingData ()
		{

		}

		public string Id { get; private set; }
		public string Title { get; private set; }
		public string Version { get; private set; }
		public string Datasource { get; private set; }
		public int Reward { get; private set; }
		public string MissionId { get; private set; }
		public string TrackingId { get; private set; }
		public string InternalLink { get; private set; }
		public string ExternalLink { get; private set; }
		public string ImageFull { get; private set; }
		public string ImageThumb { get; private set; }

		public static AdvertisingData Create (Hashtable table)
		{
			AdvertisingData data = new AdvertisingData();

			// datasource is the one optional field and defaults to an empty string; the other
			// string fields, read with as, become null when missing or not strings.
			if (table.ContainsKey("datasource")) {
				data.Datasource = table["datasource"] as string;
			} else {
				data.Datasource = string.Empty;
			}

			data.Id = table["id"] as string;
			data.Title = table["title"] as string;
			data.Version = table["version"] as string;
			// reward must arrive as a string of digits: a number value or a missing key yields
			// null through as, and int.Parse then throws.
			data.Reward = int.Parse(table["reward"] as string);
			data.MissionId = table["mission_id"] as string;
			data.TrackingId = table["tracking_id"] as string;
			data.InternalLink = table["internal_link"] as string;
			data.ExternalLink = table["external_link"] as string;

			// image must be a nested table with full and thumb entries; without it images is null
			// and the next line throws.
			Hashtable images = table["image"] as Hashtable;
			data.ImageFull = images["full"] as string;
			data.ImageThumb = images["thumb"] as string;

			return data;
		}

		public override string ToString ()
		{
			// Id, Title and Datasource are not part of this text.
			return string.Format ("[AdvertisingData: Version={0}, Reward={1}, MissionId={2}, InternalLink={3}, ExternalLink={4}, ImageFull={5}, ImageThumb={6}, TrackingId={7}]",
					Version, Reward, MissionId, InternalLink, ExternalLink, ImageFull, ImageThumb, TrackingId);
		}
	}
}
