/*
 * A tutorial asset that pairs a tutorial id with a list of fox guide event behaviours, and that
 * list can be written to a text line and read back. The list writes its enabled flag and then each
 * event, separated by '¤'. Each event writes seven of its fields, separated by '|'. fromString
 * reverses both levels, building each event from a new FoxEventBehaviour, so any field that is not
 * written keeps its default value after a read.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TutorialEventAsset : ScriptableObject {

    public TUTORIALID tutorialId;
    public TutorialEventList tutorialEvents;

    [System.Serializable]
    public class TutorialEventList
    {
        /// <summary>
        /// Serialised as the first part of the string, "1" or "0".
        /// </summary>
        public bool enabled = false;
        public List<FoxEventBehaviour> events;

        /// <summary>
        /// Lists use '¤' and events use '|', so an event's text can sit inside a list part without
        /// being split early.
        /// </summary>
        const char separatorLine = '¤';
        public static readonly char[] separatorLineList = {separatorLine};

        /// <summary>
        /// For example, an enabled list with two events gives "1¤A¤B", where A and B are the
        /// events' own strings. events must not be null because Count is read first.
        /// </summary>
        public override string ToString()
        {
            int listSize = events.Count;

            string fullStr = enabled ? "1" + separatorLine : "0" + separatorLine;
            for (int i = 0; i < listSize; ++i)
            {
                string str = events[i].ToString();
                // A separator goes only between events, so nothing follows the last event.
                if (i + 1 < listSize)
                {
                    str += separatorLine;
                }

                fullStr += str;
            }

            return fullStr;
        }

        /// <summary>
        /// On success this replaces events with a newly parsed list and returns true. If any event
        /// part has the wrong shape, the list is left empty, enabled is set to false, and the
        /// method returns false.
        /// </summary>
        public bool fromString(string s)
        {
            string[] splitStrArray = s.Split(separatorLineList);
            int numberOfSplitStr = splitStrArray.Length;
            if (numberOfSplitStr <= 0)
            {
                return false;
            }

            int val = 0;

            // If parsing fails, val stays 0, so anything other than the number 1 reads as
            // disabled.
            int.TryParse(splitStrArray[0], out val);
            enabled = val == 1;

            // A list with no events is written as the flag and a lone separator.
            if (numberOfSplitStr == 2 && splitStrArray[1].Length == 0)
            {
                numberOfSplitStr = 1;
            }

            // The capacity is one less than the number of parts, because part 0 is the enabled
            // flag.
            events = new List<FoxEventBehaviour>(numberOfSplitStr - 1);
            for (int i = 1; i < numberOfSplitStr; ++i)
            {
                FoxEventBehaviour foxEvent = new FoxEventBehaviour();
                // One malformed event throws away every event parsed before it.
                if (!foxEvent.fromString(splitStrArray[i]))
                {
                    events.Clear();
                    enabled = false;
                    return false;
                }

                events.Add(foxEvent);
            }

            return true;
        }
    }

    /// <summary>
    /// Values count up from 0, so TUTORIAL_FOREST_01 is 2, TUTORIAL_FORESTBOSS is 3, and
    /// TUTORIAL_WILDWEST_02 is 5, as its comment notes.
    /// </summary>
    public enum TUTORIALID
    { 
        TUTORIAL_NONE = 0, 
        TUTORIAL_MENU,
        TUTORIAL_FOREST_01,
        TUTORIAL_FORESTBOSS,
        TUTORIAL_FOREST_02,
        TUTORIAL_WILDWEST_02 //5

    }

    /// <summary>
    /// NONE is the last value, 3, not 0.
    /// </summary>
    public enum FOXGUIDESCREENPOSITION
    {
        RIGHTLOWCORNER = 0,
        MIDDLELOW,
        LEFTLOWCORNER,
        NONE
    }

    [System.Serializable]
    public struct FoxEventBehaviour
    {
                
        [Tooltip("If other than zero. This tutorial is triggered only on that level")]
        public int playerLevelRestriction;

        public Loc.ID eventTrigger;
        [Tooltip("What objects need to be highlighted")]
        public Loc.ID[] TypesToIndicate;
        [Tooltip("Player hides fox by pressing fox or highlighted object")]
        public bool pressFoxToHide;

        [Tooltip("set to override text. Will use eventTrigger as text if loc_none. So leave to loc_none 90% of the time")]
        public Loc.ID textOverride;

        public FOXGUIDESCREENPOSITION foxGuideScreenPos;

        [Tooltip("will block all other events but this")]
        public Loc.ID behaviourTarget;               
        public Loc.ID triggerOnDone;
        [Tooltip("Will send event id through even if it has been grabbed -> Can pass through actions to happen.")]
        public bool sendOverrideEvent;
        [Tooltip("Used to trigger immediately another event.")]
        public bool triggerOnDoneEventImmediately;
        public bool pauseGame;
        public bool hideGameUiIcons;

        /// <summary>
        /// This is stored as a plain integer, not a flag.
        /// </summary>
        public int isDone;
        public bool eatEventOnDone;

        [Tooltip("the one before this needs to be completed before we can trigger this")]
        public bool ordered;

        public const char separatorVal = '|';
        public static readonly char[] separatorList = { separatorVal };

        /// <summary>
        /// The parameters come in a different order from the field declarations: behaviourTarget
        /// comes before textOverride here, so positional calls must follow this order.
        /// </summary>
        public FoxEventBehaviour(int playerLevelRestriction, 
        Loc.ID eventTrigger,
        Loc.ID[] TypesToIndicate,        
        bool pressFoxToHide,
        Loc.ID behaviourTarget,
        Loc.ID textOverride,
        FOXGUIDESCREENPOSITION foxGuideScreenPos,
        Loc.ID triggerOnDone,
        bool sendOverrideEvent,
        bool triggerOnDoneEventImmediately,
        bool pauseGame,
        bool hideGameUiIcons,
        int isDone,
        bool eatEventOnDone,
        bool ordered)
            {
	            this.playerLevelRestriction             = playerLevelRestriction;
                this.eventTrigger                       = eventTrigger;
                this.TypesToIndicate                    = TypesToIndicate;

                this.pressFoxToHide                     = pressFoxToHide;

                this.textOverride                       = textOverride;
                this.foxGuideScreenPos                  = foxGuideScreenPos;

                this.behaviourTarget                    = behaviourTarget;
                this.triggerOnDone                      = triggerOnDone;
                this.sendOverrideEvent                  = sendOverrideEvent;
                this.triggerOnDoneEventImmediately      = triggerOnDoneEventImmediately;
                this.pauseGame                          = pauseGame;
                this.hideGameUiIcons                    = hideGameUiIcons;
                this.isDone                             = isDone;
                this.eatEventOnDone                     = eatEventOnDone;
                this.ordered                            = ordered;            
        }

        /// <summary>
        /// Writes seven parts in a fixed order: eventTrigger, textOverride, behaviourTarget,
        /// triggerOnDone, pauseGame as 0 or 1, isDone, and ordered as 0 or 1. For example,
        /// pauseGame true and ordered false end with "|1|isDone|0". The other fields are not
        /// written.
        /// </summary>
        public override string ToString()
        {
            int intShow = pauseGame ? 1 : 0;
            int intOrdered = ordered ? 1 : 0;

            string str =  DataUtils.intToString((int)eventTrigger) + separatorVal +           
                DataUtils.intToString((int)textOverride) + separatorVal +
                DataUtils.intToString((int)behaviourTarget) + separatorVal +
                DataUtils.intToString((int)triggerOnDone) + separatorVal +  
                intShow + separatorVal +
                DataUtils.intToString(isDone) + separatorVal +    
                intOrdered;

            return str;
        }

        /// <summary>
        /// The string must have exactly seven parts in the same order that ToString writes them. A
        /// part that fails to parse becomes 0 and does not cause a false return. Fields outside
        /// these seven keep their current values.
        /// </summary>
        public bool fromString(string s)
        {
            string[] splitStrArray = s.Split(separatorList);
            int numberOfSplitStr = splitStrArray.Length;
            if (numberOfSplitStr != 7)
            {
                return false;
            }

            int index = 0;
            int val = 0;

            int.TryParse(splitStrArray[index++], out val);
            eventTrigger = (Loc.ID)val;

            int.TryParse(splitStrArray[index++], out val);
            textOverride = (Loc.ID)val;

            int.TryParse(splitStrArray[index++], out val);
            behaviourTarget = (Loc.ID)val;

            int.TryParse(splitStrArray[index++], out val);
            triggerOnDone = (Loc.ID)val;

            int.TryParse(splitStrArray[index++], out val);
            // Any non-zero value reads as true, so both "1" and "2" set pauseGame.
            pauseGame = val == 0 ? false : true;           

            int.TryParse(splitStrArray[index++], out val);
            isDone = val;

            
            int.TryParse(splitStrArray[index++], out val);            
            ordered = val == 0 ? false : true;
            
            return true;
        }
    }
}
