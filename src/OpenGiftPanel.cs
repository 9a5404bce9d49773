/*
 * Runs the gift-opening screen: show plays the intro and calls giftClicked, which starts the
 * openGift coroutine, and when the gift reaches its open position openGift rolls the rewards for
 * the selected gift type and reveals the first one. Each later click hands out the next reward
 * through takeRewardFromGift, walking the rewards list by the shrinking numOfItems counter, and
 * closes the panel once none are left. Currency changes go straight into ScoreCounter and onto
 * this panel's own copy of the currency indicator. closeMe writes coins, diamonds and energy to
 * the database in one batch and restores the music saved in init.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class OpenGiftPanel : MenuPanelBase
{
    /// <summary>
    /// Index into the gifts array of the general configs; it selects which reward table openGift
    /// rolls and is also checked for the FREE diamond override. Being static and not serialized, it
    /// keeps whatever value was last assigned rather than a value from the scene.
    /// </summary>
    [System.NonSerialized]
    public static GeneralConfigsAsset.GIFT_TYPE giftType;

    public RectTransform giftOpenPos;
    public RectTransform shineImage;
    public RectTransform giftImage;
    public RectTransform receivedHolder;
    public RectTransform receivedLayouter;
    public Transform koinIndicator;
    public Transform currencyIndicator;

    /// <summary>
    /// Set on the first giftClicked call so the open animation starts only once; takeRewardFromGift
    /// does nothing while it is false.
    /// </summary>
    bool giftOpened;
    /// <summary>
    /// Rolled rewards in display order; the current one is always at rewards.Count - numOfItems.
    /// </summary>
    List<RewardsFromGift> rewards;
    /// <summary>
    /// Rewards not yet handed out. It counts down from rewards.Count, so the index rewards.Count -
    /// numOfItems moves upward from 0: with three rewards it points at 0, then 1, then 2.
    /// </summary>
    int numOfItems;
    /// <summary>
    /// Database jobs for the closing save, run as one batch by closeMe.
    /// </summary>
    private List<Database.Job> listJobs;
    AudioClip savedAudioClip;
    /// <summary>
    /// True only after openGift has built the rewards list; until then clicks cannot index into it.
    /// </summary>
    bool giftLoaded;

    /// <summary>
    /// One rolled reward: its type, the amount from the chosen tier and the icon to show.
    /// </summary>
    public struct RewardsFromGift
    {
        public GeneralConfigsAsset.GIFT_REWARDS rewardType;
        public int rewardAmount;
        public Sprite rewardIcon;
    }

    
    public override void init()
    {
        giftLoaded = false;

        listJobs = new List<Database.Job>(10);
        // The null placeholder keeps slot 0 free for the begin job that closeMe writes, so it runs
        // before anything appended later.
        listJobs.Add(null);

        // Replaces the currencyIndicator reference with a fresh copy of the coin indicator prefab,
        // taken at the old indicator's position and parented to this panel;
        // updateFakeCurrencyIcons and currencyTrail work on this copy.
        currencyIndicator = Instantiate(koinIndicator, currencyIndicator.position, Quaternion.identity);
        currencyIndicator.SetParent(transform, false);
        currencyIndicator.position = Vector3.zero;
        currencyIndicator.GetComponent<AnimatedMenuElement>().canvas = MainMenu.instance.menuCanvas;
        currencyIndicator.gameObject.SetActive(true);

        // Remembers the clip for the current game state so closeMe can switch back after the gift
        // music.
        savedAudioClip = AudioLoading.instance.getClipByGameState();
        AudioLoading.instance.changeClip(ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_present_music), true);
    }

    public override void show()
    {
        animatedMenuElement.showAnimated();
        currencyIndicator.GetComponent<AnimatedMenuElement>().showAnimated();

        shineImage.GetComponent<Animation>().Play();
        // Calling giftClicked here starts the opening at once, without waiting for a tap.
        giftClicked();
    }

    protected override void closeMe()
    {
        animatedMenuElement.hideAnimated();

        // listJobs is cleared after the first save, so a repeated close skips the database write
        // and every step after it.
        if (listJobs == null)
        {
            return;
        }

        // Filling the reserved first slot puts the begin job ahead of the settings jobs and the
        // commit appended after it, and the whole list runs as one async batch.
        listJobs[0] = DatabaseEscape.instance.begin();

        Settings.setSettingUser(DatabaseEscape.KeyValueUser.koins, DataUtils.intToString((int)ScoreCounter.instance.playerCoins));
        Settings.setSettingUser(DatabaseEscape.KeyValueUser.diamonds, DataUtils.intToString(ScoreCounter.instance.playerDiamonds));
        Settings.setSettingUser(DatabaseEscape.KeyValueUser.energy, DataUtils.intToString((int)ScoreCounter.instance.playerEnergy));

        DatabaseEscape.instance.settingsUser.saveChanged(listJobs);
        listJobs.Add(DatabaseEscape.instance.commit());
        DatabaseEscape.instance.executeAsync(listJobs.ToArray());
        listJobs = null;

        // The header counters are refreshed here because the rewards so far only changed
        // ScoreCounter and this panel's indicator copy.
        ProgressPanelsV2.instance.updateCoinValue();
        ProgressPanelsV2.instance.updateDiamondValue();
        ProgressPanelsV2.instance.updateEnergyValue();

        AudioLoading.instance.changeClip(savedAudioClip, true);
    }

    protected override void destroyed()
    {
        ProgressPanelsV2.instance.changeMenuScreen(0);
    }

    protected override void setupInfo(string arg)
    {
        
    }

    public void giftClicked()
    {
        // First call only: hides the shine, stops the idle animation and moves the gift to
        // giftOpenPos over two seconds; openGift then rolls the rewards and shows the first one.
        if (!giftOpened)
        {
            shineImage.gameObject.SetActive(false);
            giftImage.GetComponent<Animation>().Stop();

            giftOpened = true;
            StartCoroutine(openGift(giftImage, giftOpenPos.position, 2.0f));
        }

        // Clicks during the open animation stop here because rewards is still unset.
        if (!giftLoaded)
        {
            return;
        }

        GloFu.playAudioInSpot(GlobalController.activeCamera.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_koinsreceiving), 1.0f);

        // No rewards left, so this click closes the panel.
        if (numOfItems == 0)
        {
            close();
			return;
        }
        else if(rewards[rewards.Count - numOfItems].rewardType == GeneralConfigsAsset.GIFT_REWARDS.NONE)
        {
            // A NONE reward is skipped without being shown; if it was the last one the panel
            // closes, otherwise the next reward is shown below.
            numOfItems--;
            if(numOfItems == 0)
            {
                close();
                return;
            }
        }

        giftImage.GetComponent<Animation>().Play("Menu_Gift_Pulse");
        takeRewardFromGift();
    }

    IEnumerator openGift(RectTransform target, Vector3 destinationPos, float moveDuration)
    {
        GloFu.playAudioInSpot(GlobalController.activeCamera.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.menu_present_open), 1.0f);

        // Unscaled time keeps the movement running when Time.timeScale is zero.
        float startTime = Time.unscaledTime;
        while (true)
        {
            // The lerp factor is elapsed time over moveDuration and is applied to the current
            // position, so the gift eases in; once the factor reaches 1, Lerp returns
            // destinationPos exactly and the check below succeeds, at most moveDuration seconds
            // after the start.
            target.position = Vector3.Lerp(target.position, destinationPos, (Time.unscaledTime - startTime) / moveDuration);

            if (target.position == destinationPos)
            {
                // Rolls each reward entry of the selected gift once; an entry adds at most one
                // reward, so the list is never longer than rewardValues.
                rewards = new List<RewardsFromGift>();
                for (int i = 0; i < ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues.Length; i++)
                {
                    // Energy entries are skipped entirely for players at level 4 or below, or
                    // whose energy is already 100 or more.
                    if(ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].reward == GeneralConfigsAsset.GIFT_REWARDS.ENERGY)
                    {
                        if (ScoreCounter.instance.playerLevel.level <= 4 || ScoreCounter.instance.playerEnergy >= 100)
                        {
                            continue;
                        }
                    }

                    // One roll from 1 to 100 per entry picks a tier from the cumulative chances of
                    // its amounts, and the last tier takes every roll no earlier tier caught. With
                    // chances 50 and 30 before the last tier, rolls 1 to 50 pick tier 0, 51 to 80
                    // tier 1, and 81 to 100 the last tier.
                    int random = Random.Range(1, 101);
                    for (int ii = 0; ii < ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].amounts.Length; ii++)
                    {
                        // Last tier: reached only if no earlier tier matched, and it grants its
                        // rewardSum unless the entry is BOOSTBACK.
                        if(ii == ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].amounts.Length - 1)
                        {
                            if (ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].reward == GeneralConfigsAsset.GIFT_REWARDS.BOOSTBACK)
                            {
                                continue;
                            }

                            RewardsFromGift r = new RewardsFromGift();
                            r.rewardType = ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].reward;
                            r.rewardAmount = ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].amounts[ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].amounts.Length - 1].rewardSum;
                            r.rewardIcon = ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].rewardIcon;
                            rewards.Add(r);
                        }
                        else
                        {
                            // Running total of changeToGet for tiers 0 through ii, so each tier
                            // covers the next slice of the 1 to 100 range.
                            float compare = ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].amounts[ii].changeToGet;
                            if (ii > 0 && ii < ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].amounts.Length - 1)
                            {
                                for (int k = 0; k < ii; k++)
                                    compare += ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].amounts[k].changeToGet;
                            }

                            if (random <= compare)
                            {
                                // A matched BOOSTBACK tier adds nothing but still ends the search.
                                if (ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].reward != GeneralConfigsAsset.GIFT_REWARDS.BOOSTBACK)
                                {
                                    RewardsFromGift r = new RewardsFromGift();
                                    r.rewardType = ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].reward;
                                    r.rewardAmount = ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].amounts[ii].rewardSum;
                                    r.rewardIcon = ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[i].rewardIcon;
                                    rewards.Add(r);
                                }
                                break;
                            }
                        }
                    }
                }
                // Starts the countdown at the full list length; takeRewardFromGift below hands out
                // the first reward immediately.
                numOfItems = rewards.Count;

                target.localRotation = Quaternion.identity;
                target.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Menu/highscoremenu_reward_present_open");

                giftLoaded = true;
                receivedHolder.gameObject.SetActive(true);
                takeRewardFromGift();
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Grants and displays the reward at rewards.Count - numOfItems, then decrements numOfItems and
    /// shows the remaining count on the gift's badge. Coins and diamonds go straight into
    /// ScoreCounter and start a trail effect; energy is added only while below 100; any other type
    /// is only displayed.
    /// </summary>
    void takeRewardFromGift()
    {
        if (!giftOpened)
        {
            return;
        }

        if (rewards[rewards.Count - numOfItems].rewardType == GeneralConfigsAsset.GIFT_REWARDS.KOINS)
        {
            ScoreCounter.instance.playerCoins += rewards[rewards.Count - numOfItems].rewardAmount;
            updateFakeCurrencyIcons();
        }
        else if (rewards[rewards.Count - numOfItems].rewardType == GeneralConfigsAsset.GIFT_REWARDS.DIAMONDS)
        {
            // A FREE gift opened at player level 2 pays 200 diamonds; the amount is written back
            // into the list so the label below shows 200 instead of the rolled value.
            if (giftType == GeneralConfigsAsset.GIFT_TYPE.FREE && ScoreCounter.instance.playerLevel.level == 2)
            {
                int rewardAmount = 200;
                RewardsFromGift handle = new RewardsFromGift();
                handle.rewardType = rewards[rewards.Count - numOfItems].rewardType;
                handle.rewardAmount = rewardAmount;
                handle.rewardIcon = rewards[rewards.Count - numOfItems].rewardIcon;
                rewards[rewards.Count - numOfItems] = handle;

                ScoreCounter.instance.playerDiamonds += handle.rewardAmount;
            }
            else
            {
                ScoreCounter.instance.playerDiamonds += rewards[rewards.Count - numOfItems].rewardAmount;
            }

            updateFakeCurrencyIcons();
        }
        else if (rewards[rewards.Count - numOfItems].rewardType == GeneralConfigsAsset.GIFT_REWARDS.ENERGY)
        {
            if (ScoreCounter.instance.playerEnergy < 100.0f)
            {
                // Energy rewards are scaled by ten when applied, so an amount of 5 adds 50 energy,
                // while the label still shows 5.
                ScoreCounter.instance.playerEnergy += (rewards[rewards.Count - numOfItems].rewardAmount * 10.0f);
                updateFakeCurrencyIcons();

                // Child 2 of the indicator copy is the energy counter; children 0 and 1 hold coins
                // and diamonds.
                Animation energyAnim = currencyIndicator.GetChild(2).GetComponent<Animation>();
                if (energyAnim != null)
                {
                    energyAnim.Play();
                }
            }
        }

        if (rewards.Count > numOfItems - 1)
        {
            if (rewards[rewards.Count - numOfItems].rewardType == GeneralConfigsAsset.GIFT_REWARDS.KOINS ||
                rewards[rewards.Count - numOfItems].rewardType == GeneralConfigsAsset.GIFT_REWARDS.DIAMONDS)
            {
                StartCoroutine(currencyTrail(rewards[rewards.Count - numOfItems].rewardType));
            }
        }

        // The first child of receivedLayouter shows the amount and the second the icon.
        LocalizationUIElement obj = receivedLayouter.GetChild(0).GetComponent<LocalizationUIElement>();
        RewardsFromGift r = rewards[rewards.Count - numOfItems];

        obj.text = r.rewardAmount.ToString();
        receivedLayouter.GetChild(1).GetComponent<Image>().sprite = rewards[rewards.Count - numOfItems].rewardIcon;


        // After this the badge shows how many rewards are still to come; at 0 the next click
        // closes the panel.
        numOfItems--;
        giftImage.GetChild(0).gameObject.SetActive(true);
        giftImage.GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = numOfItems.ToString();
    }

    /// <summary>
    /// Plays a particle trail from the received-reward area for coin or diamond rewards and pulses
    /// the matching counter on the indicator copy. It polls each frame until the particle system
    /// stops, then refreshes the header coin and diamond values and destroys the trail; any other
    /// type exits at once.
    /// </summary>
    IEnumerator currencyTrail(GeneralConfigsAsset.GIFT_REWARDS type)
    {
        Transform inst = null;
        ParticleSystem particle;

        if (type == GeneralConfigsAsset.GIFT_REWARDS.DIAMONDS)
        { 
            Transform trailPrefab = Resources.Load<Transform>("Prefabs/GeneralPrefabs/Effects/Menu_DiamondTrail");
            inst = Instantiate(trailPrefab, receivedLayouter.position, Quaternion.identity);
            inst.SetParent(receivedLayouter.parent, false);
            particle = inst.GetComponent<ParticleSystem>();

            Animation anim = currencyIndicator.GetChild(1).GetComponent<Animation>();
            if(anim != null)
            {
                anim.Play();
            }
        }
        else if (type == GeneralConfigsAsset.GIFT_REWARDS.KOINS)
        {
            Transform trailPrefab = Resources.Load<Transform>("Prefabs/GeneralPrefabs/Effects/Menu_KoinTrail");
            inst = Instantiate(trailPrefab, receivedLayouter.position, Quaternion.identity);
            inst.SetParent(receivedLayouter.parent, false);
            particle = inst.GetComponent<ParticleSystem>();

            Animation anim = currencyIndicator.GetChild(0).GetComponent<Animation>();
            if (anim != null)
            {
                anim.Play();
            }
        }
        else
        {
            yield break;
        }

        while (true)
        {
            if(!particle.isPlaying)
            {
                ProgressPanelsV2.instance.updateCoinValue();
                ProgressPanelsV2.instance.updateDiamondValue();

                Destroy(inst.gameObject);
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Picks a random unlocked boost from dictUnlockedBoosts under key 0, adds the chosen amount
    /// tier of reward entry 2 of the gift to that boost's usesLeft, and queues the database update
    /// in listJobs, which closeMe executes. Returns a BOOSTBACK reward with that amount and the
    /// boost's icon, or a NONE reward when the list is empty.
    /// </summary>
    RewardsFromGift handleBoostReward(GeneralConfigsAsset.GIFT_TYPE giftType, int rewardAmountType)
    {
        RewardsFromGift res = new RewardsFromGift();

        List<DatabaseEscape.BoostData> lBoosts = new List<DatabaseEscape.BoostData>();
        DatabaseEscape.instance.dictUnlockedBoosts.TryGetValue(0, out lBoosts);

        if (lBoosts.Count == 0)
        {
            res.rewardType = GeneralConfigsAsset.GIFT_REWARDS.NONE;
        }
        else
        {
            int id = Random.Range(0, lBoosts.Count);

            for (int i = 0; i < ResLoad.instance.generalBoostInfo.boosts.Length; i++)
            {
                if (ResLoad.instance.generalBoostInfo.boosts[i].myGlobalType == lBoosts[id].id)
                {
                    ResLoad.instance.generalBoostInfo.boosts[i].usesLeft += ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[2].amounts[rewardAmountType].rewardSum;

                    Database.Job job = DatabaseEscape.instance.setBoostUsesLeft(Settings.instance.currentUserID, 0, ResLoad.instance.generalBoostInfo.boosts[i].myGlobalType, ResLoad.instance.generalBoostInfo.boosts[i].usesLeft);
                    listJobs.Add(job);

                    res.rewardType = GeneralConfigsAsset.GIFT_REWARDS.BOOSTBACK;
                    res.rewardAmount = ResLoad.instance.generalConfigsAsset.gifts[(int)giftType].rewardValues[2].amounts[rewardAmountType].rewardSum;
                    res.rewardIcon = ResLoad.instance.generalBoostInfo.boosts[i].curr.icon;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Writes the current ScoreCounter coin and diamond totals into this panel's indicator copy
    /// only; the header counters are refreshed elsewhere.
    /// </summary>
    void updateFakeCurrencyIcons()
    {
        currencyIndicator.GetChild(0).GetChild(2).GetComponent<LocalizationUIElement>().text = DataUtils.intToString((int)ScoreCounter.instance.playerCoins);
        currencyIndicator.GetChild(1).GetChild(2).GetComponent<LocalizationUIElement>().text = DataUtils.intToString(ScoreCounter.instance.playerDiamonds);
    }
}
