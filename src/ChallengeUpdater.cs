/*
 * Keeps the per-level goal sets (ResLoad.MapLevelChallengeSet, stored in DatabaseEscape) and the
 * level unlocks that depend on goals and stars. Created by GlobalController.Awake; instance is the
 * last one created. Theme and level arguments are 0-based indexes into ResLoad.themeInfos, while the
 * stored sets use the THEME value and the 1-based levelID.
 * challengeId of a set: <= 1 normal play, 2..6 challenge stages, > 6 all goals done, >= 999999 boss fight.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChallengeUpdater
{
    public static ChallengeUpdater instance;

    // the daily event being played (Gval.DAILYEVENTTYPES value; completed = 1 when its goals are done)
    public class ClientDailyEvent
    {
        public int dailyEventType;
        public int completed;
    }

    [NonSerialized]
    public ClientDailyEvent currentClientDailyEvent;

    public ChallengeUpdater()
    {
        instance = this;
    }

    // the user's goal sets were (re)loaded: every level gets its set, locked ones too (their map
    // nodes show the stars that open them, mapPathController.updateAllLevelsStarCount)
    public void init()
    {
        ThemeInfo[] themes = ResLoad.instance.themeInfos;
        for (int t = 0; t < themes.Length; t++)
        {
            for (int l = 0; l < themes[t].levels.Length; l++)
            {
                returnChallengeSet(t, l);
            }
        }
    }

    public ResLoad.MapLevelChallengeSet findChallengeSet(int themeIndex, int levelIndex)
    {
        if (!validLevel(themeIndex, levelIndex))
            return null;
        int themeId = (int)ResLoad.instance.themeInfos[themeIndex].theme;
        int levelId = ResLoad.instance.themeInfos[themeIndex].levels[levelIndex].levelID;
        List<ResLoad.MapLevelChallengeSet> sets = DatabaseEscape.instance.listChallengeSets;
        for (int i = 0; i < sets.Count; i++)
        {
            if (sets[i].themeId == themeId && sets[i].levelId == levelId)
                return sets[i];
        }
        return null;
    }

    // the current goal set of the level; a level without one gets its first set (the level's goals), saved
    public ResLoad.MapLevelChallengeSet returnChallengeSet(int themeIndex, int levelIndex)
    {
        if (!validLevel(themeIndex, levelIndex))
            return null;
        ResLoad.MapLevelChallengeSet set = findChallengeSet(themeIndex, levelIndex);
        if (set == null)
        {
            ThemeInfo theme = ResLoad.instance.themeInfos[themeIndex];
            ThemeInfo.Challenge[] goals = theme.levels[levelIndex].Challenges;
            // a boss level's set stays the boss fight (999999)
            int challengeId = ResLoad.instance.isLevelBossLevel((int)theme.theme, theme.levels[levelIndex].levelID) ? 999999 : 1;
            set = new ResLoad.MapLevelChallengeSet((int)theme.theme, theme.levels[levelIndex].levelID, challengeId,
                goals != null ? (ThemeInfo.Challenge[])goals.Clone() : null);
            DatabaseEscape.instance.executeAsync(DatabaseEscape.instance.updateChallengeSet(Settings.instance.currentUserID, set, false));
        }
        return set;
    }

    // a run passed the level's set: the level gets its next set, with the goals of the template of
    // the set's type (the level's own templates where it has them, else the general ones), saved, and
    // its map node shows one star more; a boss fight keeps its set
    public void setNextChallengeSet(int themeIndex, int levelIndex)
    {
        ResLoad.MapLevelChallengeSet set = returnChallengeSet(themeIndex, levelIndex);
        if (set == null || set.challengeId >= 999998)
            return;
        ThemeInfo.LevelID level = ResLoad.instance.themeInfos[themeIndex].levels[levelIndex];
        int next = set.challengeId + 1;
        Gval.GOALSSETTYPE type = next == 2 ? Gval.GOALSSETTYPE.SECONDGOALSET
            : next == 3 ? Gval.GOALSSETTYPE.THIRDGOALSSET : Gval.GOALSSETTYPE.INFINITEGOALSET;
        GlobalController.GAMEMODE mode = level.getCorrectChallengeBasedLevelSetting(next).gameMode;
        if (mode == GlobalController.GAMEMODE.GAMEMODE_DEFENCE)
            type = Gval.GOALSSETTYPE.DEFENCEGOALSET;
        else if (mode == GlobalController.GAMEMODE.GAMEMODE_NIGHT)
            type = Gval.GOALSSETTYPE.NIGHTGOALSET;

        ThemeInfo.Challenge[] goals = goalsOfSetType(level.randomChallengeSets, type);
        if (goals.Length == 0)
            goals = goalsOfSetType(ResLoad.instance.generalConfigsAsset.randomChallengeSets, type);
        if (type == Gval.GOALSSETTYPE.DEFENCEGOALSET)
            defendFirst(goals);
        DatabaseEscape.instance.executeAsync(DatabaseEscape.instance.updateChallengeSet(Settings.instance.currentUserID,
            new ResLoad.MapLevelChallengeSet(set.themeId, set.levelId, next, goals), true));
        mapPathController.instance.updateStarCount((ThemeInfo.THEME)set.themeId, set.levelId, next - 1);
    }

    // the goals of the first template of that type, copied
    static ThemeInfo.Challenge[] goalsOfSetType(GeneralConfigsAsset.RandomChallengeSet[] templates, Gval.GOALSSETTYPE type)
    {
        for (int i = 0; i < templates.Length; i++)
        {
            if (templates[i].goalSetType == type)
                return Array.ConvertAll(templates[i].randomGoal, g => g.challenge);
        }
        return new ThemeInfo.Challenge[0];
    }

    // a defence stage starts with its Defend_object goal (MainController drops to single run otherwise);
    // false when that goal is already first or missing
    static bool defendFirst(ThemeInfo.Challenge[] goals)
    {
        int defend = Array.FindIndex(goals, c => c.challengeType == Gval.CHALLENGETYPE.Defend_object);
        if (defend <= 0)
            return false;
        ThemeInfo.Challenge goal = goals[defend];
        Array.Copy(goals, 0, goals, 1, defend);
        goals[0] = goal;
        return true;
    }

    // the goals of the selected level become the goals of the next run, and the goal view shows them
    public void initChallengeData(RectTransform goalView)
    {
        ScoreCounter sc = ScoreCounter.instance;
        ResLoad.MapLevelChallengeSet set = returnChallengeSet(GlobalController.currentThemeIndexValue, GlobalController.currentLevelIndexValue);
        bool passed = sc.isChallengeCompleted();   // the run's goals, before the level's are taken again

        sc.currentRuntimeChallenges.Clear();
        if (set != null && set.challengeSet != null)
        {
            for (int i = 0; i < set.challengeSet.Length; i++)
            {
                ThemeInfo.Challenge goal = set.challengeSet[i];
                if (goal.challengeType == Gval.CHALLENGETYPE.NONE)
                    continue;
                goal.score = 0;
                goal.completed = false;
                sc.currentRuntimeChallenges.Add(goal);
            }
        }
        int count = sc.currentRuntimeChallenges.Count;
        sc.currentlyOngoingRuntimeChallenge = count > 0 ? sc.currentRuntimeChallenges[0] : new ThemeInfo.Challenge();

        InfoView view = goalView.GetComponentInParent<InfoView>();
        if (view == null)
            return;
        bool results = ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.GameOver;
        if (results && sc.bossDefeated)
            view.updateProgressLayout(4);   // a boss level's run
        else if (set != null && set.challengeId > 6)
            view.showAllGoalsDone();
        else if (results)
            view.updateProgressLayout(passed ? 1 : 0);   // the run's goals completed, or still to do
        else if (count > 0)
            view.updateChallengeStatus(count, sc.currentlyOngoingRuntimeChallenge.getDescription_goal(), false);
    }

    // unlocks every level whose star requirement is met, in later themes only once the previous boss is beaten
    public void checkAndUnlockLevels()
    {
        if (GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE)
            return;
        int stars = ScoreCounter.instance.playerLevel.level;
        ThemeInfo[] themes = ResLoad.instance.themeInfos;
        for (int t = 0; t < themes.Length; t++)
        {
            for (int l = 0; l < themes[t].levels.Length; l++)
            {
                if (themes[t].levels[l].restrictionValues.unlock_challengesCompleted > stars)
                    continue;
                if (t > 0 && !checkBossLevelAlreadyCompleted((ThemeInfo.THEME)t))
                    continue;
                GloFu.unlockLevelDataSave(t, l);
            }
        }
    }

    // whether the boss goal of that theme is done; a theme without a boss goal in the data has no gate
    public bool checkBossLevelAlreadyCompleted(ThemeInfo.THEME theme)
    {
        Gval.CHALLENGETYPE bossGoal = bossGoalOf(theme);
        if (bossGoal == Gval.CHALLENGETYPE.NONE)
            return false;
        int index = LEGACY_getCorrectLevelAchievementId(bossGoal);
        return index < 0 || ResLoad.instance.levelAchievements.achievements[index].completed;
    }

    public int LEGACY_getCorrectLevelAchievementId(Gval.CHALLENGETYPE type)
    {
        if (ResLoad.instance.levelAchievements == null)
            return -1;
        ThemeInfo.Challenge[] goals = ResLoad.instance.levelAchievements.achievements;
        for (int i = 0; i < goals.Length; i++)
        {
            if (goals[i].challengeType == type)
                return i;
        }
        return -1;
    }

    // whether every goal of that level (0-based theme and level index) is done
    public bool areAllLevelOneGoalsCompleted(int themeIndex, int levelIndex)
    {
        if (!validLevel(themeIndex, levelIndex) || ResLoad.instance.levelAchievements == null)
            return false;
        ThemeInfo.THEME theme = ResLoad.instance.themeInfos[themeIndex].theme;
        int levelId = ResLoad.instance.themeInfos[themeIndex].levels[levelIndex].levelID;
        bool any = false;
        ThemeInfo.Challenge[] goals = ResLoad.instance.levelAchievements.achievements;
        for (int i = 0; i < goals.Length; i++)
        {
            if (goals[i].themeRestriction != theme || goals[i].levelRestriction != levelId)
                continue;
            if (!goals[i].completed)
                return false;
            any = true;
        }
        return any;
    }

    // old saves unlocked levels by player level (restrictionValues.playerLevel): keep those levels open
    public void LEGACY_checkUpdateLevelUnlocksAndStarBasedOnPlayerLevel()
    {
        int playerLevel = ScoreCounter.instance.playerLevel.level;
        ThemeInfo[] themes = ResLoad.instance.themeInfos;
        for (int t = 0; t < themes.Length; t++)
        {
            for (int l = 0; l < themes[t].levels.Length; l++)
            {
                int legacyLevel = themes[t].levels[l].restrictionValues.playerLevel;
                if (legacyLevel > 0 && legacyLevel <= playerLevel)
                    GloFu.unlockLevelDataSave(t, l);
            }
        }
    }

    // stored sets from older versions get a defence stage's Defend_object goal moved to the front
    public void LEGACY_checkDefenceModeCatapultStatus()
    {
        List<ResLoad.MapLevelChallengeSet> sets = DatabaseEscape.instance.listChallengeSets;
        for (int i = sets.Count - 1; i >= 0; i--)
        {
            ResLoad.MapLevelChallengeSet set = sets[i];
            if (set.challengeSet == null || set.challengeSet.Length < 2 || set.challengeId < 1 || set.challengeId >= 999998)
                continue;
            int themeIndex = set.themeId - 1;
            int levelIndex = set.levelId - 1;
            if (!validLevel(themeIndex, levelIndex))
                continue;
            ThemeInfo.LevelID level = ResLoad.instance.themeInfos[themeIndex].levels[levelIndex];
            if (level.challengeBasedLevelSettings == null
                || level.getCorrectChallengeBasedLevelSetting(set.challengeId).gameMode != GlobalController.GAMEMODE.GAMEMODE_DEFENCE)
                continue;
            if (!defendFirst(set.challengeSet))
                continue;
            DatabaseEscape.instance.executeAsync(DatabaseEscape.instance.updateChallengeSet(Settings.instance.currentUserID, set, true));
        }
    }

    // the next theme is already open, so its previous boss was beaten: mark that boss goal done and save it
    public void LEGACY_setBossLevelGoalCompleted(ThemeInfo.THEME theme)
    {
        int index = LEGACY_getCorrectLevelAchievementId(bossGoalOf(theme));
        if (index < 0)
            return;
        ThemeInfo.Challenge[] goals = ResLoad.instance.levelAchievements.achievements;
        if (goals[index].completed)
            return;
        goals[index].score = goals[index].getCompletionMax_goal();
        goals[index].completed = true;
        bool update = !float.IsNaN(goals[index].savedScore);
        goals[index].savedScore = goals[index].score;
        DatabaseEscape.instance.executeAsync(DatabaseEscape.instance.updateLevelAchievement(Settings.instance.currentUserID, goals[index].id, goals[index].score, update));
    }

    // characters whose star requirement is met (and that are not premium) get unlocked
    public void LEGACY_checkAllCharactersForProgressHasBeenUnlocked()
    {
        int stars = ScoreCounter.instance.playerLevel.level;
        CharacterInfoAsset[] characters = ResLoad.instance.CharacterAssets.characters;
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i].restrictionValues.unlock_challengesCompleted <= stars && !characters[i].restrictionValues.premiumCharacter)
                GloFu.unlockCharacterDataSave(characters[i].myType, ProgressPanelsV2.instance.transform);
        }
    }

    // helpers (general boosts) whose star requirement is met get unlocked
    public void LEGACY_checkAllHelpersForProgressHasBeenUnlocked()
    {
        int stars = ScoreCounter.instance.playerLevel.level;
        BoostInfoAsset.Boost[] boosts = ResLoad.instance.generalBoostInfo.boosts;
        for (int i = 0; i < boosts.Length; i++)
        {
            if (boosts[i].unlocked)
                continue;
            for (int j = 0; j < boosts[i].boostLevels.Length; j++)
            {
                int needed = boosts[i].boostLevels[j].restrictionValues.unlock_challengesCompleted;
                if (needed != 0 && needed <= stars)
                {
                    GloFu.unlockHelperDataSave(boosts[i].myGlobalType, ProgressPanelsV2.instance.transform);
                    boosts[i].unlocked = true;
                    break;
                }
            }
        }
    }

    static Gval.CHALLENGETYPE bossGoalOf(ThemeInfo.THEME theme)
    {
        switch (theme)
        {
            case ThemeInfo.THEME.FOREST: return Gval.CHALLENGETYPE.DefeatForestBoss;
            case ThemeInfo.THEME.WILDWEST: return Gval.CHALLENGETYPE.DefeatDesertBoss;
            case ThemeInfo.THEME.ARCTIC: return Gval.CHALLENGETYPE.DefeatArcticBoss;
            case ThemeInfo.THEME.ORIENTAL: return Gval.CHALLENGETYPE.DefeatOrientalBoss;
        }
        return Gval.CHALLENGETYPE.NONE;
    }

    static bool validLevel(int themeIndex, int levelIndex)
    {
        ThemeInfo[] themes = ResLoad.instance.themeInfos;
        return DatabaseEscape.instance != null && themeIndex >= 0 && themeIndex < themes.Length
            && levelIndex >= 0 && levelIndex < themes[themeIndex].levels.Length;
    }
}
