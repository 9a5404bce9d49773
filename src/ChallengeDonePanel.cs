/*
 * Shows one character's challenges for a level on a cloth that slides down, then marks the ones
 * just completed one at a time and pays out their coins. show picks the character, theme and level
 * from the first entry of ProgressPanelsV2's completed-challenge list, and Update runs everything
 * else frame by frame using unscaled time. While the cloth is down, Update moves matching
 * challenges from that shared list into a local queue, and changeChallengeDone drains the queue on
 * an animation-length timer. After an accepted press the cloth rises, then the ribbon rises, and
 * finally destroyPanel ends the waitAcceptListenerPressed coroutine. init must run before any
 * fireworks play, because it builds the particle array they use.
 */
using System.Collections;
using System.Collections.Generic;
using static DatabaseEscape;
using UnityEngine;
using UnityEngine.UI;


public class ChallengeDonePanel : MenuPanelBase
        {
        public Transform ribbon;
        public RectTransform cloth;
        public Image characterIcon;
        public RectTransform challengeLayouter;
        public Transform challengeItem;

        [System.NonSerialized]
        public Gval.GLOBALTYPE currentChar;
        [System.NonSerialized]
        public int currentThemeIndex;
        [System.NonSerialized]
        public int currentLevelID;
        [System.NonSerialized]
        public int currentListIndex;

        /// <summary>
        /// Real seconds since the panel started updating; acceptListenerPressed ignores presses
        /// until this passes one second.
        /// </summary>
        private float panelAliveTime = 0f;
        private bool pressed = false;
        private bool destroyPanel = false;

        /// <summary>
        /// Becomes true only in showChallenges, once the cloth has reached the bottom and the list
        /// has been built.
        /// </summary>
        private bool clothDown = false;

        private bool playParticles = false;
        private ParticleSystem[] pSystem;
        public Transform[] koinFireworks;
        /// <summary>
        /// Rows waiting to be recoloured and paid out, handled oldest first by changeChallengeDone.
        /// </summary>
        private List<ChallengeDoneMarker> objectsToBeMarked = new List<ChallengeDoneMarker>();
        /// <summary>
        /// Countdown to the next payout, reset each time to the row animation's first clip length
        /// minus 0.2 seconds.
        /// </summary>
        private float markerTimer = 0;
        /// <summary>
        /// Real time since the last match, so completed challenges are picked up at most about once
        /// per second.
        /// </summary>
        private float timeElapsed = 0f;

        /// <summary>
        /// One queued payout: the row to recolour, its new text colour and the coins it grants.
        /// </summary>
        private struct ChallengeDoneMarker
            {
            public GameObject gObject;
            public Color32 color;
            public int reward;
            }

        void Update()
            {
            panelAliveTime += Time.unscaledDeltaTime;

            // The queue is drained even after a press, so pending rewards are still paid while the
            // cloth rises.
            if (objectsToBeMarked.Count > 0)
                {
                markerTimer -= Time.unscaledDeltaTime;
                if (markerTimer <= 0)
                    {
                    changeChallengeDone();
                    markerTimer = challengeItem.GetChild(0).GetComponent<Animator>().runtimeAnimatorController.animationClips[0].length - 0.2f;
                    }
                }

            if (pressed)
                {
                // Runs once, since both references are set to null, and clears the contents before
                // the cloth moves up.
                if (challengeLayouter != null)
                    {
                    Destroy(challengeLayouter.gameObject);
                    challengeLayouter = null;

                    Destroy(characterIcon.gameObject);
                    characterIcon = null;
                    }

                if (cloth != null && clothDown)
                    {
                    if (cloth.offsetMin.y < 368)
                        {
                        // The step is 20 units each 0.05 s of real time; at 368 the cloth is destroyed.
                        float newY = cloth.offsetMin.y + (20f * Time.unscaledDeltaTime) / 0.05f;
                        cloth.offsetMin = new Vector2(cloth.offsetMin.x, newY);
                        if (cloth.offsetMin.y >= 368)
                            {
                            if (cloth != null)
                                {
                                Destroy(cloth.gameObject);
                                cloth = null;
                                }

                            }
                        // Returning here holds the ribbon in place until the cloth is gone.
                        return;
                        }
                    }
                if (cloth == null)
                    {
                    // Uses the same step as the cloth; reaching 350 sets destroyPanel, which ends
                    // waitAcceptListenerPressed.
                    float newY = ribbon.transform.localPosition.y + (20f * Time.unscaledDeltaTime) / 0.05f;
                    ribbon.transform.localPosition = new Vector2(ribbon.transform.localPosition.x, newY);
                    if (ribbon.transform.localPosition.y >= 350)
                        {
                        destroyPanel = true;
                        }
                    return;
                    }

                }



            if (!clothDown)
                {
                // Lowers the cloth and clamps it at 0, so the equality check below fires exactly
                // when it lands and builds the list.
                if (cloth.offsetMin.y > 0)
                    {
                    float newY = cloth.offsetMin.y - (20f * Time.unscaledDeltaTime) / 0.05f;
                    if (newY < 0)
                        {
                        newY = 0;
                        }
                    cloth.offsetMin = new Vector2(cloth.offsetMin.x, newY);

                    if (cloth.offsetMin.y <= 0)
                        {
                        showChallenges();
                        }

                    return;
                    }
                }


            if (clothDown)
                {
                // Walks the shared completed list, where currentListIndex only moves past entries
                // that have no row here.
                if (currentListIndex < ProgressPanelsV2.instance.latestCompletedChallenges.Count)
                    {
                    if (timeElapsed > 1f)
                        {
                        bool marked = false;
                        for (int i = 0; i < challengeLayouter.childCount; i++)
                            {
                            // Entries for another character never match, so they stay in the
                            // shared list and are only skipped.
                            if (ProgressPanelsV2.instance.latestCompletedChallenges[currentListIndex].charRestriction == currentChar)
                                {
                                // Rows are named after their challenge id in showChallenges, which
                                // lets an id lookup find the row.
                                if (challengeLayouter.GetChild(i).name == ProgressPanelsV2.instance.latestCompletedChallenges[currentListIndex].id.ToString())
                                    {
                                    challengeLayouter.GetChild(i).GetChild(0).gameObject.SetActive(true);
                                    int reward = ProgressPanelsV2.instance.latestCompletedChallenges[currentListIndex].challengeCompletionReward;
                                    ChallengeDoneMarker cd = new ChallengeDoneMarker();
                                    cd.gObject = challengeLayouter.GetChild(i).gameObject;
                                    cd.color = new Color32(231, 175, 73, 255);
                                    cd.reward = reward;
                                    objectsToBeMarked.Add(cd);

                                    // Removing the entry, instead of advancing the index, lets the
                                    // next entry move into the same slot for the next check.
                                    ProgressPanelsV2.instance.latestCompletedChallenges.RemoveAt(currentListIndex);
                                    timeElapsed = 0f;
                                    marked = true;
                                    break;
                                    }
                                }
                            }
                        if (!marked)
                            currentListIndex++;

                        }
                    else
                        {
                        timeElapsed += Time.unscaledDeltaTime;
                        }


                    }

                }

            if (playParticles)
                {
                // Simulating with unscaled delta moves the particles by real time whatever
                // Time.timeScale is; the first stopped system clears itself and ends playback for
                // all.
                for (int i = 0; i < pSystem.Length; i++)
                    {
                    pSystem[i].Simulate(Time.unscaledDeltaTime, true, false);
                    if (pSystem[i].isStopped)
                        {
                        playParticles = false;

                        pSystem[i].Clear();
                        }
                    }
                }

            }

        private void changeChallengeDone()
            {
            if (objectsToBeMarked.Count > 0)
                {
                // The row may already have been destroyed by a press; the coins are still paid in
                // that case.
                if (objectsToBeMarked[0].gObject != null)
                {
                    objectsToBeMarked[0].gObject.transform.GetChild(1).GetComponent<LocalizationUIElement>().color = objectsToBeMarked[0].color;
                }
                showKoinFireworks();
                ScoreCounter.instance.playerCoins += objectsToBeMarked[0].reward;
                // Writes the new coin total to user settings and saves it, so the reward persists.
                Settings.setSettingUser(DatabaseEscape.KeyValueUser.koins, ScoreCounter.instance.playerCoins.ToString());
                Settings.saveSettingsUserAsync();

                long koinCounter = 0;
                // The header text is parsed again on every payout; if it does not parse, counting
                // restarts from 0. For example, header "120" plus a reward of 30 becomes "150".
                long.TryParse(ProgressPanelsV2.instance.MainHeaderIndicator.GetChild(1).GetChild(1).GetComponent<LocalizationUIElement>().text, out koinCounter);
                koinCounter += objectsToBeMarked[0].reward;
                ProgressPanelsV2.instance.MainHeaderIndicator.GetChild(1).GetChild(1).GetComponent<LocalizationUIElement>().text = koinCounter.ToString();

                objectsToBeMarked.RemoveAt(0);


                }
            }

        private void showChallenges()
            {
            clothDown = true;

            if (challengeLayouter == null)
                {
                return;
                }

            int count = challengeLayouter.childCount;
            // The count is read once before the loop, and Destroy takes effect only at the end of
            // the frame, so indexing by i still reaches every old row.
            for (int i = 0; i < count; i++)
                {
                Destroy(challengeLayouter.GetChild(i).gameObject);
                }

            ThemeInfo.Challenge[] currentChallenges = null;

            // Nothing is shown when the theme index is outside the loaded themes; clothDown is
            // already true, so the cloth stays down with an empty list.
            if (currentThemeIndex >= ResLoad.instance.themeInfos.Length)
                {
                return;
                }


            CharacterInfoAsset[] characters = ResLoad.instance.themeInfos[currentThemeIndex].characters;
            int length = characters.Length;
            for (int i = 0; i < length; i++)
                {
                if (characters[i].myType == currentChar)
                    {
                    characterIcon.sprite = characters[i].card;
                    characterIcon.gameObject.SetActive(true);
                    currentChallenges = characters[i].challenges;
                    break;
                    }
                }

            if (currentChallenges == null)
                {
                return;
                }


            for (int i = 0; i < currentChallenges.Length; i++)
                {



                // themeRestriction counts from 1 and the index from 0, so theme index 0 matches
                // restriction 1; rows whose type is None are never listed.
                if ((currentLevelID == currentChallenges[i].levelRestriction) && (currentThemeIndex + 1 == (int)currentChallenges[i].themeRestriction) && (currentChallenges[i].challengeType != Gval.CHALLENGETYPE.NONE))
                    {
                    Transform newCH = Transform.Instantiate(challengeItem);
                    newCH.SetParent(challengeLayouter, false);
                    newCH.gameObject.name = currentChallenges[i].id.ToString();
                    // The localized text is a format string that receives the completion target as
                    // an int.
                    newCH.GetChild(1).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(currentChallenges[i].stringId), (int)currentChallenges[i].completionMax);
                    newCH.GetChild(2).GetComponent<LocalizationUIElement>().text = currentChallenges[i].challengeCompletionReward.ToString();
                    newCH.gameObject.SetActive(true);
                    }
                }
            }

        private void showKoinFireworks()
            {

            for (int i = 0; i < koinFireworks.Length; i++)
                {
                // Each burst gets a random height between -0.3 and 0.15, placed to the right or
                // the left of centre.
                float y = Random.Range(-0.3f, 0.15f);
                float x = 0f;
                if (Random.Range(0, 2) == 0)
                    x = Random.Range(0.15f, 0.3f);
                else
                    x = Random.Range(-0.2f, -0.3f);



                AnimatedMenuElement sosElement = koinFireworks[i].GetComponent<AnimatedMenuElement>();
                sosElement.showPos = new Vector3(x, y, 0.01f);
                sosElement.showImmediate();

                // Assumes pSystem[i] belongs to koinFireworks[i]; init fills the two in the same
                // order.
                this.pSystem[i].Clear();
                playParticles = true;

                koinFireworks[i].GetComponent<ParticleSystem>().Simulate(Time.unscaledDeltaTime, true, true);
                }


            }

        public override void init()
            {
            // Caches each firework's ParticleSystem and gives its animated element the menu
            // canvas.
            pSystem = new ParticleSystem[koinFireworks.Length];
            for (int i = 0; i < koinFireworks.Length; i++)
                {
                koinFireworks[i].GetComponent<AnimatedMenuElement>().canvas = MainMenu.instance.menuCanvas;
                pSystem[i] = koinFireworks[i].GetComponent<ParticleSystem>();

                // Sets the first payout delay to the same clip-based interval that Update uses
                // between payouts.
                markerTimer = challengeItem.GetChild(0).GetComponent<Animator>().runtimeAnimatorController.animationClips[0].length - 0.2f;
                }
            }

        public override void show()
            {
            this.gameObject.SetActive(true);

            animatedMenuElement.showAnimated();

            // With an empty list, the character falls back to 0 and the theme and level keep their
            // previous values.
            currentChar = 0;
            this.currentListIndex = 0;
            if (ProgressPanelsV2.instance.latestCompletedChallenges.Count > 0)
                {
                currentChar = ProgressPanelsV2.instance.latestCompletedChallenges[0].charRestriction;
                // Converts the 1-based theme restriction into an index into
                // ResLoad.instance.themeInfos.
                currentThemeIndex = (int)ProgressPanelsV2.instance.latestCompletedChallenges[0].themeRestriction - 1;
                currentLevelID = ProgressPanelsV2.instance.latestCompletedChallenges[0].levelRestriction;

                }

            }


        protected override void closeMe()
            {
            animatedMenuElement.hideAnimated();
            }
        /// <summary>
        /// Also setting destroyPanel here releases anything waiting in waitAcceptListenerPressed
        /// when the panel is torn down.
        /// </summary>
        protected override void destroyed()
            {
            destroyPanel = true;
            }
        protected override void setupInfo(string arg)
            { }

        public void acceptListenerPressed()
            {
            // Presses in the first second are dropped, so a tap carried over from the previous
            // screen does not dismiss the panel.
            if (panelAliveTime > 1f)
                {
                pressed = true;
                }
            }

        /// <summary>
        /// Yields every frame until destroyPanel is set, either after the ribbon finishes rising or
        /// on destroyed.
        /// </summary>
        public IEnumerator waitAcceptListenerPressed()
            {
            while (true)
                {
                if (destroyPanel)
                    {
                    break;
                    }
                yield return null;
                }
            }
        }
