/*
 * Parses one tab-separated block of text into language lists and, for the chosen language, a table
 * of where each translated cell sits, then serves strings by slicing that block. The first line
 * holds language names and the second their native names, each after a leading key column. Every
 * later line is one text row, and its position counted from zero equals the numeric value of an ID
 * member. instantiate builds the shared instance, and setActiveLang or loadLang must run next to
 * fill the offset table. Until then getString and getScoreText return empty strings.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Holds the whole translation text plus per-row offsets for one language, so a lookup is a single
/// Substring on the stored text rather than a search.
/// </summary>
public class Loc
{
    /// <summary>
    /// Each member's value is the zero-based index of its data row, counted after the two header
    /// lines, so values must match row order in the text exactly. Gaps in the numbering, such as
    /// 122 or 157 to 164, still occupy rows in the text; they just have no name here.
    /// </summary>
    [System.Serializable]
    public enum ID
    {
        /// <summary>
        /// Row 0; getString returns an empty string for this value without reading the table.
        /// </summary>
        loc_none = 0,
        button_start = 1,
        button_back = 2,
        button_menu = 3,
        button_unlock = 4,
        button_next = 5,
        button_restart = 6,
        button_yeah = 7,
        button_close = 8,
        button_ok = 9,
        button_resume = 10,
        button_foxmenu = 11,
        button_foxgame = 12,
        button_twitter = 13,
        button_facebook = 14,
        button_buy_coins = 15,
        button_buy_energy = 16,
        button_select_boost = 17,
        button_cancel = 18,
        button_select_level = 19,
        ui_speed = 20,
        ui_turning = 21,
        ui_health = 22,
        ui_select_character = 23,
        ui_highscores = 24,
        ui_game_over = 25,
        ui_results = 26,
        ui_points_best = 27,
        ui_total = 28,
        ui_earned = 29,
        ui_equip_and_change = 30,
        ui_boost = 31,
        ui_helper = 32,
        ui_what_to_do = 33,
        ui_challenges = 34,
        ui_reward = 35,
        ui_paused = 36,
        ui_collected_num = 37,
        event_changemenuscreen = 38,
        button_buy_pack = 39,
        button_worldMap_chest = 40,
        button_highscores = 41,
        button_settings = 42,
        button_slotmachine = 43,
        button_switch_points_challenges = 44,
        button_disablefox = 45,
        button_openchest = 46,
        ui_settings = 47,
        ui_music = 48,
        ui_effects = 49,
        ui_antialiasing = 50,
        ui_on = 51,
        ui_off = 52,
        ui_set_boost_pos = 53,
        ui_num_times = 54,
        button_closechest = 55,
        button_exitslotmachine = 56,
        button_share_result = 57,
        button_togglecamerashake = 58,
        button_quickStart = 59,
        button_credits = 60,
        button_exitGame = 61,
        button_cartoon = 62,
        button_fb_login = 63,
        button_fb_logout = 64,
        button_map = 65,
        ui_buy_coins = 66,
        ui_buy = 67,
        ui_get_energy = 68,
        ui_upgrade_boost = 69,
        ui_upgrade_boost_question = 70,
        ui_unlock_boost_question = 71,
        ui_cost = 72,
        ui_recharge_boost = 73,
        ui_recharge_boost_question = 74,
        ui_unlock_boost = 75,
        ui_character_unlock = 76,
        ui_character_unlock_question = 77,
        ui_level_unlock = 78,
        ui_level_unlock_question = 79,
        ui_healtandtimebar = 80,
        ui_boost_button_position = 81,
        ui_low = 82,
        ui_med = 83,
        ui_high = 84,
        ui_max = 85,
        ui_accessories = 86,
        ui_watch_ad = 87,
        ui_challenge_completed = 88,
        ui_popup_ok = 89,
        ui_open_browser = 90,
        ui_free_energy_regen = 91,
        ui_achievements = 92,
        ui_confirm = 93,
        ui_upgrade_character = 94,
        ui_login_nickname_pressed = 95,
        ui_login_select = 96,
        ui_login_new = 97,
        ui_login_forget = 98,
        ui_login_change = 99,
        ui_login_ok = 100,
        ui_login_google = 101,
        ui_login_account = 102,
        ui_profile = 103,
        ui_continue = 104,
        ui_level_up = 105,
        ui_gift = 106,
        ui_text_unlocksatlevel = 107,
        ui_score = 108,
        ui_swipe_view = 109,
        button_skipactivetutorial = 110,
        button_account = 111,
        button_showtutorial = 112,
        button_upgrade = 113,
        ui_text_goals = 114,
        button_skip = 115,
        button_buy = 116,
        button_goal_info = 117,
        button_goal_go = 118,
        button_pay_for_battle = 119,
        ui_text_get = 120,
        ui_text_fill = 121,
        /// <summary>
        /// Value 122 is skipped, so row 122 of the text is never requested through this enum.
        /// </summary>
        ui_text_shop = 123,
        ui_text_completeinsinglerun = 124,
        ui_text_xplevelrequired = 125,
        ui_text_locked = 126,
        ui_text_charge = 127,
        ui_text_all = 128,
        ui_text_quality = 129,
        char_fox = 130,
        char_bear = 131,
        char_alligator = 132,
        char_moose = 133,
        char_wild_boar = 134,
        char_bison = 135,
        char_horse = 136,
        char_goat = 137,
        char_ostrich = 138,
        char_cow = 139,
        char_walrus = 140,
        char_elephant = 141,
        char_mammoth = 142,
        char_rat = 143,
        char_wolverine = 144,
        char_bear_polar = 145,
        char_fox_arctic = 146,
        char_goat_mountain = 147,
        char_cthulhu = 148,
        char_dragon = 149,
        enemy_hunter = 150,
        char_panda = 151,
        char_snow_monkey = 152,
        char_pig = 153,
        char_tiger = 154,
        char_yak = 155,
        char_deer = 156,
        /// <summary>
        /// Values jump from 156 to 165 here; the rows between must still exist in the text for the
        /// later rows to line up.
        /// </summary>
        enemy_hunterred = 165,
        enemy_indian = 166,
        enemy_huntergreen = 167,
        enemy_penquin = 168,
        enemy_golfer = 169,
        enemy_cook = 170,
        enemy_ogre = 171,
        enemy_soldier = 172,
        enemy_caveman = 173,
        enemy_eskimo = 174,
        enemy_miner = 175,
        enemy_cowboy = 176,
        enemy_turkey = 177,
        enemy_vulture = 178,
        enemy_hazmat_scientist = 179,
        enemy_mad_scientist = 180,
        enemy_miner_barrel = 181,
        enemy_touristmale = 182,
        enemy_touristfemale = 183,
        enemy_lumber_george = 184,
        enemy_vulture_bicycle = 185,
        enemy_dancer = 186,
        enemy_lion_dancers = 187,
        enemy_ninja = 188,
        enemy_repairman = 189,
        enemy_samurai = 190,
        enemy_big_mecha = 191,
        enemy_robo_roller = 192,
        enemy_repairman_evil_clone = 193,
        goal_destroymechas = 197,
        goal_defeat_boss = 198,
        goal_use_ability = 199,
        goal_hitEnemies = 200,
        goal_hitEnemies_char = 201,
        goal_timed = 202,
        goal_timed_theme_level = 203,
        goal_timed_theme = 204,
        goal_useCharacterBoost_char = 205,
        goal_gainHP_theme_level = 206,
        goal_unlockCharacter_target = 207,
        goal_knockoutVehicle = 208,
        goal_knockoutVehicle_theme_level = 209,
        goal_unlockBoost_target = 210,
        goal_useGeneralBoost_target = 211,
        goal_collectKoins = 212,
        goal_collectKoins_theme_level = 213,
        goal_collectKoins_source = 214,
        goal_score = 215,
        goal_score_theme_level = 216,
        goal_knockoutEnemiesWithItem = 217,
        goal_knockoutEnemiesWithItem_theme_level = 218,
        goal_knockoutEnemiesWithItem_theme = 219,
        goal_upgradeBoost_char_target = 220,
        goal_upgradeBoost_target = 221,
        goal_knockoutEnemiesWithCharacterBoost_char = 222,
        goal_knockoutEnemiesWithCharacterBoost = 223,
        goal_knockoutEnemiesWithGeneralBoost_source = 224,
        goal_knockoutEnemiesWithGeneralBoost = 225,
        goal_collectKoin_theme = 226,
        goal_score_theme = 227,
        goal_takePartOnBossKill_theme = 228,
        goal_defeatBossSingleHandedly_theme = 229,
        goal_knockDownStructures_theme_level = 230,
        goal_combos_count_char = 231,
        goal_combos = 232,
        goal_knockOutMadScientists_theme_level = 233,
        goal_knockOutEnemiesWithBoostOneActivation_count_source = 234,
        goal_timed_nocrashing = 235,
        goal_dodge_projectiles = 236,
        event_closeselectionpanel = 237,
        event_selectionpanel = 238,
        event_select_item = 239,
        ui_select_helper = 240,
        ui_select_accessory = 241,
        goal_destroyBuffTotem = 242,
        goal_destroyBuffTotemSlimes = 243,
        goal_noinputs = 244,
        event_upgradepanel = 245,
        goal_defence = 246,
        boss_fatique = 247,
        fox_guide_destroygeneblenders = 248,
        fox_guide_firststargot = 249,
        ui_daily_event = 250,
        button_view_mode = 251,
        button_start_eventgamemode = 252,
        goal_event_crashmaximum = 253,
        goal_dailyevent_passed = 254,
        button_free_upgrade = 255,
        ui_free_upgrade = 256,
        ui_starter_pack = 257,
        ach_hitEnemiesCharacterBoost = 258,
        ach_score = 259,
        ach_collectKoin = 260,
        ach_gainHP = 261,
        ach_useGeneralBoost = 262,
        ach_knockoutVehicle = 263,
        ach_timed = 264,
        ach_comboCount = 265,
        ach_knockoutWithItem = 266,
        ach_hitEnemies = 267,
        goal_defence_desc = 268,
        forest_theme = 269,
        desert_theme = 270,
        arctic_theme = 271,
        ui_text_unlocksat = 272,
        ui_text_claim = 273,
        ui_text_youwon = 274,
        ui_text_youlost = 275,
        ui_select = 276,
        ui_text_bonus = 277,
        button_buy_accessory = 278,
        ui_text_equipped = 279,
        ui_text_completed = 280,
        ui_text_ready = 281,
        ui_event_showingamegoalinfo = 282,
        ui_text_nogoals = 283,
        ui_text_outofenergy = 284,
        ui_text_maxplayerlevel = 285,
        ui_text_newgoals = 286,
        ui_text_global = 287,
        ui_text_doublekoins = 288,
        ui_text_level = 289,
        ui_text_leaderboards = 290,
        ui_text_winabattle = 291,
        ui_text_skipgoal = 292,
        ui_text_allgoalsdone = 293,
        ui_text_lvlup = 294,
        ui_text_available = 295,
        ui_text_playerlevel = 296,
        ui_text_received = 297,
        fox_lets_have_fun = 298,
        fox_job_well_done = 303,
        fox_great_result = 304,
        fox_great_job = 305,
        fox_thumbs_up = 308,
        fox_levelpassed_thumbs_up = 309,
        fox_levelpassed_great_job = 310,
        fox_levelpassed_incredibleplay = 311,
        ui_level_passed = 312,
        fox_better_luck_next_time = 313,
        fox_oh_well = 314,
        fox_those_pesky_hunters = 318,
        fox_welcome_to_crashing_season = 324,
        fox_welcome_selectfirstlevel = 325,
        fox_camera_tactical = 326,
        fox_camera_action = 327,
        fox_level_progress_passed = 332,
        fox_bosslevelstarted = 333,
        fox_attack = 334,
        fox_boss_defeated_collect_koin = 336,
        fox_boss_playerdead = 337,
        fox_endlevel = 338,
        fox_bosslastplayerdead = 339,
        fox_boss_excavator = 340,
        fox_boss_selectcharacter = 341,
        /// <summary>
        /// Placeholder names like this one keep a row index named so the numbering stays tied to
        /// the text layout.
        /// </summary>
        _unused_342 = 342,
        fox_boss_lumberjack = 343,
        fox_guide_choosecameraview = 344,
        fox_guide_select_level_explain = 345,
        fox_guide_select_level = 346,
        fox_guide_character_select_explain = 347,
        fox_guide_open_boost_menu_from_here = 348,
        fox_guide_start_level_from_here = 349,
        fox_guide_movement_explain = 350,
        fox_guide_boost_is_ready = 351,
        fox_guide_use_that_rock = 352,
        fox_guide_collect_hp = 353,
        fox_guide_you_took_damage = 354,
        fox_guide_explainfacebook = 355,
        fox_guide_usecatapult = 356,
        fox_guide_levelstarted = 357,
        fox_guide_destroyarrows = 358,
        fox_guide_disabledguide = 359,
        fox_guide_buyboosts = 360,
        fox_guide_theend = 361,
        fox_guide_leveltwoopen = 362,
        fox_guide_startTutorial = 363,
        fox_guide_theseareyourgoals = 364,
        fox_guide_levelup = 365,
        fox_guide_likeusonfacebook = 366,
        fox_guide_youringamegoals = 367,
        fox_guide_event_goaliconsinposition = 368,
        fox_guide_permissionneeded = 369,
        ui_text_permissioneededreadwrite = 370,
        ui_text_ongoing_goal = 371,
        ui_text_koins_gained = 372,
        ui_text_sec = 373,
        ui_text_combos = 374,
        ui_text_score = 375,
        ui_text_boss_defeated = 376,
        ui_text_challenge_stars = 377,
        ui_text_levels = 378,
        ui_text_open_all = 379,
        ui_text_next_theme_opens = 380,
        ui_text_challenge_completed = 381,
        ui_text_characters = 382,
        ui_text_in_progress = 383,
        ui_text_premium_characters = 384,
        ui_text_canbeusedanystage = 385,
        ui_text_premium = 386,
        ui_text_gain = 387,
        ui_text_power = 388,
        ui_text_play = 389,
        ui_text_boss_bonus = 390,
        ui_text_free = 391,
        ui_text_unlocked = 392,
        ui_text_upgraded = 393,
        ui_text_acc_cubeexplanation = 395,
        ui_text_acc_reducedamage = 396,
        ui_text_acc_extrahp = 397,
        ui_text_acc_reduceboosttime = 398,
        ui_equipping_activates = 399,
        object_log = 400,
        object_catapult = 401,
        oriental_theme = 402,
        boost_normal_spin = 405,
        boost_normal_spin_description = 406,
        boost_normal_fear = 407,
        boost_normal_fear_description = 408,
        boost_normal_packcharge = 409,
        boost_normal_packcharge_description = 410,
        boost_normal_turd = 411,
        boost_normal_turd_description = 412,
        boost_normal_tailwhip = 413,
        boost_normal_tailwhip_description = 414,
        boost_normal_slam = 415,
        boost_normal_slam_description = 416,
        boost_normal_kickbackprojectile = 417,
        boost_normal_kickbackprojectile_description = 418,
        boost_normal_charge = 419,
        boost_normal_charge_description = 420,
        boost_normal_roundhousekick = 421,
        boost_normal_roundhousekick_description = 422,
        boost_normal_smash = 423,
        boost_normal_smash_description = 424,
        boost_normal_fartcloud = 425,
        boost_normal_fartcloud_description = 426,
        boost_normal_ninjaclaw = 427,
        boost_normal_ninjaclaw_description = 428,
        boost_normal_ice_shards = 429,
        boost_normal_ice_shards_description = 430,
        boost_normal_ice_mines = 431,
        boost_normal_ice_mines_description = 432,
        boost_normal_aura_charge = 433,
        boost_normal_aura_charge_description = 434,
        boost_normal_flamer = 435,
        boost_normal_flamer_description = 436,
        boost_normal_gravity = 437,
        boost_normal_gravity_description = 438,
        boost_general_koinmagnet = 440,
        boost_general_koinmagnet_description = 441,
        boost_general_squirrel = 442,
        boost_general_squirrel_description = 443,
        boost_general_hammer = 444,
        boost_general_hammer_description = 445,
        boost_general_slomo = 446,
        boost_general_slomo_description = 447,
        boost_general_boxing_worm = 448,
        boost_general_boxing_worm_description = 449,
        boost_general_fear = 450,
        boost_general_fear_description = 451,
        boost_general_charm = 452,
        boost_general_charm_description = 453,
        boost_general_rejunevation = 454,
        boost_general_rejunevation_description = 455,
        boost_general_shield = 456,
        boost_general_shield_description = 457,
        boost_general_headgehog_spikes = 458,
        boost_general_headgehog_spikes_description = 459,
        boost_effect_duration = 470,
        boost_effect_unit_projectiles = 471,
        boost_effect_unit_sec = 472,
        boost_effect_unit_meters = 473,
        boost_normal_ninjaclaw_info = 474,
        boost_normal_spin_info = 475,
        boost_normal_fear_info = 476,
        boost_normal_packcharge_info = 477,
        boost_normal_turd_info = 478,
        boost_normal_tailwhip_info = 479,
        boost_normal_slam_info = 480,
        boost_normal_kickbackprojectile_info = 481,
        boost_normal_charge_info = 482,
        boost_normal_roundhousekick_info = 483,
        boost_normal_smash_info = 484,
        boost_normal_fartcloud_info = 485,
        boost_general_squirrel_info = 486,
        boost_general_hammer_info = 487,
        boost_general_slomo_info = 488,
        boost_general_boxing_worm_info = 489,
        boost_general_fear_info = 491,
        boost_general_charm_info = 492,
        boost_general_rejunevation_info = 493,
        boost_general_shield_info = 494,
        boost_general_headgehog_spikes_info = 495,
        boost_general_koinmagnet_info = 490,
        boost_normal_ice_shards_info = 496,
        boost_normal_ice_mines_info = 497,
        boost_normal_aura_charge_info = 498,
        boost_normal_flamer_info = 499,
        boost_normal_gravity_info = 500,
        boost_normal_panda = 501,
        boost_normal_panda_description = 502,
        boost_normal_panda_info = 503,
        boost_normal_monkey = 504,
        boost_normal_monkey_description = 505,
        boost_normal_monkey_info = 506,
        boost_normal_deer = 507,
        boost_normal_deer_description = 508,
        boost_normal_deer_info = 509,
        boost_normal_tiger = 510,
        boost_normal_tiger_description = 511,
        boost_normal_tiger_info = 512,
        boost_normal_yak = 513,
        boost_normal_yak_description = 514,
        boost_normal_yak_info = 515,
        _unused_520 = 520,
        _unused_521 = 521,
        _unused_522 = 522,
        ui_watchad_freeupgrade_desc = 523,
        event_serverside = 524,
        free_upgrade = 525,
        event_clientside = 526,
        event_open_client_event_panel = 527,
        ach_knockout = 530,
        ach_knockout_with_item = 531,
        ach_gain_combo = 532,
        ach_knock_down = 533,
        ach_friendly_fire = 534,
        ach_survive = 535,
        ach_dont_crash_walls = 536,
        ach_dont_touch_anything = 537,
        ach_take_hits_not_wall = 538,
        ach_crash_into_walls = 539,
        ach_collect_candy = 540,
        ach_dodge_projectiles = 541,
        ach_collect_koins = 542,
        ach_earn_score = 543,
        ach_find_secret = 544,
        ach_find_secrets_forest = 545,
        ach_find_secrets_desert = 546,
        ach_find_secrets_arctic = 547,
        ach_get_stunned = 548,
        ach_no_turning = 549,
        ach_turn = 550,
        ach_start_turn = 551,
        ach_swim = 552,
        ach_cross_bridge = 553,
        ach_invite_friend = 554,
        ach_destroy_hunter_base = 555,
        ui_text_usediamondswakeup = 557,
        ui_text_watchadtowakeup = 558,
        ui_text_sleeping = 559,
        ui_text_charactersrested = 560,
        ui_text_tobecontinued = 561,
        ui_text_free_gift = 562,
        ui_text_gain_star_from_previous = 563,
        ui_text_choose = 564,
        ui_text_damage_reduction = 565,
        ui_text_total_bonuses = 566,
        ui_text_fb_placeholder = 567,
        ui_text_amazing = 568,
        ui_text_on_more_try = 569,
        ui_text_dont_give_up = 570,
        ui_text_amazing_work = 571,
        ui_text_not_enough_diamonds = 572,
        ui_text_full_energy = 573,
        ui_text_goals_to_do = 574,
        ui_text_loading = 575,
        ui_text_collect_stars = 576,
        ui_text_double = 577,
        ui_text_rewards = 578,
        ui_text_graphics = 579,
        ui_text_audio = 580,
        ui_text_connected_accounts = 581,
        ui_text_max_level = 582,
        ui_text_unlock_first = 583,
        ui_text_clear_roadblock = 584,
        ui_text_complete_before = 585,
        ui_text_come_back_and_play = 586,
        ui_text_multiplayer_ready = 587,
        ui_text_energy_full = 588,
        ui_text_instant_battle = 589,
        ui_text_return_map = 590,
        ui_text_forest = 591,
        ui_text_wildwest = 592,
        ui_text_arctic = 593,
        ui_text_helper = 594,
        ui_text_helpers = 595,
        ui_text_ability = 596,
        ui_text_abilities = 597,
        ui_coming_soon = 598,
        ui_text_timeuntilnextbattle = 599,
        ui_text_not_connected = 600,
        unused_601 = 601,
        ui_text_facebook_failed = 602,
        ui_text_google_failed = 603,
        ui_text_welcome_back = 604,
        ui_text_updateavailable = 605,
        ui_text_kos = 606,
        ui_text_time = 607,
        ui_text_koins = 608,
        ui_restricted_clicked = 609,
        shop_koin_1 = 610,
        shop_koin_2 = 611,
        shop_koin_3 = 612,
        shop_koin_4 = 613,
        shop_diamond_1 = 614,
        shop_diamond_2 = 615,
        shop_diamond_3 = 616,
        shop_diamond_4 = 617,
        shop_diamond_5 = 618,
        shop_diamond_6 = 619,
        shop_energy_add_1 = 620,
        shop_energy_fill = 621,
        shop_energy_capacity = 622,
        shop_energy_from_ad = 623,
        ui_text_yournickname = 624,
        ui_text_signin = 625,
        ui_text_language = 626,
        ui_text_new = 627,
        ui_text_go = 628,
        ui_text_chooselevel = 629,
        ui_next = 630,
        ui_previous = 631,
        ui_skip_rect = 632,
        ui_text_login = 633,
        ui_text_logout = 634,
        ui_text_link = 635,
        ui_text_statistics = 636,
        ui_text_performancemeasure = 637,
        ui_text_init_01 = 638,
        ui_text_init_02 = 639,
        ui_text_init_03 = 640,
        ui_text_init_04 = 641,
        ui_text_init_05 = 642,
        ui_text_battle = 643,
        ui_text_multiplayer = 644,
        event_start_multiplayerbattle = 645,
        ui_text_multiplayerexplain = 646,
        event_closemultiplayerinfo = 647,
        event_openmultiplayerinfo = 648,
        event_close_mulplayerbattleui = 649,
        event_search_multiplayer_opponent = 650,
        ui_text_minmaxcharacters = 651,
        ui_text_facebookgoogleexplanation = 652,
        ui_text_enternickname = 653,
        ui_text_complete = 654,
        ui_text_choosecharacter = 655,
        ui_text_theme_stage_x = 656,
        ui_button_menu_paused = 657,
        ui_more_games = 658,
        ui_my_gamez_logout = 659,
        button_show_detailed_score = 660,
        button_goalview_continue = 661,
        ui_text_continue = 662,
        ui_continuegame = 663,
        ui_skipchallenge = 664,
        ui_boss = 665,
        ui_goalfailed = 666,
        ui_goalstocomplete = 667,
        ui_goalsinsinglerun = 668,
        ui_challenge = 669,
        ui_social_achievements = 670,
        ui_social_leaderboards = 671,
        button_selected_info = 672,
        button_close_result_pic = 673,
        event_showselecobjinfo = 674,
        button_take_result_pic = 675,
        ui_text_oriental = 676,
        ui_text_rest_character_immediately = 677,
        ui_text_final = 678,
        event_switch_challenge_info = 689,
        event_diamonds_lost = 690,
        event_koins_lost = 691,
        event_giveup_game = 692,
        event_unlockitem = 693,
        event_switchinfoui = 694,
        event_continuegame = 695,
        event_show_roadblockinfo = 696,
        event_clear_roadblock = 697,
        ui_all_bonues = 698,
        event_select_hat = 699,
        hat_cube1 = 700,
        hat_cube2 = 701,
        hat_afro = 702,
        hat_unicorn = 703,
        hat_viking = 704,
        hat_beret = 705,
        hat_bowler = 706,
        hat_christmas = 707,
        hat_mohawk = 708,
        hat_propeller = 709,
        hat_stetson = 710,
        hat_explorer = 711,
        hat_lightbulbbowler = 712,
        hat_lightbulb = 713,
        hat_wizard = 714,
        hat_army = 715,
        hat_beanie = 716,
        hat_bunny_ears = 717,
        hat_clown = 718,
        hat_crown = 719,
        hat_fancy_lady = 720,
        hat_graduation = 721,
        hat_leprechaun = 722,
        hat_robin_hoodie = 723,
        hat_royal_crown = 724,
        hat_sombrero = 725,
        lore_fox = 800,
        lore_bear = 801,
        lore_alligator = 802,
        lore_moose = 803,
        lore_wild_boar = 804,
        lore_bison = 805,
        lore_horse = 806,
        lore_goat = 807,
        lore_ostrich = 808,
        lore_cow = 809,
        lore_walrus = 810,
        lore_wolverine = 811,
        lore_bear_polar = 812,
        lore_fox_arctic = 813,
        lore_goat_mountain = 814,
        lore_cthulhu = 815,
        lore_dragon = 816,
        lore_panda = 817,
        lore_yak = 818,
        lore_pig = 819,
        lore_snow_monkey = 820,
        lore_tiger = 821,
        lore_deer = 822,
        lore_helper_snail = 840,
        lore_helper_snake = 841,
        lore_helper_hedgehog = 842,
        lore_helper_magnet = 843,
        lore_helper_squirrel = 844,
        ui_text_nointernetconnection = 899,
        event_desc_infiniteboost_01 = 900,
        event_desc_minihunters_01 = 901,
        event_desc_speedrun_01 = 902,
        event_desc_timedcrashing_01 = 903,
        ui_test_completedefence_challenges = 904,
        ui_text_huntersvaulthit = 905,
        ui_text_huntersvaultdestroyed = 906,
        event_vault_explosion = 907,
        ui_text_post = 908,
        /// <summary>
        /// Highest value; _getString only returns text for it when the loaded table has more than
        /// 909 rows, otherwise it gives an empty string.
        /// </summary>
        LAST = 909,
    }
    /// <summary>
    /// Location of one translated cell inside allTranslations: offset is the index of its first
    /// character and len its character count. Since len is a short, a single cell is bounded to
    /// 32767 characters.
    /// </summary>
    private struct OffsetLen
    {
        public int   offset;
        public short len;
    }
    /// <summary>
    /// The instance that the static getString and getScoreText read; null until instantiate runs.
    /// </summary>
    public static Loc instance = null;
    /// <summary>
    /// Always builds a new Loc and makes it the shared instance, replacing any earlier one. The new
    /// instance has loadedLang 0 and no offset table, so a language must be loaded before strings
    /// come back non-empty.
    /// </summary>
    public static Loc instantiate(string sAllTranslations)
    {
        // The branch is empty, so an existing instance does not stop the replacement.
        if (instance != null)
        {
        }
        Loc loc = new Loc(sAllTranslations);
        instance = loc;
        return loc;
    }
    /// <summary>
    /// The full translation text that every OffsetLen points into; lookups depend on it keeping the
    /// exact content the offsets were computed from.
    /// </summary>
    string    allTranslations;
    /// <summary>
    /// One entry per data row for the loaded language; null before any load and after a row fails
    /// to parse.
    /// </summary>
    OffsetLen[]  translationOffsetLens;
    /// <summary>
    /// Only reads the two header lines; no translations are located here, which is why loadLang is
    /// needed afterwards.
    /// </summary>
    private Loc(string sAllTranslations)
    {
        allTranslations = sAllTranslations.Substring(0);
        // Index of the first newline, which ends the language-name header line.
        int langNamesDelimIndex = allTranslations.IndexOf('\n');
        string langNames = allTranslations.Substring(0, langNamesDelimIndex);
        // For a header line "key\tEnglish\tGerman" this gives three parts, and only the parts
        // after the first become language names.
        string[] arr = langNames.Split('\t');
        listLanguages = new List<string>(arr.Length - 1);
        // Starting at 1 skips the key column, so list index 0 is language id 1, the same number as
        // the tab column the language's cells sit in.
        for (int i = 1, imax = arr.Length; i < imax; i++)
        {
            listLanguages.Add(arr[i]);
        }
        int langIndex = langNamesDelimIndex + 1;
        // Despite its name this holds the length of the second line, which is what Substring takes
        // as its second argument.
        int langNativeNamesDelimIndex = allTranslations.IndexOf("\n", langIndex) - langIndex;
        string langNativeNames = allTranslations.Substring(langIndex, langNativeNamesDelimIndex);
        string[] nativearr = langNativeNames.Split('\t');
        listLanguageNativeNames = new List<string>(nativearr.Length - 1);
        // Skips the key column, so native names line up index for index with listLanguages.
        for (int i = 1, imax = nativearr.Length; i < imax; i++)
        {
            listLanguageNativeNames.Add(nativearr[i]);
        }
    }
    /// <summary>
    /// Language names from the first header line; a language's id is its index here plus one.
    /// </summary>
    [System.NonSerialized]
    public List<string> listLanguages;
    /// <summary>
    /// Native language names from the second header line, in the same order as listLanguages.
    /// </summary>
    [System.NonSerialized]
    public List<string> listLanguageNativeNames;
    /// <summary>
    /// Id of the language whose offsets are in translationOffsetLens; 0 means none, since valid ids
    /// start at 1.
    /// </summary>
    public int loadedLang;
    /// <summary>
    /// Looks up a language by name ignoring case and loads it; returns false and leaves the current
    /// language in place when no name matches.
    /// </summary>
    public bool setActiveLang(string lang)
    {
        int thisLangStrLen = lang.Length;
        int numLangs = listLanguages.Count;
        for (int i = 0; i < numLangs; i++)
        {

            // The length test rejects most names before the case-insensitive comparison runs.
            if (listLanguages[i].Length == thisLangStrLen &&
                string.Compare(listLanguages[i], lang, true) == 0)
            {
                // List index i maps to id i + 1, so a match at index 0 loads id 1.
                loadLang(i + 1);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Turns a 1-based language id back into its name; 0, negatives and ids above the count all
    /// give "?".
    /// </summary>
    public string getLangName(int id)
    {
        if (listLanguages.Count < id || id < 1)
        {
            return "?";
        }
        return listLanguages[id - 1];
    }

    /// <summary>
    /// Unlike setActiveLang this match is case-sensitive, so "english" does not find "English".
    /// Returns 0 when nothing matches, which no valid id uses.
    /// </summary>
    public int getLangId(string name)
    {
        int wantedStrLen = name.Length;
        for (int i = 0, imax = listLanguages.Count; i < imax; i++)
        {
            var element = listLanguages[i];
            if (element.Length == wantedStrLen && string.Compare(element, name) == 0)
            {
                return i + 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Valid ids run from 1 to the number of languages; with three languages only 1, 2 and 3 pass.
    /// </summary>
    public bool isLangIdAvailable(int id)
    {
        if (listLanguages == null)
        {
            return false;
        }
        return id > 0 && !(id > listLanguages.Count);
    }

    /// <summary>
    /// Builds translationOffsetLens for the given language id by scanning every data row once.
    /// Asking for the id already loaded does nothing, and an id outside the language list leaves
    /// the current table and loadedLang untouched.
    /// </summary>
    public void loadLang(int id)
    {
        if (loadedLang == id)
        {
            return;
        }
        if (!isLangIdAvailable(id))
        {
            return;
        }
        // Recorded before the scan, so the early return above applies to any later call with this
        // id whatever the scan produced.
        loadedLang = id;
        int langNamesDelimIndex = allTranslations.IndexOf('\n');
        // Data rows start right after this second newline.
        int langNativeNamesDelimIndex = allTranslations.IndexOf('\n', langNamesDelimIndex + 1);
        // Starts at 1 because the last row has no newline after it; three newlines after the
        // header give four rows, indexes 0 to 3.
        int arrayLen = 1;
        int allTranslationsLen = allTranslations.Length;
        for (int strPos = langNativeNamesDelimIndex + 1; strPos < allTranslationsLen - 1; strPos++)
        {
            if (allTranslations[strPos] == '\n')
            {
                arrayLen++;
            }
        }
        // An existing array is reused when large enough, so switching language overwrites entries
        // in place instead of allocating again.
        if (translationOffsetLens == null || translationOffsetLens.Length < arrayLen)
        {
            translationOffsetLens = new OffsetLen[arrayLen];
        }
        // Tab column lang holds this language's cells; reaching column nextLang marks where a cell
        // ends.
        int lang = id;
        int nextLang = id + 1;
        // Start of the current row; advanced to the next row's first character after each pass.
        int curSearchIndex = langNativeNamesDelimIndex + 1;
        for (int i = 0; i < arrayLen; i++)
        {
            // curTSegment counts tab columns within the row; theOffset 0 means the cell start is
            // not found yet.
            int    curTSegment = 0; // index of the current Translation
            int    theOffset = 0;
            int    theEnd = 0;
            // Example: row "button_start\tStart\tLos" with lang 2. The first tab makes curTSegment
            // 1, the second makes it 2 and sets theOffset at 'L'. The newline then makes it 3,
            // equal to nextLang, so theEnd is the index of 's' and len is 3.
            for (int strPos = curSearchIndex; strPos < allTranslationsLen; strPos++)
            {
                // Until the cell is found only tabs are counted, because column numbers rise only
                // at tabs.
                if (theOffset == 0)
                {
                    if (allTranslations[strPos] == '\t')
                    {
                        curTSegment++;
                        if (curTSegment == lang)
                        {
                            theOffset = strPos + 1;
                        }
                    }
                }
                else
                {
                    // After the cell start, a newline ends the cell too, which is how the last
                    // language column in a row gets its end.
                    char t = allTranslations[strPos];
                    if (t == '\t' || t == '\n')
                    {
                        curTSegment++;
                        if (curTSegment == nextLang)
                        {
                            // theEnd is the last character of the cell, one before the separator.
                            // For an empty cell between two tabs it is theOffset - 1, giving len
                            // 0.
                            theEnd = strPos - 1;
                            break;
                        }
                    }
                }
            }
            // Moves to the next row; for the last row IndexOf finds nothing and the sum is 0.
            int nextNextLineBreak = allTranslations.IndexOf("\n", curSearchIndex) + 1;
            curSearchIndex = nextNextLineBreak;
            // The final row has no newline after the last column, so its end is the last character
            // of the whole text.
            if (theEnd == 0 && i == arrayLen - 1)
            {
                theEnd = allTranslationsLen - 1;
                curSearchIndex = 0;   // let's end the outer loop because this is the last loop
            }
            // An entry is stored only when both the start and end of the cell were found.
            if (theOffset != 0 && theEnd != 0 && curSearchIndex != -1)
            {
                translationOffsetLens[i].offset = theOffset;
                translationOffsetLens[i].len = (short)(theEnd - theOffset + 1);
            }
            else
            {
                // A row that cannot be parsed drops the whole table, so afterwards every lookup
                // returns an empty string rather than text from the wrong rows.
                this.translationOffsetLens = null;
                break;
            }
        }
    }

    /// <summary>
    /// Uses the enum value directly as the row index. Returns an empty string when no table is
    /// loaded or the value is past the last row.
    /// </summary>
    public string _getString(Loc.ID stringId)
    {
        int id = (int)stringId;
        if (translationOffsetLens != null && translationOffsetLens.Length > id)
        {

            OffsetLen ol = translationOffsetLens[id];
            // The stored offset and length select just the cell, without tabs or newlines.
            string result = allTranslations.Substring(ol.offset, ol.len);
            // The text holds line breaks as a backslash followed by n, because a real newline
            // would end the row; here they become real newlines.
            if (result.Contains("\\n"))
            {
                result = result.Replace("\\n", "\n");
            }
            return result;
        }
        return string.Empty;
    }

    /// <summary>
    /// Static entry point for callers; no instance or loc_none gives an empty string instead of a
    /// lookup.
    /// </summary>
    public static string getString(Loc.ID stringID)
    {
        if (instance == null || stringID == 0)
        {
            return string.Empty;
        }
        return instance._getString(stringID);
    }

    /// <summary>
    /// Native name for a 1-based language id; ids outside 1 to the count give an empty string.
    /// </summary>
    public string getLanguageNativeName(int id)
    {
        if (id > listLanguageNativeNames.Count || id < 1)
        {
            return string.Empty;
        }
        return listLanguageNativeNames[id - 1];
    }
    /// <summary>
    /// Reverse of getLanguageNativeName, with a case-sensitive match; returns 0 when no native name
    /// matches.
    /// </summary>
    public int getLangIDNative(string native)
    {
        int thisStrLen = native.Length;
        int imax = listLanguageNativeNames.Count;
        for (int i = 0; i < imax; i++)
        {
            if (listLanguageNativeNames[i].Length == thisStrLen &&
                string.Compare(listLanguageNativeNames[i], native) == 0)
            {
                return i + 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// The ui_score text is used as a format string with value as argument {0}. If no language is
    /// loaded it is empty and so is the result.
    /// </summary>
    public static string getScoreText(float value)
    {
        return string.Format(getString(ID.ui_score), value);
    }

    /// <summary>
    /// Maps the device language to a language id by name, falling back to id 1 when no header name
    /// matches.
    /// </summary>
    public int getSystemLanguageId()
    {

        SystemLanguage sl = Application.systemLanguage;
        int id = 0;
        // Only a default case exists, so every device language goes through the name lookup.
        switch (sl)
        {
            default:
                // The SystemLanguage member name, such as "English", must match a header name
                // exactly, case included, because getLangId is case-sensitive.
                id = getLangId(sl.ToString());
                break;
        }
        // 0 is getLangId's no-match result, so this fallback also covers system languages the text
        // does not contain.
        if (id == 0)
        {
            id = 1; // default English
        }
        return id;
    }
}
