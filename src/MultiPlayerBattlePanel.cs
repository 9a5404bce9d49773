/*
 * Drives the multiplayer battle menu: it gates the start button on network state and battle-energy
 * time, runs a time-limited opponent search, and builds a medal leaderboard from server replies.
 * Update polls availability about every thirty frames, counts down the energy timer, and sends a
 * top-medal request that is retried after five seconds until a reply arrives. The search coroutine
 * and its cancel method share the searchOpponent flag. Leaderboard replies pass through
 * topMedalListReceived, which merges the local player into the server list before loadLeaderboard
 * redraws the rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Network;
using UnityEngine;
using UnityEngine.UI;

public class MultiPlayerBattlePanel : MenuPanelBase
{
    public LocalizationUIElement playerMedals;
    public LocalizationUIElement playerName;
    public RectTransform battleView;
    public RectTransform opponentFoundRect;
    public RectTransform searchingOpponentRect;
    public LocalizationUIElement opponentName;
    public Image characterImage;
    public Image loadingImage;
    /// <summary>
    /// Shared with the search coroutine, which checks it before each try, so clearing it ends the
    /// search once the current server request finishes.
    /// </summary>
    bool searchOpponent;

    public RectTransform leaderboardLayouter;
    public RectTransform leaderboardTemplate;
    /// <summary>
    /// Merged leaderboard rows in display order, including the local player's row when it was
    /// placed among the server entries.
    /// </summary>
    List<LeaderboardItem> leaderBoard = new List<LeaderboardItem>(20);
    public LocalizationUIElement giftText;

    public Button startButton;
    public RectTransform getMPEnergyRect;
    /// <summary>
    /// Frame counter for the periodic availability check in Update.
    /// </summary>
    int frames = 0;
    /// <summary>
    /// Set while battle energy is still regenerating, so that Update keeps the countdown text
    /// current.
    /// </summary>
    bool timerEnabled = false;
    /// <summary>
    /// Request state for the top-medal list: 0 means send, 1 means sent and awaiting a reply, and a
    /// reply increments it past 1, after which Update sends no further requests.
    /// </summary>
    int topMedalListLoading = 0;
    /// <summary>
    /// Time.time of the last successful send, used by Update to resend after a five-second timeout.
    /// </summary>
    float timeSendTopMedalList;

    /// <summary>
    /// Index at which the local player was merged into leaderBoard, or -1 if no server entry had
    /// fewer or equal medals.
    /// </summary>
    int indexInsertMyRank = 0;
    /// <summary>
    /// Rank offset added to server entries after the player's row: 1 when the player was placed
    /// above an entry with fewer medals, 0 on a tie.
    /// </summary>
    int changeAfterMyRank = 0;
    /// <summary>
    /// Diamond cost to skip the energy timer, scaled by remaining fill in setBattleUIAvailable and
    /// charged by payForBattle.
    /// </summary>
    int skipPrice = 0;

    public RectTransform GPlayLeaderboardsButton;

    public struct ThemeLevelCharacter
    {
        public byte themeID;
        public byte levelID;
        public Gval.GLOBALTYPE character;
    }

    /// <summary>
    /// One leaderboard row; ranking is the number displayed, which may already include the offset
    /// for the merged player row.
    /// </summary>
    public class LeaderboardItem
    {
        public int ranking;
        public long playerId;
        public string playerName;
        public int playerMedals;

        public LeaderboardItem(long playerId, string playerName, int playerMedals, int ranking)
        {
            this.playerId = playerId;
            this.playerName = playerName;
            this.playerMedals = playerMedals;
            this.ranking = ranking;
        }

        public LeaderboardItem()
        {
        }
    }

    private void Update()
    {
        updateDarkening();
        frames++;
        // The counter is incremented first and then tested, so the check runs on every 31st frame.
        if (frames > 30)
        {
            frames = 0;
            checkBattleAvailability();
        }

        if (topMedalListLoading == 0)
        {
            if (sendGetTopMedalList(0))
                topMedalListLoading = 1;
        }
        else if (topMedalListLoading == 1)
        {
            // No reply within five seconds drops the state back to 0, so the next frame resends
            // the request.
            if (Time.time - timeSendTopMedalList > 5f)
                topMedalListLoading = 0;
        }

        if (timerEnabled)
        {
            giftText.text = Loc.getString(Loc.ID.ui_text_timeuntilnextbattle) + "\n" + GloFu.returnTimeInMinutesSecondsFormat(ScoreCounter.instance.secondsUntilEnergyRegen_multiplayer());
            // When the countdown reaches zero the timer stops and availability is rechecked, which
            // can switch the start button back on.
            if (ScoreCounter.instance.secondsUntilEnergyRegen_multiplayer() <= 0)
            {
                giftText.text = Loc.getString(Loc.ID.ui_text_timeuntilnextbattle) + GloFu.returnTimeInMinutesSecondsFormat(ScoreCounter.instance.secondsUntilEnergyRegen_multiplayer());
                timerEnabled = false;
                checkBattleAvailability();
                giftText.refresh(true);
            }
        }
    }

    public override void init()
    {
        playerMedals.text = ScoreCounter.instance.playerMedals.ToString();
        playerName.text = Settings.instance.currentAccount.name;
        skipPrice = ResLoad.instance.generalConfigsAsset.MPEnergyTimerSkipPrice;
    }

    public override void show()
    {
        // The -1 argument is passed through unchanged to the progress panel setup.
        ProgressPanelsV2.instance.setPreviousScreenSetupValue(transform, -1);
        setDarkening();
        animatedMenuElement.showAnimated();
        checkBattleAvailability();
    }

    protected override void closeMe()
    {
        fadingBackGround = true;
        animatedMenuElement.hideAnimated();
    }

    protected override void destroyed()
    {

    }

    protected override void setupInfo(string arg)
    {

    }

    public void startOpponentSearch()
    {
        searchOpponent = true;
        // The coroutine restores the battle view when it finishes, unless it found an opponent.
        StartCoroutine(searchingOpponent());
    }

    public void cancelOpponentSearch()
    {
        searchOpponent = false;
    }

    private void loadLeaderboard()
    {
        // The list is rebuilt from scratch on each reply, so old rows are destroyed first.
        GloFu.destroyChildren(leaderboardLayouter);

        int num_names = leaderBoard.Count;

        // At most ten rows are shown even when more entries were received.
        if (num_names > 10)
        {
            num_names = 10;
        }

        for (int n = 0; n < num_names; n++)
        {
            RectTransform leaderboardUI = Instantiate(leaderboardTemplate, leaderboardTemplate.position, leaderboardTemplate.rotation);

            leaderboardUI.SetParent(leaderboardLayouter, false);

            Text nameAndRank = leaderboardUI.GetChild(0).GetComponent<Text>();
            nameAndRank.text = string.Format("{0}. {1}", leaderBoard[n].ranking, leaderBoard[n].playerName);

            Text medals = leaderboardUI.GetChild(1).GetComponent<Text>();
            medals.text = leaderBoard[n].playerMedals.ToString();

            // The current account's row, whether merged locally or sent by the server, is
            // highlighted in yellow.
            if (Settings.instance.currentAccount != null && leaderBoard[n].playerId == Settings.instance.currentAccount.userID)
            {
                nameAndRank.color = Color.yellow;
                medals.color = Color.yellow;
            }

            leaderboardUI.gameObject.SetActive(true);
        }

        // The player was not merged into the list because every received entry had more medals, so
        // an extra highlighted row is appended using the server ranking.
        if (indexInsertMyRank == -1)
        {
            RectTransform leaderboardUI = Instantiate(leaderboardTemplate, leaderboardTemplate.position, leaderboardTemplate.rotation);

            leaderboardUI.SetParent(leaderboardLayouter, false);

            Text nameAndRank = leaderboardUI.GetChild(0).GetComponent<Text>();

            string ranking = "-";
            // A ranking of 0 shows "-", values below 10000 show the number, and larger values show
            // "10000+", for example 12345 becomes "10000+. name".
            if (ScoreCounter.instance.playerMedalsRanking != 0)
            {
                if (ScoreCounter.instance.playerMedalsRanking < 10000)
                {
                    ranking = DataUtils.intToString(ScoreCounter.instance.playerMedalsRanking);
                }
                else
                {
                    ranking = "10000+";
                }
            }
            nameAndRank.text = ranking + string.Format(". {0}", Settings.instance.currentAccount.name);

            Text medals = leaderboardUI.GetChild(1).GetComponent<Text>();
            medals.text = ScoreCounter.instance.playerMedals.ToString();

            nameAndRank.color = Color.yellow;
            medals.color = Color.yellow;

            leaderboardUI.gameObject.SetActive(true);
        }
    }

    IEnumerator searchingOpponent()
    {
        battleView.gameObject.SetActive(false);
        searchingOpponentRect.gameObject.SetActive(true);
        // The medal tolerance starts at 100 and the battle ID is reset to 0, which the loop below
        // reads as "no opponent yet".
        ScoreCounter.instance.onlineBattleData.searchMedalTolerance = 100;
        ScoreCounter.instance.onlineBattleData.getData.battleID = 0; //clear battleID

        // Each try picks a new random theme, level and character before asking the server for an
        // opponent.
        int tries = 5;
        while (tries > 0 && searchOpponent)
        {
            tries--;
            selectRandom_Char_Theme_Level();
            if (!ScoreCounter.instance.onlineBattleData.getFromServer())
            {
                // A request that could not be sent clears the flag, so the code below takes the
                // same path as a user cancel.
                searchOpponent = false;
                break;
            }
            while (ScoreCounter.instance.onlineBattleData.loadingData)
            {
                // Spins the loading icon at 600 degrees per second in unscaled time while the
                // request is pending.
                loadingImage.transform.Rotate(new Vector3(0f, 0, -60 * 10f * Time.unscaledDeltaTime));
                yield return null;
            }
            if (ScoreCounter.instance.onlineBattleData.getData.battleID == 0)
            {
                // Each failed try widens the tolerance by medals/30, capped at 100; with 1500
                // medals the tolerance goes 100, 150, 200, 250, 300.
                ScoreCounter.instance.onlineBattleData.searchMedalTolerance += Mathf.Min(ScoreCounter.instance.playerMedals / 30, 100);
            }
            else
            {
                break; //found opponent
            }
        }
        if (!searchOpponent) //cancel battle
        {
            searchingOpponentRect.gameObject.SetActive(false);
            battleView.gameObject.SetActive(true);
            yield break;
        }
        if (ScoreCounter.instance.onlineBattleData.getData.battleID == 0) //opponent not found
        {
            searchOpponent = false;
            searchingOpponentRect.gameObject.SetActive(false);
            battleView.gameObject.SetActive(true);
            yield break;
        }

        searchOpponent = false;
        searchingOpponentRect.gameObject.SetActive(false);
        // The opponent card shows the first boost icon of the character chosen on the last try.
        characterImage.sprite = GlobalController.selectedCharacter.characterBoost.boosts[0].getBoostIcon();
        opponentName.text = ScoreCounter.instance.onlineBattleData.getData.playerName;
        opponentFoundRect.gameObject.SetActive(true);
        // The found-opponent card stays visible for three seconds before the guide event starts
        // the battle.
        yield return new WaitForSeconds(3f);
        foxGuide.instance.foxGuideEventReceived(Loc.ID.event_start_multiplayerbattle);
    }

    public void selectRandom_Char_Theme_Level()
    {
        selectRandomUnlocked_theme_level();
        selectRandomUnlocked_char();
    }

    public void selectRandomUnlocked_theme_level()
    {
        // listUnlockedLevels holds pairs of theme and level numbers, which are converted to
        // zero-based indices below.
        int listSize = DatabaseEscape.instance.listUnlockedLevels.Count;
        int randomIndex = UnityEngine.Random.Range(0, listSize);
        KeyValuePair<ThemeInfo.THEME, short> themeLevelPair = DatabaseEscape.instance.listUnlockedLevels[randomIndex];

        // Boss levels are rejected: the first pick plus up to 19 rerolls; if all of them are boss
        // levels, theme 0 and level 0 are used and the character is left unchanged.
        int pickTries = 20;
        while (ResLoad.instance.isLevelBossLevel((int)themeLevelPair.Key, themeLevelPair.Value))
        {
            pickTries--;
            if (pickTries <= 0) //Got stuck picking a boss level
            {
                ProgressPanelsV2.instance.selectedLevelIndex = 0;
                ProgressPanelsV2.instance.selectedThemeIndex = 0;
                return;
            }
            randomIndex = UnityEngine.Random.Range(0, listSize);
            themeLevelPair = DatabaseEscape.instance.listUnlockedLevels[randomIndex];
        }

        // For example a pair of theme 2 and level 5 gives theme index 1 and level index 4.
        ProgressPanelsV2.instance.selectedThemeIndex = (int)themeLevelPair.Key - 1;
        ProgressPanelsV2.instance.selectedLevelIndex = themeLevelPair.Value - 1;

        //Theme default char
        GlobalController.selectedCharacter = ResLoad.instance.themeInfos[ProgressPanelsV2.instance.selectedThemeIndex].characters[0];

    }

    public bool selectRandomUnlocked_char()
    {
        // Collects the indexes of the selected theme's characters that appear in the unlocked
        // list.
        List<int> unlockedCharIndexes = new List<int>(5);

        CharacterInfoAsset[] themeChars = ResLoad.instance.themeInfos[ProgressPanelsV2.instance.selectedThemeIndex].characters;
        for (int i = 0; i < themeChars.Length; i++)
        {
            Gval.GLOBALTYPE c = themeChars[i].myType;
            if (DatabaseEscape.instance.listUnlockedCharacters.Contains(c))
            {
                unlockedCharIndexes.Add(i);
            }
        }

        if (unlockedCharIndexes.Count == 0)
        {
            // With no unlocked character the default set by selectRandomUnlocked_theme_level stays
            // selected.
            return false;
        }

        int randomIndex = UnityEngine.Random.Range(0, unlockedCharIndexes.Count);
        GlobalController.selectedCharacter = themeChars[unlockedCharIndexes[randomIndex]];

        return true;


    }

    private void checkBattleAvailability()
    {
        bool battleAvailable = true;
        // The connection check runs first because it also sets the gift text; the energy timer is
        // only checked when connected.
        battleAvailable = checkNetworkConnected();
        if (battleAvailable)
        {
            battleAvailable = checkMultiPlayerTimeHasPassed();
        }

        setBattleUIAvailable(battleAvailable);
    }

    public bool checkNetworkConnected()
    {
        if (PacketHandlerEscape.instance.canSendPackets())
        {
            // Connected: the gift text shows the win-a-battle message.
            giftText.id = Loc.ID.ui_text_winabattle;
            giftText.refresh();
            return true;
        }
        else
        {
            giftText.id = Loc.ID.ui_text_not_connected;
            giftText.refresh();
        }
        return false;
    }

    public bool checkMultiPlayerTimeHasPassed()
    {
        if (ScoreCounter.instance.secondsUntilEnergyRegen_multiplayer() > 0)
        {
            timerEnabled = true;
            // This method disables the battle UI itself, so callers only need the return value for
            // their own logic.
            setBattleUIAvailable(false);
            return false;
        }
        else
        {
            return true;
        }
    }

    private void setBattleUIAvailable(bool available)
    {
        // Each branch runs only when the start button's state actually changes, so repeated calls
        // with the same value do nothing.
        if (available && !startButton.gameObject.activeSelf)
        {
            startButton.gameObject.SetActive(true);
            getMPEnergyRect.gameObject.SetActive(false);
            battleView.transform.GetChild(0).GetComponent<Image>().color = Color.white;
        }
        else if (!available && startButton.gameObject.activeSelf)
        {
            // The skip price scales with the energy fill amount; a configured price of 100 with a
            // fill amount of 0.25 gives 25 diamonds.
            skipPrice = (int)(ResLoad.instance.generalConfigsAsset.MPEnergyTimerSkipPrice * ScoreCounter.instance.getMPEnergyFillAmount());
            // The price label and ad icon are found by fixed child positions, so the panel
            // hierarchy must keep this layout.
            getMPEnergyRect.GetChild(1).GetChild(0).GetChild(0).GetComponent<LocalizationUIElement>().text = skipPrice.ToString();
            GloFu.SetAdsAvailabeUI(Gval.ADSUITYPE.MULTIPLAYERAD, true, new Transform[] { getMPEnergyRect.GetChild(2).transform }, 0); //Show ad icon at startup if available
            // The buy-energy panel appears only for a positive price.
            if (ResLoad.instance.generalConfigsAsset.MPEnergyTimerSkipPrice * ScoreCounter.instance.getMPEnergyFillAmount() > 0)
            {
                getMPEnergyRect.gameObject.SetActive(true);
            }
            startButton.gameObject.SetActive(false);
            // The battle view's first child image is dimmed to half alpha while battles are
            // unavailable; the available branch restores full white.
            battleView.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        }
    }

    private bool sendGetTopMedalList(int pageIndex)
    {

        // Returning false leaves the request state at 0, so Update retries on the next frame.
        if (!PacketHandlerEscape.instance.versionCheckOK || !NetworkClient.instance.connected)
        {
            return false;
        }
        if (pageIndex == 0)
        {
            // The first page is preceded by a GetRank medal update, so a send failure there also
            // cancels the list request.
            if (!startGetMedalRanking())
            {
                return false;
            }
        }

        PacketTopMedalList.Data requestData = new PacketTopMedalList.Data();
        // The request carries no names; numMedalNames is only filled in by the server reply.
        requestData.numMedalNames = 0;
        requestData.pageIndex = pageIndex;
        PacketTopMedalList packet = new PacketTopMedalList(requestData);
        if (NetworkClient.instance.sendPacket(packet))
        {
            timeSendTopMedalList = Time.time;
            return true;
        }
        return false;
    }

    public void topMedalListReceived(PacketTopMedalList packet)
    {
        // Advances the request state Update reads; after a reply to a sent request the value is 2
        // and polling stops.
        topMedalListLoading++;
        if (packet.data.pageIndex == 0)
        {
            // A first page starts a new list, so the merge state is reset and the player may be
            // inserted again.
            indexInsertMyRank = -1;
            changeAfterMyRank = 0;
            leaderBoard.Clear();
        }
        byte numNames = packet.data.numMedalNames;
        for (byte n = 0; n < numNames; n++)
        {
            string playerName = packet.data.listMedalName[n].name;
            int rank = packet.data.listMedalName[n].rank;
            int medal = packet.data.listMedalName[n].medals;
            long userid = packet.data.listMedalName[n].userid;
            // The server's own entry for the player is dropped because the player is inserted
            // locally using current medal counts.
            if (Settings.instance.currentAccount != null && userid == Settings.instance.currentAccount.userID)
            {
                continue;
            }

            if (indexInsertMyRank == -1)
            {
                // The player goes before the first entry with fewer medals and takes that entry's
                // rank, and later entries move down one; with 500 medals and entries of 800, 600
                // and 400 at ranks 1 to 3, the player is 3 and the 400 entry becomes 4.
                if (medal < ScoreCounter.instance.playerMedals)
                {
                    indexInsertMyRank = leaderBoard.Count;
                    changeAfterMyRank = 1;

                    int insertedRank = 1;
                    // When the first entry already has fewer medals, the player is ranked 1.
                    if (leaderBoard.Count > 0)
                    {
                        insertedRank = rank;
                    }
                    leaderBoard.Add(new LeaderboardItem(Settings.instance.currentAccount.userID, Settings.instance.currentAccount.name, ScoreCounter.instance.playerMedals, insertedRank));
                    leaderBoard.Add(new LeaderboardItem(userid, playerName, medal, rank + changeAfterMyRank));
                }
                else if (medal == ScoreCounter.instance.playerMedals)
                {
                    // On a tie the player shares the entry's rank and later ranks are not shifted.
                    indexInsertMyRank = leaderBoard.Count;
                    changeAfterMyRank = 0;

                    leaderBoard.Add(new LeaderboardItem(Settings.instance.currentAccount.userID, Settings.instance.currentAccount.name, ScoreCounter.instance.playerMedals, rank));
                    leaderBoard.Add(new LeaderboardItem(userid, playerName, medal, rank + changeAfterMyRank));
                }
                else
                {
                    leaderBoard.Add(new LeaderboardItem(userid, playerName, medal, rank + changeAfterMyRank));
                }
            }
            else
            {
                leaderBoard.Add(new LeaderboardItem(userid, playerName, medal, rank + changeAfterMyRank));
            }
        }
        loadLeaderboard();
    }

    bool startGetMedalRanking()
    {
        if (!PacketHandlerEscape.instance.canSendPackets())
        {
            return false;
        }
        // Asks the server for the player's medal rank before the top list is requested.
        PacketUpdateMedals packetUpdateMedals = new PacketUpdateMedals(new PacketUpdateMedals.Data { action = (byte)Network.enums.UpdateMedalAction.GetRank });
        return NetworkClient.instance.sendPacket(packetUpdateMedals);
    }

    public void payForBattle()
    {
        // The diamonds are charged only once; on failure nothing else changes.
        if (ScoreCounter.instance.payWithDiamonds(skipPrice))
        {
            ScoreCounter.instance.giveMultiPlayerEnergy();
            Settings.setSettingUser(DatabaseEscape.KeyValueUser.koins, DataUtils.intToString((int)ScoreCounter.instance.playerCoins));
            Settings.saveSettingsUserAsync();
            ProgressPanelsV2.instance.updateCoinValue();
            ProgressPanelsV2.instance.updateDiamondValue();
            // With energy restored this call returns true without changing the UI; the start
            // button comes back at the next periodic availability check or when the countdown in
            // Update reaches zero.
            checkMultiPlayerTimeHasPassed();
        }
    }
}
