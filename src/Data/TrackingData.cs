/*
 * Keeps fifteen integer interaction counters and persists them as a JSON object. Create builds an
 * instance from values that all default to zero, and Serialize writes every counter as a string
 * under its key. Save hands that text to FileUtility.Write at TRACKING_PATH. Deserialize decodes
 * such text and passes the counters to Create, requiring five keys and setting the other ten to
 * zero when absent. A new counter needs a key constant, a property, a Create parameter and
 * matching lines in Serialize and Deserialize.
 */
using UnityEngine;
using System.Collections;

namespace Data
{
    /// <summary>
    /// All setters are public, so counters can be changed on any instance between Create or
    /// Deserialize and Save.
    /// </summary>
    public class TrackingData
    {
        public TrackingData()
        {

        }

        /// <summary>
        /// These are the JSON property names in the saved file. Each must be distinct, because
        /// Serialize uses Hashtable.Add, which throws on a duplicate key. A renamed key no longer
        /// matches files written with the former name.
        /// </summary>
        private const string KEY_VOTE_COUNTER = "vote_counter";
        private const string KEY_NEXT_COUNTER = "next_counter";
        private const string KEY_RESET_COUNTER = "reset_counter";
        private const string KEY_SETTINGS_TOUCH_COUNTER = "settings_touch_counter";
        private const string KEY_PRODUCT_INTERACTION_COUNTER = "product_interaction_counter";
        private const string KEY_SWIPE_INTERACTION_COUNTER = "swipe_interaction_counter";
        private const string KEY_SCAN_TOUCH_COUNTER = "scan_touch_counter";
        private const string KEY_BOT_COMPLETED_COUNTER = "bot_completed_counter";
        private const string KEY_BOT_MOVE_COUNTER = "bot_move_counter";
        private const string KEY_BOT_CUSTOMIZED_COUNTER = "bot_customized_counter";
        private const string KEY_BOT_ADDED_COUNTER = "bot_added_counter";
        private const string KEY_AR_ACTIVATED_COUNTER = "ar_activated_counter";
        private const string KEY_AR_STOPPED_COUNTER = "ar_stopped_counter";
        private const string KEY_AR_ACTIVATE_GRIMLOCK_COUNTER = "ar_activate_grimlock_counter";
        private const string KEY_RECRUIT_MORE_COUNTER = "recruit_more_counter";

        public const string TRACKING_PATH = "data/tracking.json";

        public int VoteCounter { get; set; }
        public int NextCounter { get; set; }
        public int ResetCounter { get; set; }
        public int SettingsTouchCounter { get; set; }
        public int ProductInteractionCounter { get; set; }
        public int SwipeInteractionCounter { get; set; }
        public int ScanTouchCounter { get; set; }
        public int BotCompletedCounter { get; set; }
        public int BotMoveCounter { get; set; }
        public int BotCustomizedCounter { get; set; }
        public int BotAddedCounter { get; set; }
        public int ARActivatedCounter { get; set; }
        public int ARStoppedCounter { get; set; }
        public int ARActivateGrimlockCounter { get; set; }
        public int RecruitMoreCounter { get; set; }

        /// <summary>
        /// Every parameter defaults to zero, so Create() gives a fresh set of counters and named
        /// arguments can set any subset. For example, Create(nextCounter: 2) gives NextCounter 2
        /// and every other counter 0.
        /// </summary>
        public static TrackingData Create(int voteCounter = 0,
            int nextCounter = 0,
            int resetCounter = 0,
            int settingsTouchCounter = 0,
            int productInteractionCounter = 0,
            int swipeInteractionCounter = 0,
            int scanTouchCounter = 0,
            int botCompletedCounter = 0,
            int botMoveCounter = 0,
            int botCustomizedCounter = 0,
            int botAddedCounter = 0,
            int arActivatedCounter = 0,
            int arStoppedCounter = 0,
            int arActivateGrimlockCounter = 0,
            int recruitMoreCounter = 0)
        {
            var td = new TrackingData();
            td.VoteCounter = voteCounter;
            td.NextCounter = nextCounter;
            td.ResetCounter = resetCounter;
            td.SettingsTouchCounter = settingsTouchCounter;
            td.ProductInteractionCounter = productInteractionCounter;
            td.SwipeInteractionCounter = swipeInteractionCounter;
            td.ScanTouchCounter = scanTouchCounter;
            td.BotCompletedCounter = botCompletedCounter;
            td.BotMoveCounter = botMoveCounter;
            td.BotCustomizedCounter = botCustomizedCounter;
            td.BotAddedCounter = botAddedCounter;
            td.ARActivatedCounter = arActivatedCounter;
            td.ARStoppedCounter = arStoppedCounter;
            td.ARActivateGrimlockCounter = arActivateGrimlockCounter;
            td.RecruitMoreCounter = recruitMoreCounter;
            return td;
        }

        /// <summary>
        /// Serialize runs on each call, so the text passed on reflects the counter values at the
        /// moment Save runs.
        /// </summary>
        public void Save()
        {
            FileUtility.Write(TRACKING_PATH, Serialize()); 
        }

        public string Serialize()
        {
            var root = new Hashtable();
            root.Add(KEY_VOTE_COUNTER, VoteCounter.ToString());
            root.Add(KEY_NEXT_COUNTER, NextCounter.ToString());
            root.Add(KEY_RESET_COUNTER, ResetCounter.ToString());
            root.Add(KEY_SETTINGS_TOUCH_COUNTER, SettingsTouchCounter.ToString());
            root.Add(KEY_PRODUCT_INTERACTION_COUNTER, ProductInteractionCounter.ToString());
            root.Add(KEY_SWIPE_INTERACTION_COUNTER, SwipeInteractionCounter.ToString());
            root.Add(KEY_SCAN_TOUCH_COUNTER, ScanTouchCounter.ToString());
            root.Add(KEY_BOT_COMPLETED_COUNTER, BotCompletedCounter.ToString());
            root.Add(KEY_BOT_MOVE_COUNTER, BotMoveCounter.ToString());
            root.Add(KEY_BOT_CUSTOMIZED_COUNTER, BotCustomizedCounter.ToString());
            root.Add(KEY_BOT_ADDED_COUNTER, BotAddedCounter.ToString());
            root.Add(KEY_AR_ACTIVATED_COUNTER, ARActivatedCounter.ToString());
            root.Add(KEY_AR_STOPPED_COUNTER, ARStoppedCounter.ToString());
            root.Add(KEY_AR_ACTIVATE_GRIMLOCK_COUNTER, ARActivateGrimlockCounter.ToString());
            root.Add(KEY_RECRUIT_MORE_COUNTER, RecruitMoreCounter.ToString());

            // Every counter is always written, as a string as Deserialize reads it, so a file saved
            // by this method contains all fifteen keys.
            return MiniJSON.JsonEncode(root);
        }

        public static TrackingData Deserialize(string json)
        {
            // If the text does not decode to a JSON object, root is null and the first lookup
            // throws.
            var root = MiniJSON.JsonDecode(json) as Hashtable;
            // These five keys are required. A missing one reads as null and int.Parse then throws,
            // and so does a value that is not a JSON string, is not a whole number, or is beyond
            // int range.
            int nextCounter = int.Parse((string)root[KEY_NEXT_COUNTER]);
            int resetCounter = int.Parse((string)root[KEY_RESET_COUNTER]);
            int settingsTouchCounter = int.Parse((string)root[KEY_SETTINGS_TOUCH_COUNTER]);
            int productInteractionCounter = int.Parse((string)root[KEY_PRODUCT_INTERACTION_COUNTER]);
            int swipeInteractionCounter = int.Parse((string)root[KEY_SWIPE_INTERACTION_COUNTER]);

            // The remaining ten counters are optional and start at zero. A file holding only the
            // five required keys, with next_counter "4", loads with NextCounter 4 and every
            // optional counter 0.
            int voteCounter = 0;
            if (root.ContainsKey(KEY_VOTE_COUNTER))
                voteCounter = int.Parse((string)root[KEY_VOTE_COUNTER]); 
            
            int scanTouchCounter = 0;
            if (root.ContainsKey(KEY_SCAN_TOUCH_COUNTER))
                scanTouchCounter = int.Parse((string)root[KEY_SCAN_TOUCH_COUNTER]); 
            
            int botCompletedCounter = 0;
            if (root.ContainsKey(KEY_BOT_COMPLETED_COUNTER))
                botCompletedCounter = int.Parse((string)root[KEY_BOT_COMPLETED_COUNTER]); 
            
            int botMoveCounter = 0;
            if (root.ContainsKey(KEY_BOT_MOVE_COUNTER))
                botMoveCounter = int.Parse((string)root[KEY_BOT_MOVE_COUNTER]); 
            
            int botCustomizedCounter = 0;
            if (root.ContainsKey(KEY_BOT_CUSTOMIZED_COUNTER))
                botCustomizedCounter = int.Parse((string)root[KEY_BOT_CUSTOMIZED_COUNTER]); 
            
            int botAddedCounter = 0;
            if (root.ContainsKey(KEY_BOT_ADDED_COUNTER))
                botAddedCounter = int.Parse((string)root[KEY_BOT_ADDED_COUNTER]); 
            
            int arActivatedCounter = 0;
            if (root.ContainsKey(KEY_AR_ACTIVATED_COUNTER))
                arActivatedCounter = int.Parse((string)root[KEY_AR_ACTIVATED_COUNTER]); 
            
            int arStoppedCounter = 0;
            if (root.ContainsKey(KEY_AR_STOPPED_COUNTER))
                arStoppedCounter = int.Parse((string)root[KEY_AR_STOPPED_COUNTER]); 
            
            int arActivateGrimlockCounter = 0;
            if (root.ContainsKey(KEY_AR_ACTIVATE_GRIMLOCK_COUNTER))
                arActivateGrimlockCounter = int.Parse((string)root[KEY_AR_ACTIVATE_GRIMLOCK_COUNTER]); 


            int recruitMoreCounter = 0;
            if (root.ContainsKey(KEY_RECRUIT_MORE_COUNTER))
                recruitMoreCounter = int.Parse((string)root[KEY_RECRUIT_MORE_COUNTER]); 

            // Arguments are positional and must follow Create's parameter order, with voteCounter
            // first. Two swapped int arguments still compile but load values into the wrong
            // counters.
            return Create(voteCounter,
                nextCounter,
                resetCounter,
                settingsTouchCounter,
                productInteractionCounter,
                swipeInteractionCounter,
                scanTouchCounter,
                botCompletedCounter,
                botMoveCounter,
                botCustomizedCounter,
                botAddedCounter,
                arActivatedCounter,
                arStoppedCounter,
                arActivateGrimlockCounter,
                recruitMoreCounter);
        }

        /// <summary>
        /// Only the five required counters appear in this text; the other ten are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[TrackingData: NextCounter={0}, ResetCounter={1}, SettingsTouchCounter={2}, ProductInteractionCounter={3}, SwipeInteractionCounter={4}]", NextCounter, ResetCounter, SettingsTouchCounter, ProductInteractionCounter, SwipeInteractionCounter);
        }
    }
}
