/*
 * Builds the achievements list on the profile screen: countAchievements sizes the grid for every
 * achievement whose challenge type is not NONE, then loadAchievements adds one list item per call,
 * from init and each Update, until all are present. Each item is named after its achievement
 * index, and its claim button carries its sibling index. claimButtonClicked uses that index to
 * find the item, raise its claimed level by one, pay diamonds, save, and redraw it through
 * updateAchievementDisplay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilePanel : MenuPanelBase
{
    #region fields

    public RectTransform achievementLayouter;
    public RectTransform achievementTemplate;
    public RectTransform achievementButton;

    public Sprite spriteClaimed1;
    public Sprite spriteClaimed2;
    public Sprite spriteClaimed3;
    #endregion fields

    #region vars

    /// <summary>
    /// Index in ScoreCounter.achievements where the next loadAchievements call resumes.
    /// </summary>
    int currentIndex;
    int numAchievementsPopulated;

    int achievementCount = 0;
    int visibleAchievementCount = 0;

    /// <summary>
    /// Sibling index of the item to claim when claimButtonClicked runs with doubledWithAd set;
    /// reset to -1 on show and after every claim.
    /// </summary>
    [System.NonSerialized]
    public int claimWithAd;

    #endregion vars

    #region methods

    #region menu
    public override void init()
    {
        countAchievements();
        loadAchievements();
    }

    public override void show()
    {
        ProgressPanelsV2.instance.setPreviousScreenSetupValue(transform, -1);
        animatedMenuElement.showAnimated();
        claimWithAd = -1;
    }

    protected override void closeMe()
    {
        animatedMenuElement.hideAnimated();

        // Resets the header indicator's child 2 to normal scale when leaving.
        if (ProgressPanelsV2.instance.MainHeaderIndicator.GetChild(2).transform != null)
        {
            ProgressPanelsV2.instance.MainHeaderIndicator.GetChild(2).transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }

    protected override void destroyed()
    {

    }

    protected override void setupInfo(string arg)
    {

    }

    #endregion menu

    void countAchievements()
    {
        achievementCount = ScoreCounter.instance.achievements.Length;

        for (int i = 0; i < achievementCount; i++)
        {
            if (ScoreCounter.instance.achievements[i].challengeType != Gval.CHALLENGETYPE.NONE)
            {
                visibleAchievementCount++;
            }
        }

        // Content height is items times cell plus spacing, minus one trailing spacing: 5 items
        // with cell 200 and spacing 20 give 5*220-20 = 1080. This assumes one cell per row.
        GridLayoutGroup groupLayout = achievementLayouter.GetComponent<GridLayoutGroup>();
        float element_height_with_spacing =  groupLayout.cellSize.y + groupLayout.spacing.y;
        float total_height = (visibleAchievementCount * element_height_with_spacing) -  groupLayout.spacing.y;
            Vector2 fix = achievementLayouter.sizeDelta;
        fix.y = total_height;
        achievementLayouter.sizeDelta = fix;

        // Scrolls the list back to the top.
        achievementLayouter.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1.0f;
    }

    void Update()
    {
        // Spreads item creation over frames, one per Update, until every visible achievement has
        // an item.
        if(numAchievementsPopulated < visibleAchievementCount)
        {
            loadAchievements();
        }
    }

    void loadAchievements()
    {
        // Resumes at currentIndex and skips NONE achievements; the break below ends the call after
        // one item unless it was the last, so the grid fills one row per frame.
        for (int i = currentIndex; i < achievementCount; i++)
        {
            if (ScoreCounter.instance.achievements[i].challengeType == Gval.CHALLENGETYPE.NONE)
            {
                continue;
            }

            currentIndex = i + 1;

            Transform instance = Instantiate<Transform>(achievementTemplate);
            instance.SetParent(achievementLayouter, false);
            // The name stores the achievement index; claimButtonClicked parses it back to find the
            // achievement.
            instance.name = DataUtils.intToString(i);

            //Color edit prefab material color
            Material instanceMat1 = instance.GetChild(2).GetComponent<RawImage>().material;
            // Each item gets its own material copy so its fill and flip values don't change the
            // template or other items.
            instance.GetChild(2).GetComponent<RawImage>().material = new Material(instanceMat1);
            instance.GetChild(2).GetComponent<RawImage>().material.SetFloat("_flip", 0.0f);


            // The localized string holds the title on its first line and a format on the second,
            // filled with completionMax as {0} and id as {1}.
            string stringData = Loc.getString(ScoreCounter.instance.achievements[i].stringId);
            string[] parts = stringData.Split('\n');

            if (parts.Length > 0)
            {
                instance.GetChild(0).GetComponent<LocalizationUIElement>().text = parts[0];
            }

            if (parts.Length > 1)
            {
                instance.GetChild(1).GetComponent<LocalizationUIElement>().text = string.Format(parts[1], (int)ScoreCounter.instance.achievements[i].completionMax, (int)ScoreCounter.instance.achievements[i].id);
            }

            updateAchievementDisplay(instance, i);
            instance.gameObject.SetActive(true);

            numAchievementsPopulated++;
            if(numAchievementsPopulated < visibleAchievementCount)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Maps a claimed level of 1 to 3 to its badge sprite; 0 or any other value gives null, which
    /// leaves the current badge unchanged.
    /// </summary>
    Sprite getClaimedSprite(int claimed)
    {
        switch (claimed)
        {
            case 0:
                return null;
            case 1:
                return spriteClaimed1;
            case 2:
                return spriteClaimed2;
            case 3:
                return spriteClaimed3;
        }

        return null;
    }

    /// <summary>
    /// arg1 is the item's sibling index; with doubledWithAd it is only checked for being non-empty
    /// and claimWithAd is used instead. Claims one level per call, only while the claimed level is
    /// below the level the score allows. The reward for the new level, doubled for an ad, is passed
    /// as a negative diamond payment, then saved, and the item is redrawn.
    /// </summary>
    public void claimButtonClicked(string arg1, bool doubledWithAd)
    {
        if (arg1.Length < 1)
        {
            return;
        }

        int index = 0;
        if (!doubledWithAd)
        {
            if (!int.TryParse(arg1, out index))
            {
                return;
            }
        }
        else
        {
            index = claimWithAd;
        }

        Transform achInstance = achievementLayouter.GetChild(index);
        if(achInstance == null)
        {  
            return;
        }

        int achID = 0;
        if(!int.TryParse(achInstance.name, out achID))
        {
            return;
        }

        // The achievement index is reused as the challenge type reported to the social manager.
        Gval.CHALLENGETYPE achType = (Gval.CHALLENGETYPE)achID;
        int possibleLevel = ScoreCounter.instance.achievements[achID].getPossibleLevel_achievement();
        int claimedLevel = ScoreCounter.instance.achievements[achID].claimed;

        if(claimedLevel < possibleLevel)
        {
            claimedLevel++;
            ScoreCounter.instance.achievements[achID].claimed = (byte)claimedLevel;
        }
        else
        {
            return;
        }

        int rewardAmount = ScoreCounter.instance.achievements[achID].getCompletionReward_achievement(claimedLevel);
        if(doubledWithAd)
        {
            rewardAmount*= 2;
        }
        claimWithAd = -1;

        ScoreCounter.instance.payWithDiamonds(-rewardAmount);

        // Writes the new claimed level asynchronously and saves user settings as well.
        Database.Job job = DatabaseEscape.instance.updateAchievementClaimed(Settings.instance.currentUserID, (short)achID, claimedLevel);
        DatabaseEscape.instance.executeAsync(job);
        Settings.saveSettingsUserAsync();

        updateAchievementDisplay(achInstance, achID);
        achInstance.GetChild(2).gameObject.SetActive(false);
        achInstance.GetChild(2).gameObject.SetActive(true);

        ProgressPanelsV2.instance.updateDiamondValue();

        // Pulses the diamond counter in the main header.
        Animation anim = ProgressPanelsV2.instance.MainHeaderIndicator.GetChild(2).GetComponent<Animation>();
        if (anim != null)
        {
            anim.Play();
        }

        ScoreCounter.instance.updateUnclaimedAchievementCount();

        SocialMediaManager.instance.achievementCompleted(achType, claimedLevel);
    }

    /// <summary>
    /// Shows the next tier to reach, the claimed level plus one and capped at 3: with claimed 1 it
    /// shows tier 2's fill, target and reward. At level 3 or more the claim button is hidden. The
    /// progress label clamps the score to the tier's maximum, so a score of 150 against 100 reads
    /// "100/100".
    /// </summary>
    void updateAchievementDisplay(Transform instance, int achID)
    {
        byte storedAchGrade = ScoreCounter.instance.achievements[achID].claimed;
        int achPossibleGrade = ScoreCounter.instance.achievements[achID].getPossibleLevel_achievement();
        int currentDisplayDataIndex = 3;

        if (storedAchGrade < 3)
        {
            currentDisplayDataIndex = storedAchGrade + 1;
        }
        else
        {
            instance.GetChild(4).gameObject.SetActive(false);
        }

        instance.GetChild(2).GetComponent<UnityEngine.UI.RawImage>().material.SetFloat("_fillAmount", ScoreCounter.instance.achievements[achID].getFillAmount_ach(currentDisplayDataIndex));

        int maxLevel = (int)ScoreCounter.instance.achievements[achID].getCompletionMax_achievement(currentDisplayDataIndex);
        int currentLevel = (int)ScoreCounter.instance.achievements[achID].score;
        if(currentLevel > maxLevel)
        {
            currentLevel = maxLevel; 
        }

        string level_str = DataUtils.intToString(currentLevel) + "/" + DataUtils.intToString(maxLevel);
        instance.GetChild(2).GetChild(0).GetComponent<LocalizationUIElement>().text = level_str;

        if (storedAchGrade > 0)
        {
            Sprite spr = getClaimedSprite(storedAchGrade);
            if (spr != null)
            {
                instance.GetChild(3).GetComponent<Image>().sprite = spr;
            }
        }

        // Claimable while the score allows a higher level than the one already claimed.
        bool obtainable = achPossibleGrade > storedAchGrade;

        Transform achClaim = instance.GetChild(4);
        LocalizationUIElement rewardText = achClaim.GetChild(1).GetChild(0).GetComponent<LocalizationUIElement>();
        if (obtainable)
        {
            achClaim.GetChild(0).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_text_claim);
            rewardText.text = DataUtils.intToString(ScoreCounter.instance.achievements[achID].getCompletionReward_achievement(currentDisplayDataIndex));
            MouseDownMethodCall meth = achClaim.GetComponent<MouseDownMethodCall>();
            // The sibling index passed back to claimButtonClicked; the ad button gets the same
            // index with a "_Double" suffix.
            meth.arg1 = DataUtils.intToString(instance.GetSiblingIndex());
            meth.enabled = true;
            achClaim.GetComponent<Image>().enabled = true;
            achClaim.gameObject.SetActive(true);

            GloFu.SetAdsAvailabeUI(Gval.ADSUITYPE.ACHIEVEMENTAD, false, new Transform[] { achClaim.GetChild(2).transform }, 0);

            achClaim.GetChild(2).GetComponent<MouseDownMethodCall>().arg1 = string.Format("{0}_Double", DataUtils.intToString(instance.GetSiblingIndex()));
        }
        else
        {
            // Not claimable: the button becomes a plain reward label with its click handler and
            // background off and the ad button hidden.
            MouseDownMethodCall meth = achClaim.GetComponent<MouseDownMethodCall>();
            meth.enabled = false;
            rewardText.text = DataUtils.intToString(ScoreCounter.instance.achievements[achID].getCompletionReward_achievement(currentDisplayDataIndex));
            achClaim.GetComponent<Image>().enabled = false;
            achClaim.GetChild(0).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_reward);
            achClaim.GetChild(2).gameObject.SetActive(false);
        }
    }

    #endregion methods
}
