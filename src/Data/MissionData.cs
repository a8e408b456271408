/*
 * Builds a mission record from a Hashtable, such as one decoded from JSON. Its properties are set
 * only inside the class: Create fills them all, and SetAnsweredCorrectly changes AnsweredCorrectly
 * afterwards. Create parses the month/day/year date into ticks and copies text fields through
 * GetHashString. It copies nested image tables through GetHashTable, and reads the per-answer
 * images and tracking ids only for poll missions.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using System;

namespace Data
{
    public class MissionData
    {
        /// <summary>
        /// Compared case-sensitively with the "type" entry in Create. Any other value, including a
        /// missing one, leaves Type at its default and skips the poll-only fields.
        /// </summary>
        public const string IDENTITY = "identity";
        public const string POLL = "poll";

        public MissionData()
        {
        }

        /// Datasource identifier, "server" when not given
        public string Datasource { get; private set; }

        /// Content version number
        public string Version { get; private set; }

        /// Mission identifier
        public string Id { get; private set; }

        /// <summary>
        /// Identity is the first member, so it is the default value of Type when Create matches
        /// neither constant.
        /// </summary>
        public enum MissionType { Identity, Poll }
        /// Mission type
        public MissionType Type { get; private set; }

        /// Mission title
        public string Title { get; private set; }
        /// Mission title #2
        public string Title_2 { get; private set; }

        /// Mission intro text
        public string Intro { get; private set; }

        /// Mission images
        public System.Collections.Hashtable Images { get; private set; }
        /// <summary>
        /// Filled only for poll missions. For any other type these three tables stay null, whereas
        /// Images is an empty Hashtable when its key is absent.
        /// </summary>
        public System.Collections.Hashtable Answer0Images { get; private set; }
        public System.Collections.Hashtable Answer1Images { get; private set; }
        public System.Collections.Hashtable Answer2Images { get; private set; }

        public string Answer0Caption { get; private set; }
        public string Answer1Caption { get; private set; }
        public string Answer2Caption { get; private set; }

        public string Copy { get; private set; }
        public string[] Answers { get; private set; }

        /// Mission reward
        public string Reward { get; private set; }

        /// Time to answer the question
        public string TimeInSeconds { get; private set; }

        public string Count { get; private set; }

        /// Mission notification
        public string Notification { get; private set; }

        /// Identifier of expected answer
        public string CorrectAnswer { get; private set; }
        /// <summary>
        /// Ticks of midnight on the parsed date, from a DateTime with no time zone attached.
        /// </summary>
        public long DateAvailable { get; private set; }

        public string CorrectTitle { get; private set; }
        public string CorrectCopy { get; private set; }

        public string TrackingId { get; private set; }
        public string TrackingAnswer0Id { get; private set; }
        public string TrackingAnswer1Id { get; private set; }
        public string TrackingAnswer2Id { get; private set; }

        public string EnergonColor { get; private set; }

        public bool AnsweredCorrectly { get; private set; }

        public void SetAnsweredCorrectly(bool b)
        {
            AnsweredCorrectly = b;
        }

        /// <summary>
        /// Joins a prefix and the mission id, e.g. type "icon" and Id "42" give "icon_42".
        /// </summary>
        public string GetImageName(string type)
        {
            return type + "_" + Id;
        }

        public static MissionData Create(Hashtable table)
        {
            var md = new MissionData();
            // date_available must be month/day/year, so "3/14/2015" gives month 3, day 14, year
            // 2015. A missing key, fewer than three parts, a non-numeric part or an impossible
            // date makes Create throw before any other field is read.
            string dateAvailable = md.GetHashString(table, "date_available");
            string[] components = dateAvailable.Split(new char[] { '/' });
            int month = int.Parse(components[0]);
            int day = int.Parse(components[1]);
            int year = int.Parse(components[2]);
            var dateTime = new DateTime(year, month, day);

            md.DateAvailable = dateTime.Ticks;

            // GetHashString returns an empty string for a missing key, so an absent datasource and
            // an empty one both fall back to "server".
            string datasource = md.GetHashString(table, "datasource");
            if (string.Equals(datasource, string.Empty))
            {
                md.Datasource = "server";
            }
            else
            {
                md.Datasource = datasource;
            }          
            md.Version = md.GetHashString(table, "version");
            md.Id = md.GetHashString(table, "id");
            md.Title = md.GetHashString(table, "title_2");
            md.Title_2 = md.GetHashString(table, "title");
            md.Intro = md.GetHashString(table, "intro_copy");
            md.Images = md.GetHashTable(table, "image");
            md.Reward = md.GetHashString(table, "reward");
            md.TimeInSeconds = md.GetHashString(table, "time");
            md.Count = md.GetHashString(table, "count");
            md.Notification = md.GetHashString(table, "notification");
            md.Copy = md.GetHashString(table, "copy");
            md.CorrectAnswer = md.GetHashString(table, "correct_answer");
            md.CorrectTitle = md.GetHashString(table, "correct_title");
            md.CorrectCopy = md.GetHashString(table, "correct_copy");
            md.EnergonColor = md.GetHashString(table, "color");
            md.TrackingId = md.GetHashString(table, "tracking_id");

            // answers must be present as an ArrayList whose elements are all strings. A missing
            // entry leaves null and the next line throws, and a non-string element makes ToArray
            // throw.
            var answers = table["answers"] as ArrayList;
            md.Answers = answers.ToArray(typeof(string)) as string[];

            string type = md.GetHashString(table, "type");
            if (type == IDENTITY)
                md.Type = MissionType.Identity;
            else if (type == POLL)
            {
                md.Type = MissionType.Poll;
                md.Answer0Images = md.GetHashTable(table, "answer_0_image");
                md.Answer1Images = md.GetHashTable(table, "answer_1_image");
                md.Answer2Images = md.GetHashTable(table, "answer_2_image");

                md.TrackingAnswer0Id = md.GetHashString(table, "tracking_answer0_id");
                md.TrackingAnswer1Id = md.GetHashString(table, "tracking_answer1_id");
                md.TrackingAnswer2Id = md.GetHashString(table, "tracking_answer2_id");

            }

            return md;
        }

        /// <summary>
        /// Any present value is converted with ToString, so a number in the table becomes its text.
        /// A missing key gives an empty string rather than null.
        /// </summary>
        string GetHashString(Hashtable table, string key)
        {
            if (table.ContainsKey(key))
                return table[key].ToString();
            return string.Empty;
        }

        /// <summary>
        /// A missing key gives a new empty Hashtable, while a present value that is not a Hashtable
        /// gives null through the as cast.
        /// </summary>
        Hashtable GetHashTable(Hashtable table, string key)
        {
            if (table.ContainsKey(key))
                return table[key] as Hashtable;
            return new Hashtable();
        }

        public override string ToString()
        {
            return string.Format("[MissionData: Version={0}, Id={1}, Type={2}, Title={3}, Title_2={4}, Intro={5}, Reward={6}, Notification={7}, Images={8}, Copy={9}, Answers={10}, CorrectAnswer={11}, Datasource={12}]", Version, Id, Type, Title, Title_2, Intro, Reward, Notification, Images, Copy, Answers, CorrectAnswer, Datasource);
        }
    }
}
