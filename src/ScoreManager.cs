/*
 * Routes score and achievement reporting from gameplay to whichever social backend the flags
 * select, through Unity's Social API. One instance survives scene loads, and OwnAwake picks the
 * useAmazon path when DataManager.kindle is set, otherwise the useGoogle path. Gameplay calls
 * VictoryPostScore, DefeatPostScore, EndlessPostScore or PostUnlock. These report leaderboard
 * values, then run tiered checks that unlock each reached milestone not already marked completed
 * in a cached achievement array. The OnLoadAC callbacks fill that cache, and successful unlocks
 * mark it stale so the ReloadA methods fetch it again. Asking for leaderboard or achievement UI
 * while signed out sets a pending flag, which the OnAuth callback honours after sign-in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour {
	/// <summary>
	/// Set by the first OwnAwake and used by other components to reach the manager; later copies
	/// destroy themselves instead of replacing it.
	/// </summary>
	internal static  ScoreManager instance;
	List<string> 			completedAchievements = new List<string>();
	internal bool 			loggedIn;
	internal bool 			gotAchievements;
	bool 					gotFacebookSession;
	bool 					facebookPublishPermission;
	bool 					facebookActionPermission;
	bool 					canUseTweetSheet;
	bool 					dBFacebookPress;
	bool 					dBFacebookAskPermission;
	bool 					dBTwitterPress;
	bool 					twitterInit;
	bool 					mainMenuTwitterPress;
	/// <summary>
	/// Pending request to show the leaderboard UI, set when it was asked for while signed out. The
	/// OnAuth callbacks open it after a successful sign-in and then clear it. openAchievementUI
	/// works the same way and loses to this flag when both are set.
	/// </summary>
	bool 					openLeaderboardUI;
	bool 					openAchievementUI;
	
	// iOS specific
	bool 					useGameCenter;
	bool 					gameCenterInit;
	bool					gameCenterLoggedIn;
	/// <summary>
	/// True while gameCenterAList is current; a successful unlock clears it so GameCenterReloadA
	/// fetches the list again.
	/// </summary>
	bool					gameCenterGotA;
	/// <summary>
	/// Achievement states from the last successful LoadAchievements, null until then; with no list,
	/// GameCenterANotCompleted treats every id as not completed. amazonAList and googleAList play
	/// the same role for their paths.
	/// </summary>
	UnityEngine.SocialPlatforms.IAchievement[]	gameCenterAList = null;

	// ANDROID specific
	bool 					useAmazon;
	bool 					amazonInit;
	bool 					amazonLoggedIn;
	bool					amazonGotA;
	UnityEngine.SocialPlatforms.IAchievement[]	amazonAList = null;

	bool 					googleInit;
	bool 					googleLoggedIn;
	bool					googleGotA;
	/// <summary>
	/// Leaderboard ids handed to Social.ReportScore on the useGoogle path; the useAmazon path
	/// passes literal ids such as leaf and tree instead.
	/// </summary>
	string 					googleLeaderboardLeafs		= "GOOGLE_LEADERBOARD_LEAFS_ID";
	string 					googleLeaderboardTrees		= "GOOGLE_LEADERBOARD_TREES_ID";
	string 					googleLeaderboardJacks		= "GOOGLE_LEADERBOARD_JACKS_ID";
	string 					googleLeaderboardEndless	= "GOOGLE_LEADERBOARD_ENDLESS_ID";
	UnityEngine.SocialPlatforms.IAchievement[]	googleAList = null;
	/// <summary>
	/// Defaults to the google path. OwnAwake clears it and sets useAmazon when DataManager.kindle
	/// is true, and every dispatch method tests it first.
	/// </summary>
	bool useGoogle = true;
	/// <summary>
	/// Maps the unlock type number given to GooglePostUnlock to an achievement id; types without a
	/// key are ignored there. For example, type 14 posts the first entry's id, while type 4 posts
	/// nothing.
	/// </summary>
	Dictionary<int, string>	googleUnlockAList			= new Dictionary<int, string>() {
		{14, "GOOGLE_ACHIEVEMENT_ACORNPACK_ID"}, // acornpack
		{1 , "GOOGLE_ACHIEVEMENT_MEYVEBAHCESI_ID"}, // meyvebahcesi
		{2 , "GOOGLE_ACHIEVEMENT_BOTANIKBAHCE_ID"}, // botanikbahce
		{5 , "GOOGLE_ACHIEVEMENT_CABUK_ID"}, // cabuk
		{3 , "GOOGLE_ACHIEVEMENT_KORULU_ID"}, // korulu
		{21, "GOOGLE_ACHIEVEMENT_GROWER_ID"}, // grower
		{23, "GOOGLE_ACHIEVEMENT_BOOSTER_ID"}, // booster
		{25, "GOOGLE_ACHIEVEMENT_MOWGREEN_ID"}, // mowgreen
		{26, "GOOGLE_ACHIEVEMENT_LIGHTNING_ID"}, // lighning
		{24, "GOOGLE_ACHIEVEMENT_INFINITY_ID"}, // infinity
		{17, "GOOGLE_ACHIEVEMENT_SHOVEL_ID"}, // shovel
		{40, "GOOGLE_ACHIEVEMENT_BLASTER_ID"}, // blaster
		{39, "GOOGLE_ACHIEVEMENT_MINE_ID"}, // mine
		{16, "GOOGLE_ACHIEVEMENT_DESTROYER_ID"}, // destroyer
		{20, "GOOGLE_ACHIEVEMENT_LASER_ID"}, // laser
		{36, "GOOGLE_ACHIEVEMENT_CROSSSAW_ID"}, // crosssaw
		{22, "GOOGLE_ACHIEVEMENT_TIMEFREEZER_ID"}, // timefreezer
		{48, "GOOGLE_ACHIEVEMENT_ENDERLESS_ID"},	// enderless
	};
	/// <summary>
	/// Tier ids for GoogleCheckAcornA: indexes 0 to 4 pair with thresholds 100, 500, 1000, 2000 and
	/// 3000. The array needs five entries or the deeper tiers throw IndexOutOfRangeException.
	/// </summary>
	string[]				googleLeafAList				= new string[] {
		"GOOGLE_ACHIEVEMENT_LEAF_1_ID",
		"GOOGLE_ACHIEVEMENT_LEAF_2_ID",
		"GOOGLE_ACHIEVEMENT_LEAF_3_ID",
		"GOOGLE_ACHIEVEMENT_LEAF_4_ID",
		"GOOGLE_ACHIEVEMENT_LEAF_5_ID",
	};
	/// <summary>
	/// Indexes 0 to 4 pair with tree thresholds 10, 50, 100, 200 and 300 in GoogleCheckTreeA.
	/// </summary>
	string[]				googleTreeAList				= new string[] {
		"GOOGLE_ACHIEVEMENT_TREE_1_ID",
		"GOOGLE_ACHIEVEMENT_TREE_2_ID",
		"GOOGLE_ACHIEVEMENT_TREE_3_ID",
		"GOOGLE_ACHIEVEMENT_TREE_4_ID",
		"GOOGLE_ACHIEVEMENT_TREE_5_ID",
	};
	/// <summary>
	/// Indexes 0 to 4 pair with thresholds 100, 500, 1000, 2000 and 3000 in GoogleCheckJackA.
	/// </summary>
	string[]				googleJackAList				= new string[] {
		"GOOGLE_ACHIEVEMENT_JACK_1_ID",
		"GOOGLE_ACHIEVEMENT_JACK_2_ID",
		"GOOGLE_ACHIEVEMENT_JACK_3_ID",
		"GOOGLE_ACHIEVEMENT_JACK_4_ID",
		"GOOGLE_ACHIEVEMENT_JACK_5_ID",
	};
	/// <summary>
	/// Indexes 0 to 4 pair with time thresholds 300, 600, 1200, 1800 and 3600 in GoogleCheckTimeA.
	/// </summary>
	string[]				googleTimeAList				= new string[] {
		"GOOGLE_ACHIEVEMENT_TIME_1_ID",
		"GOOGLE_ACHIEVEMENT_TIME_2_ID",
		"GOOGLE_ACHIEVEMENT_TIME_3_ID",
		"GOOGLE_ACHIEVEMENT_TIME_4_ID",
		"GOOGLE_ACHIEVEMENT_TIME_5_ID",
	};
	
	public void Awake() {
		OwnAwake();	
	}//Awake
	
	/// <summary>
	/// Keeps one live manager. The first instance registers itself and is marked DontDestroyOnLoad
	/// so it persists across scene changes. Any later instance, such as one placed in a reloaded
	/// scene, destroys its whole GameObject.
	/// </summary>
	void OwnAwake() {
		if (instance == null) {      
		    instance = this; 
		    DontDestroyOnLoad(transform.gameObject);
			// Platform choice happens here, once, for the surviving instance; without kindle the
			// field defaults leave useGoogle on.
			if(DataManager.kindle)
			{
				useAmazon = true;
				useGoogle = false;
			}
		} else {         
		    Destroy(this.gameObject);      
		}
	}//OwnAwake

	public void OnEnable() {
		OwnEnable();
	}//OnEnable
	
	void OwnEnable() {
	}//OwnEnable

	public void OnDisable() {
		OwnDisable();
	}//OnDisable
	
	void OwnDisable() {
	}//OwnDisable

	/// <summary>
	/// Dispatch order is google, then amazon, then useGameCenter. The google test also requires
	/// DataManager.kindle to be false, so with kindle set the amazon branch is reached even if
	/// useGoogle were still true. If no flag matches, nothing happens.
	/// </summary>
	internal void OpenScore() {
		if(useGoogle && !DataManager.kindle) {
			GoogleDisplayLeaderboard();
		}else if(useAmazon) {
			AmazonDisplayLeaderboard();
		}else if(useGameCenter) {
			GameCenterDisplayLeaderboard();
		}
	}//OpenScore

	internal void OpenAchievement() {
		if(useGoogle && !DataManager.kindle) {
			GoogleOpenAchievement();
		}else if(useAmazon) {
			AmazonOpenAchievement();
		}else if(useGameCenter) {
			GameCenterOpenAchievement();
		}
	}//OpenAchievement

	/// <summary>
	/// Same dispatch and order as OpenScore.
	/// </summary>
	internal void DisplayLeaderboard() {
		if(useGoogle && !DataManager.kindle) {
			GoogleDisplayLeaderboard();
		}else if(useAmazon) {
			AmazonDisplayLeaderboard();
		}else if(useGameCenter) {
			GameCenterDisplayLeaderboard();
		}
	}//DisplayLeaderboard

	/// <summary>
	/// Reports an unlock on the active backend only when Social.localUser is signed in and that
	/// backend's own logged-in flag was set by its OnAuth callback. The Facebook step runs only
	/// when update is false. It uses the current level's unlockKind and unlockType from
	/// DataManager.levelDataList, not the type argument. UpdateScore passes update as true, so
	/// replaying saved unlocks skips it.
	/// </summary>
	internal void PostUnlock(int type, int kind, bool update = false) {
		if(useGoogle && !DataManager.kindle) {
			if(Social.localUser != null && Social.localUser.authenticated) {
				if(googleLoggedIn) {
					GooglePostUnlock(type);
				}
			}
		}else if(useAmazon) {
			if(Social.localUser != null && Social.localUser.authenticated) {
				if(amazonLoggedIn) {
					AmazonPostUnlock(type);
				}
			}
		}else if(useGameCenter) {
			
		}
		if(!update) {
			// Runs only when the facebook setting is 1; GameManager.level is used as the index
			// into levelDataList, so it must point at a valid level entry.
			if(DataManager.settings["facebook"] == 1) {
				instance.FacebookPostUnlock(DataManager.levelDataList[GameManager.level]["unlockKind"],DataManager.levelDataList[GameManager.level]["unlockType"]);
			}
		}
	}//PostUnlock

	/// <summary>
	/// Posts end-of-level results for the current save slot. Leaves saved, trees saved and
	/// DataManager.enemiesKilled go to three leaderboards. Each value then runs through its tier
	/// check, and the achievement cache is refreshed if stale. When the user is not signed in,
	/// nothing is reported and the locals stay 0.
	/// </summary>
	internal void VictoryPostScore() {
		int myScore 			= 0;
		int myOtherScore		= 0;
		
		if(useGoogle && !DataManager.kindle) {
			if(Social.localUser != null && Social.localUser.authenticated) {
				if(googleLoggedIn) {
					myScore = DataManager.instance.LeafSavedAmount(DataManager.saveSlot);
					myOtherScore = DataManager.instance.TreeSavedAmount(DataManager.saveSlot);
					Social.ReportScore (myScore , googleLeaderboardLeafs, GoogleOnSubmitScore);	
					Social.ReportScore (myOtherScore , googleLeaderboardTrees, GoogleOnSubmitScore);
					Social.ReportScore (DataManager.enemiesKilled , googleLeaderboardJacks, GoogleOnSubmitScore);
					GoogleCheckAcornA(myScore);
					GoogleCheckTreeA(myOtherScore);
					GoogleCheckJackA(DataManager.enemiesKilled);
					// Fetches again only when googleGotA is false, which GoogleOnUnlockAC sets
					// after a successful unlock.
					GoogleReloadA();
				}
			}
		}else if(useAmazon) {
			if(Social.localUser != null && Social.localUser.authenticated) {
				if(amazonLoggedIn) {
					myScore = DataManager.instance.LeafSavedAmount(DataManager.saveSlot);
					myOtherScore = DataManager.instance.TreeSavedAmount(DataManager.saveSlot);
					// The amazon path uses fixed leaderboard ids, leaf, tree and jack, rather than
					// fields.
					Social.ReportScore(myScore, "leaf", AmazonOnSubmitScore);	
					Social.ReportScore(myOtherScore, "tree", AmazonOnSubmitScore);
					Social.ReportScore(DataManager.enemiesKilled, "jack", AmazonOnSubmitScore);
					AmazonCheckAcornA(myScore);
					AmazonCheckTreeA(myOtherScore);
					AmazonCheckJackA(DataManager.enemiesKilled);
					AmazonReloadA();
				}
			}
		}else if(useGameCenter) {
		}
	}//VictoryPostScore

	/// <summary>
	/// Like VictoryPostScore but reports only leaves and enemies killed; no tree count is sent and
	/// no tree tier check runs.
	/// </summary>
	internal void DefeatPostScore() {
		int myScore		= 0;

		if(useGoogle && !DataManager.kindle) {
			if(Social.localUser != null && Social.localUser.authenticated) {
				if(googleLoggedIn) {
					myScore = DataManager.instance.LeafSavedAmount(DataManager.saveSlot);
					Social.ReportScore (myScore , googleLeaderboardLeafs, GoogleOnSubmitScore);	
					Social.ReportScore (DataManager.enemiesKilled , googleLeaderboardJacks, GoogleOnSubmitScore);
					GoogleCheckAcornA(myScore);
					GoogleCheckJackA(DataManager.enemiesKilled);
					GoogleReloadA();
				}
			}
		}else if(useAmazon) {
			if(Social.localUser != null && Social.localUser.authenticated) {
				if(amazonLoggedIn) {
					myScore = DataManager.instance.LeafSavedAmount(DataManager.saveSlot);
					Social.ReportScore(myScore, "leaf", AmazonOnSubmitScore);	
					Social.ReportScore(DataManager.enemiesKilled, "jack", AmazonOnSubmitScore);
					AmazonCheckAcornA(myScore);
					AmazonCheckJackA(DataManager.enemiesKilled);
					AmazonReloadA();
				}
			}
		}else if(useGameCenter) {
		}
	}//DefeatPostScore
	
	/// <summary>
	/// Endless mode results: the endless time score, leaves for the current slot and enemies killed
	/// are reported. The time value also runs through the time tier check, with thresholds 300 to
	/// 3600.
	/// </summary>
	internal void EndlessPostScore() {
		int myScore 			= 0;

		if(useGoogle && !DataManager.kindle) {
			if(Social.localUser != null && Social.localUser.authenticated) {
				if(googleLoggedIn) {
					myScore = DataManager.instance.LeafSavedAmount(DataManager.saveSlot);
					// The google board receives the raw time value, and the tier check below uses
					// that same value.
					Social.ReportScore (DataManager.endlessTimeScore , googleLeaderboardEndless, GoogleOnSubmitScore);	
					Social.ReportScore (myScore , googleLeaderboardLeafs, GoogleOnSubmitScore);	
					Social.ReportScore (DataManager.enemiesKilled , googleLeaderboardJacks, GoogleOnSubmitScore);
					GoogleCheckAcornA(myScore);
					GoogleCheckJackA(DataManager.enemiesKilled);
					GoogleCheckTimeA(DataManager.endlessTimeScore);
					GoogleReloadA();
				}
			}
		}else if(useAmazon) {
			if(Social.localUser != null && Social.localUser.authenticated) {
				if(amazonLoggedIn) {
					myScore = DataManager.instance.LeafSavedAmount(DataManager.saveSlot);
					// The amazon time board gets the value divided by 60 with integer division
					// before rounding, so 179 reports 2 and 180 reports 3. AmazonCheckTimeA still
					// receives the undivided value.
					Social.ReportScore(Mathf.RoundToInt(DataManager.endlessTimeScore / 60), "time", AmazonOnSubmitScore);	
					Social.ReportScore(myScore, "leaf", AmazonOnSubmitScore);	
					Social.ReportScore(DataManager.enemiesKilled, "jack", AmazonOnSubmitScore);
					AmazonCheckAcornA(myScore);
					AmazonCheckJackA(DataManager.enemiesKilled);
					AmazonCheckTimeA(DataManager.endlessTimeScore);
					AmazonReloadA();
				}
			}
		}else if(useGameCenter) {
		}
	}//EndlessPostScore

	/// <summary>
	/// Replays all saved progress to the backend, so a fresh sign-in catches up. It returns early
	/// unless the path's conditions hold. For useGoogle that means a signed-in user, googleLoggedIn
	/// and no kindle; for useAmazon a signed-in user, amazonLoggedIn and kindle. It then walks save
	/// slots 1 to 3, reporting and tier-checking each slot's values and re-posting its unlocks.
	/// </summary>
	internal void UpdateScore() {
		if (useGoogle && (Social.localUser == null || !Social.localUser.authenticated || !googleLoggedIn || DataManager.kindle)){
			return;
		}
		if (useAmazon && (Social.localUser == null || !Social.localUser.authenticated || !amazonLoggedIn || !DataManager.kindle)){
			return;
		}
		int 	num	 		= 0;
		// Slots are numbered 1 to 3, with the bound 4 exclusive; only positive amounts are
		// reported.
		for(int i = 1; i < 4; ++i) {
			num = DataManager.instance.LeafSavedAmount(i);
			if(num > 0) {
				if(useGoogle) {
					Social.ReportScore (num , googleLeaderboardLeafs, GoogleOnSubmitScore);	
				}else if(useAmazon) {
					Social.ReportScore (num, "leaf", AmazonOnSubmitScore);	
				}else if(useGameCenter) {
				}
				// Tier checks here start only at 500, so a slot with 300 leaves is reported but
				// unlocks nothing. A slot with 1200 checks the 100, 500 and 1000 tiers, since each
				// check function also covers the lower tiers.
				if(num >= 500) {
					if(useGoogle) {
						GoogleCheckAcornA(num);
					}else if(useAmazon) {
						AmazonCheckAcornA(num);
					}else if(useGameCenter) { 
						CheckAcornAchievement(num);
					}
				}
			}
		}
		for(int i = 1; i < 4; ++i) {
			num = DataManager.instance.TreeSavedAmount(i);
			if(num > 0) {
				if(useGoogle) {
					Social.ReportScore (num , googleLeaderboardTrees, GoogleOnSubmitScore);	
				}else if(useAmazon) {
					Social.ReportScore (num , "tree", AmazonOnSubmitScore);	
				}else if(useGameCenter) {
				}
				// Tree tiers are checked only from 50 up: 40 trees are reported with no check,
				// while 120 covers the 10, 50 and 100 tiers.
				if(num >= 50) {
					if(useGoogle) {
						GoogleCheckTreeA(num);
					}else if(useAmazon) {
						AmazonCheckTreeA(num);
					}else if(useGameCenter) {
						CheckTreeAchievement(num);
					}
				}
			}
		}
		// Always reassigned by the switch, since i only takes 1, 2 or 3.
		Dictionary<string, List<int>> newData = null;
		for(int i = 1; i < 4; ++i) {
			switch(i) {
			case 1:
				newData 	= DataManager.instance.variablesforSaving.saveSlot1;
				break;
			case 2:
				newData 	= DataManager.instance.variablesforSaving.saveSlot2;
				break;
			case 3:
				newData 	= DataManager.instance.variablesforSaving.saveSlot3;
				break;
			}
			// A slot counts only when it exists and element 0 of its active list is 1. Every key
			// read below must be present in the dictionary, because the indexer throws
			// KeyNotFoundException for a missing key. The null tests only cover lists stored as
			// null.
			if(newData != null) {
				if(newData["active"][0] == 1) {
					if(newData["unitLevels"] != null) {
						for(int j = 0; j < newData["unitLevels"].Count; ++j) {
							// Index 0 is skipped. For each later index with a level above 0, the
							// matching DataManager.unitList entry is posted as an unlock with
							// update set to true, so the Facebook step is not repeated.
							if(j != 0) {
								if(newData["unitLevels"][j] > 0) {
									PostUnlock(DataManager.unitList[j], (int)objectKinds.unit, true);
								}
							}
						}
					}
					if(newData["actionLevels"] != null) {
						for(int j = 0; j < newData["actionLevels"].Count; ++j) {
							if(j != 0) {
								if(newData["actionLevels"][j] > 0) {
									PostUnlock(DataManager.actionList[j], (int)objectKinds.action, true);
								}
							}
						}
					}
					if(newData["specialUnlockLevels"] != null) {
						for(int j = 0; j < newData["specialUnlockLevels"].Count; ++j) {
							// Unlike the unit and action lists, index 0 is included here, and only
							// entries whose special unlock is endlessUnlock are posted.
							if(newData["specialUnlockLevels"][j] > 0 && DataManager.specialUnlockList[j] == (int)objectTypes.endlessUnlock) {
								PostUnlock(DataManager.specialUnlockList[j], (int)objectKinds.specialUnlock, true);
							}
						}
					}
					if(newData["enemiesKilled"] != null) {
						// The kill count lives in element 0. Zero is neither reported nor checked,
						// and tier checks start only at 500.
						if(newData["enemiesKilled"][0] > 0) {
							num = newData["enemiesKilled"][0];
							if(useGoogle) {
								Social.ReportScore (num, googleLeaderboardJacks, GoogleOnSubmitScore);	
							}else if(useAmazon) {
								Social.ReportScore (num, "jack", AmazonOnSubmitScore);	
							}else if(useGameCenter) {
							}
							if(num >= 500) {
								if(useGoogle) {
									GoogleCheckJackA(num);
								}else if(useAmazon) {
									AmazonCheckJackA(num);
								}else if(useGameCenter) {
									CheckJackAchievement(num);
								}
							}
						}
					}
					if(newData["endlessScore"] != null) {
						// Endless time under 60 is ignored; from 60 it is reported, and tiers are
						// checked from 600. So 450 reports but unlocks nothing, while 1300 covers
						// the 300, 600 and 1200 tiers. The amazon value is again divided by 60
						// with integer truncation.
						if(newData["endlessScore"][0] >= 60) {
							num = newData["endlessScore"][0];
							if(useGoogle) {
								Social.ReportScore (num, googleLeaderboardEndless, GoogleOnSubmitScore);
							}else if(useAmazon) {
								Social.ReportScore (Mathf.RoundToInt(num / 60), "time", AmazonOnSubmitScore);	
							}else if(useGameCenter) {
							}
							if(num >= 600) {
								if(useGoogle) {
									GoogleCheckTimeA(num);
								}else if(useAmazon) {
									AmazonCheckTimeA(num);
								}else if(useGameCenter) {
									CheckTimeAchievement(num);
								}
							}
						}
					}
				}
			}
		}
	}//UpdateScore

	internal void AmazonInit()
	{
	}
	
	/// <summary>
	/// Calls AmazonInit until amazonInit is set. Once it is, sign-in starts only on a kindle build
	/// whose local user is not yet authenticated, and the result arrives in AmazonOnAuth.
	/// </summary>
	private void AmazonLogin() {
		if (amazonInit)
		{
			if(Social.localUser != null && !Social.localUser.authenticated && DataManager.kindle)
			{
				Social.localUser.Authenticate(AmazonOnAuth);
			}
		}
		else
		{
			AmazonInit();
		}
	}//AmazonLogin
	
	/// <summary>
	/// Sets main menu buttons from the saved amazon setting. A value of 0 shows the connect button,
	/// hides the signed-in button and moves the mail feedback button under the twitter button. Any
	/// other value shows the signed-in button, hides connect and puts mail feedback at x -5.25
	/// minus the camera horizontal offset, y 4.25. Off kindle, both amazon buttons are hidden. Each
	/// button is null-checked, so missing ones are skipped.
	/// </summary>
	internal void AmazonMainMenuButton() {
		if(DataManager.kindle) {
			if(DataManager.settings["amazon"] == 0) {
				if(PrefabManager.instance.amazonConnectButton != null) {
					PrefabManager.instance.amazonConnectButton.gameObject.SetActive(true);
				}
				if(PrefabManager.instance.mailFeedbackButton != null && PrefabManager.instance.twitterButton != null && PrefabManager.instance.amazonButton != null) {
					// The position is derived from other buttons: with amazonButton at x 2.0 and
					// twitterButton at y 1.0, the feedback button lands at (1.98, -0.29).
					PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(PrefabManager.instance.amazonButton.localPosition.x - 0.02f, PrefabManager.instance.twitterButton.localPosition.y - 1.29f);
				}
				if(PrefabManager.instance.amazonButton != null) {
					PrefabManager.instance.amazonButton.gameObject.SetActive(false);
				}
			}else {
				if(PrefabManager.instance.amazonButton != null) {
					PrefabManager.instance.amazonButton.gameObject.SetActive(true);
				}
				if(PrefabManager.instance.amazonConnectButton != null) {
					PrefabManager.instance.amazonConnectButton.gameObject.SetActive(false);
				}
				if(PrefabManager.instance.mailFeedbackButton != null) {
					PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(-5.25f - GuiManager.instance.cameraHOffset, 4.25f);
				}
			}
		}else {
			if(PrefabManager.instance.amazonConnectButton != null) {
				PrefabManager.instance.amazonConnectButton.gameObject.SetActive(false);
			}
			if(PrefabManager.instance.amazonButton != null) {
				PrefabManager.instance.amazonButton.gameObject.SetActive(false);
			}
		}
	}//AmazonMainMenuButton
	
	/// <summary>
	/// If already signed in, shows the UI and clears any pending request. Otherwise records the
	/// request and starts sign-in, and AmazonOnAuth reopens the UI on success.
	/// </summary>
	internal void AmazonDisplayLeaderboard() {
		if(Social.localUser != null && Social.localUser.authenticated) {
			openLeaderboardUI = false;
			Social.ShowLeaderboardUI();
		}else {
			openLeaderboardUI = true;
			AmazonLogin();
		}
	}//AmazonDisplayLeaderboard

	internal void AmazonOpenAchievement() {
		if(Social.localUser != null && Social.localUser.authenticated) {
			openAchievementUI = false;
			Social.ShowAchievementsUI();
		}else {
			openAchievementUI = true;
			AmazonLogin();
		}
	}//AmazonOpenAchievement

	/// <summary>
	/// Returns false only when the cached list holds an entry with this id marked completed. With
	/// no cache yet, no signed-in user or an id missing from the list, it returns true. In those
	/// cases a report may be sent for an achievement the service already counts as done.
	/// </summary>
	bool AmazonANotCompleted(string aId) {
		if(amazonAList != null) {
			if(Social.localUser != null && Social.localUser.authenticated) {
				foreach(UnityEngine.SocialPlatforms.IAchievement item in amazonAList) {
					if(item.id == aId) {
						if(item.completed) {
							return false;
						}
					}
				}
			}
		}
		return true;
	}//AmazonANotCompleted

	/// <summary>
	/// Loads only when the cache is stale and the user is signed in; AmazonOnLoadAC stores the
	/// result.
	/// </summary>
	void AmazonReloadA() {
		if(!amazonGotA && Social.localUser != null && Social.localUser.authenticated) {
			Social.LoadAchievements(AmazonOnLoadAC);
		}
	}//AmazonReloadA

	/// <summary>
	/// The achievement id is the objectTypes enum name for type, so each name must match an id on
	/// the service. A type number with no enum member yields its digits, since Enum.ToString falls
	/// back to the number.
	/// </summary>
	internal void AmazonPostUnlock(int type) {
		if(AmazonANotCompleted(((objectTypes)type).ToString())) {
			Social.ReportProgress(((objectTypes)type).ToString(), 100.0f, AmazonOnUnlockAC);
		}
	}//AmazonPostUnlock
	
	/// <summary>
	/// Nested thresholds mean every tier at or below amount is checked in ascending order. For
	/// example, 2500 reports leaf100, leaf500, leaf1000 and leaf2000 if not yet completed, but not
	/// leaf3000. Below 100 nothing happens. Each report sets progress to 100 percent, which unlocks
	/// in one step.
	/// </summary>
	void AmazonCheckAcornA(int amount) {
		if(amount >= 100) {
			if(AmazonANotCompleted("leaf100")) {
				Social.ReportProgress("leaf100", 100.0f, AmazonOnUnlockAC);
			}
			if(amount >= 500) {
				if(AmazonANotCompleted("leaf500")) {
					Social.ReportProgress("leaf500", 100.0f, AmazonOnUnlockAC);
				}
				if(amount >= 1000) {
					if(AmazonANotCompleted("leaf1000")) {
						Social.ReportProgress("leaf1000", 100.0f, AmazonOnUnlockAC);
					}
					if(amount >= 2000) {
						if(AmazonANotCompleted("leaf2000")) {
							Social.ReportProgress("leaf2000", 100.0f, AmazonOnUnlockAC);
						}
						if(amount >= 3000) {
							if(AmazonANotCompleted("leaf3000")) {
								Social.ReportProgress("leaf3000", 100.0f, AmazonOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//AmazonCheckAcornA

	/// <summary>
	/// Same nesting with tree thresholds 10, 50, 100, 200 and 300; for example, 75 checks tree10
	/// and tree50.
	/// </summary>
	void AmazonCheckTreeA(int amount) {
		if(amount >= 10) {
			if(AmazonANotCompleted("tree10")) {
				Social.ReportProgress("tree10", 100.0f, AmazonOnUnlockAC);
			}
			if(amount >= 50) {
				if(AmazonANotCompleted("tree50")) {
					Social.ReportProgress("tree50", 100.0f, AmazonOnUnlockAC);
				}
				if(amount >= 100) {
					if(AmazonANotCompleted("tree100")) {
						Social.ReportProgress("tree100", 100.0f, AmazonOnUnlockAC);
					}
					if(amount >= 200) {
						if(AmazonANotCompleted("tree200")) {
							Social.ReportProgress("tree200", 100.0f, AmazonOnUnlockAC);
						}
						if(amount >= 300) {
							if(AmazonANotCompleted("tree300")) {
								Social.ReportProgress("tree300", 100.0f, AmazonOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//AmazonCheckTreeA

	/// <summary>
	/// Kill thresholds are 100, 500, 1000, 2000 and 3000; for example, 600 checks jack100 and
	/// jack500.
	/// </summary>
	void AmazonCheckJackA(int amount) {
		if(amount >= 100) {
			if(AmazonANotCompleted("jack100")) {
				Social.ReportProgress("jack100", 100.0f, AmazonOnUnlockAC);
			}
			if(amount >= 500) {
				if(AmazonANotCompleted("jack500")) {
					Social.ReportProgress("jack500", 100.0f, AmazonOnUnlockAC);
				}
				if(amount >= 1000) {
					if(AmazonANotCompleted("jack1000")) {
						Social.ReportProgress("jack1000", 100.0f, AmazonOnUnlockAC);
					}
					if(amount >= 2000) {
						if(AmazonANotCompleted("jack2000")) {
							Social.ReportProgress("jack2000", 100.0f, AmazonOnUnlockAC);
						}
						if(amount >= 3000) {
							if(AmazonANotCompleted("jack3000")) {
								Social.ReportProgress("jack3000", 100.0f, AmazonOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//AmazonCheckJackA

	/// <summary>
	/// Time ids are named by the threshold divided by 60: 300 gives time5, up to 3600 giving
	/// time60. This method receives the undivided value, so 1250 checks time5, time10 and time20.
	/// </summary>
	void AmazonCheckTimeA(int amount) {
		if(amount >= 300) {
			if(AmazonANotCompleted("time5")) {
				Social.ReportProgress("time5", 100.0f, AmazonOnUnlockAC);
			}
			if(amount >= 600) {
				if(AmazonANotCompleted("time10")) {
					Social.ReportProgress("time10", 100.0f, AmazonOnUnlockAC);
				}
				if(amount >= 1200) {
					if(AmazonANotCompleted("time20")) {
						Social.ReportProgress("time20", 100.0f, AmazonOnUnlockAC);
					}
					if(amount >= 1800) {
						if(AmazonANotCompleted("time30")) {
							Social.ReportProgress("time30", 100.0f, AmazonOnUnlockAC);
						}
						if(amount >= 3600) {
							if(AmazonANotCompleted("time60")) {
								Social.ReportProgress("time60", 100.0f, AmazonOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//AmazonCheckTimeA

	/// <summary>
	/// Acts only on a callback arriving while not yet logged in. A false result leaves
	/// amazonLoggedIn false so a later sign-in can try again; once it is true, later callbacks are
	/// ignored. On success the amazon setting is stored as 1, saving only on change, and the cache
	/// is loaded if missing. Main menu buttons are refreshed when on the main menu. A pending
	/// leaderboard request wins over a pending achievement request, and then both are cleared.
	/// </summary>
	public void AmazonOnAuth(bool result) {
		if(!amazonLoggedIn) {
			amazonLoggedIn = result;
			if(result) {
				if(DataManager.settings["amazon"] != 1) {
					DataManager.settings["amazon"] = 1;
					DataManager.instance.SaveSettings();
				}
				if(!amazonGotA) {
					Social.LoadAchievements(AmazonOnLoadAC);
				}
				if(GameManager.instance.gameScene == gameScenes.mainMenu) {
					AmazonMainMenuButton();
				}
				if(openLeaderboardUI) {
					AmazonDisplayLeaderboard();
				}else if(openAchievementUI) {
					AmazonOpenAchievement();
				}
				openAchievementUI = false;
				openLeaderboardUI = false;
			}
		}
	}//AmazonOnAuth

	public void AmazonOnSubmitScore(bool result) {
	}//AmazonOnSubmitScore

	/// <summary>
	/// A null array leaves the previous cache and amazonGotA untouched.
	/// </summary>
	public void AmazonOnLoadAC(UnityEngine.SocialPlatforms.IAchievement[] achievements) {
		if(achievements != null) {
			amazonAList = achievements;
			amazonGotA = true;
		}
	}//AmazonOnLoadAC

	public void AmazonOnSubmitAC(bool result) {
	}//AmazonOnSubmitAC

	/// <summary>
	/// A successful unlock marks the cache stale so the next AmazonReloadA fetches states that
	/// include it; failed reports leave the cache as it is.
	/// </summary>
	public void AmazonOnUnlockAC(bool result) {
		if(result) {
			amazonGotA = false;
		}
	}//AmazonOnUnlockAC

	internal void GoogleInit()
	{
	}

	/// <summary>
	/// Same structure as AmazonLogin, but signs in only when DataManager.kindle is false;
	/// GoogleOnAuth receives the result.
	/// </summary>
	public void GoogleLogin() {
		if (googleInit)
		{
			if(Social.localUser != null && !Social.localUser.authenticated && !DataManager.kindle)
			{
				Social.localUser.Authenticate(GoogleOnAuth);
			}
		}
		else
		{
			GoogleInit();
		}
	}//GoogleLogin

	/// <summary>
	/// Mirrors AmazonMainMenuButton, using the googlePlay setting and the googlePlay buttons, with
	/// the connect logic applying only off kindle.
	/// </summary>
	internal void GoogleMainMenuButton() {
		if(!DataManager.kindle) {
			if(DataManager.settings["googlePlay"] == 0) {
				if(PrefabManager.instance.googlePlayConnectButton != null) {
					PrefabManager.instance.googlePlayConnectButton.gameObject.SetActive(true);
				}
				if(PrefabManager.instance.mailFeedbackButton != null && PrefabManager.instance.twitterButton != null && PrefabManager.instance.googlePlayButton != null) {
					PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(PrefabManager.instance.googlePlayButton.localPosition.x - 0.02f, PrefabManager.instance.twitterButton.localPosition.y - 1.29f);
				}
				if(PrefabManager.instance.googlePlayButton != null) {
					PrefabManager.instance.googlePlayButton.gameObject.SetActive(false);
				}
			}else {
				if(PrefabManager.instance.googlePlayButton != null) {
					PrefabManager.instance.googlePlayButton.gameObject.SetActive(true);
				}
				if(PrefabManager.instance.googlePlayConnectButton != null) {
					PrefabManager.instance.googlePlayConnectButton.gameObject.SetActive(false);
				}
				if(PrefabManager.instance.mailFeedbackButton != null) {
					PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(-5.25f - GuiManager.instance.cameraHOffset, 4.25f);
				}
			}
		}else {
			if(PrefabManager.instance.googlePlayConnectButton != null) {
				PrefabManager.instance.googlePlayConnectButton.gameObject.SetActive(false);
			}
			if(PrefabManager.instance.googlePlayButton != null) {
				PrefabManager.instance.googlePlayButton.gameObject.SetActive(false);
			}
		}
	}//GoogleMainMenuButton

	internal void GoogleDisplayLeaderboard() {
		if(Social.localUser != null && Social.localUser.authenticated) {
			openLeaderboardUI = false;
			Social.ShowLeaderboardUI();
		}else {
			openLeaderboardUI = true;
			GoogleLogin();
		}
	}//GoogleDisplayLeaderboard

	/// <summary>
	/// Same pending-request pattern as GoogleDisplayLeaderboard, using openAchievementUI.
	/// </summary>
	internal void GoogleOpenAchievement() {
		if(Social.localUser != null && Social.localUser.authenticated) {
			openAchievementUI = false;
			Social.ShowAchievementsUI();
		}else {
			openAchievementUI = true;
			GoogleLogin();
		}
	}//GoogleOpenAchievement

	/// <summary>
	/// Same lookup rule as AmazonANotCompleted, applied to googleAList.
	/// </summary>
	bool GoogleANotCompleted(string aId) {
		if(googleAList != null) {
			if(Social.localUser != null && Social.localUser.authenticated) {
				foreach(UnityEngine.SocialPlatforms.IAchievement item in googleAList) {
					if(item.id == aId) {
						if(item.completed) {
							return false;
						}
					}
				}
			}
		}
		return true;
	}//GoogleANotCompleted

	void GoogleReloadA() {
		if(!googleGotA && Social.localUser != null && Social.localUser.authenticated) {
			Social.LoadAchievements(GoogleOnLoadAC);
		}
	}//GoogleReloadA

	/// <summary>
	/// Only types listed in googleUnlockAList post anything. Type 14 resolves through the map to
	/// its id and is reported at 100 percent unless the cache shows it completed.
	/// </summary>
	internal void GooglePostUnlock(int type) {
		if(googleUnlockAList.ContainsKey(type)) {
			if(GoogleANotCompleted(googleUnlockAList[type])) {
				Social.ReportProgress(googleUnlockAList[type], 100.0f, GoogleOnUnlockAC);
			}
		}
	}//GooglePostUnlock

	/// <summary>
	/// Tiers come from googleLeafAList by index against 100, 500, 1000, 2000 and 3000; for example,
	/// 800 checks indexes 0 and 1.
	/// </summary>
	void GoogleCheckAcornA(int amount) {
		if(amount >= 100) {
			if(GoogleANotCompleted(googleLeafAList[0])) {
				Social.ReportProgress(googleLeafAList[0], 100.0f, GoogleOnUnlockAC);
			}
			if(amount >= 500) {
				if(GoogleANotCompleted(googleLeafAList[1])) {
					Social.ReportProgress(googleLeafAList[1], 100.0f, GoogleOnUnlockAC);
				}
				if(amount >= 1000) {
					if(GoogleANotCompleted(googleLeafAList[2])) {
						Social.ReportProgress(googleLeafAList[2], 100.0f, GoogleOnUnlockAC);
					}
					if(amount >= 2000) {
						if(GoogleANotCompleted(googleLeafAList[3])) {
							Social.ReportProgress(googleLeafAList[3], 100.0f, GoogleOnUnlockAC);
						}
						if(amount >= 3000) {
							if(GoogleANotCompleted(googleLeafAList[4])) {
								Social.ReportProgress(googleLeafAList[4], 100.0f, GoogleOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//GoogleCheckAcornA

	/// <summary>
	/// Index i of googleTreeAList is tested against 10, 50, 100, 200 and 300; for example, 250
	/// checks indexes 0 to 3.
	/// </summary>
	void GoogleCheckTreeA(int amount) {
		if(amount >= 10) {
			if(GoogleANotCompleted(googleTreeAList[0])) {
				Social.ReportProgress(googleTreeAList[0], 100.0f, GoogleOnUnlockAC);
			}
			if(amount >= 50) {
				if(GoogleANotCompleted(googleTreeAList[1])) {
					Social.ReportProgress(googleTreeAList[1], 100.0f, GoogleOnUnlockAC);
				}
				if(amount >= 100) {
					if(GoogleANotCompleted(googleTreeAList[2])) {
						Social.ReportProgress(googleTreeAList[2], 100.0f, GoogleOnUnlockAC);
					}
					if(amount >= 200) {
						if(GoogleANotCompleted(googleTreeAList[3])) {
							Social.ReportProgress(googleTreeAList[3], 100.0f, GoogleOnUnlockAC);
						}
						if(amount >= 300) {
							if(GoogleANotCompleted(googleTreeAList[4])) {
								Social.ReportProgress(googleTreeAList[4], 100.0f, GoogleOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//GoogleCheckTreeA

	/// <summary>
	/// googleJackAList is tested against 100 to 3000; exactly 3000 reaches all five tiers, since
	/// each test is inclusive.
	/// </summary>
	void GoogleCheckJackA(int amount) {
		if(amount >= 100) {
			if(GoogleANotCompleted(googleJackAList[0])) {
				Social.ReportProgress(googleJackAList[0], 100.0f, GoogleOnUnlockAC);
			}
			if(amount >= 500) {
				if(GoogleANotCompleted(googleJackAList[1])) {
					Social.ReportProgress(googleJackAList[1], 100.0f, GoogleOnUnlockAC);
				}
				if(amount >= 1000) {
					if(GoogleANotCompleted(googleJackAList[2])) {
						Social.ReportProgress(googleJackAList[2], 100.0f, GoogleOnUnlockAC);
					}
					if(amount >= 2000) {
						if(GoogleANotCompleted(googleJackAList[3])) {
							Social.ReportProgress(googleJackAList[3], 100.0f, GoogleOnUnlockAC);
						}
						if(amount >= 3000) {
							if(GoogleANotCompleted(googleJackAList[4])) {
								Social.ReportProgress(googleJackAList[4], 100.0f, GoogleOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//GoogleCheckJackA

	/// <summary>
	/// googleTimeAList is tested against 300 to 3600; for example, 1800 checks indexes 0 to 3.
	/// </summary>
	void GoogleCheckTimeA(int amount) {
		if(amount >= 300) {
			if(GoogleANotCompleted(googleTimeAList[0])) {
				Social.ReportProgress(googleTimeAList[0], 100.0f, GoogleOnUnlockAC);
			}
			if(amount >= 600) {
				if(GoogleANotCompleted(googleTimeAList[1])) {
					Social.ReportProgress(googleTimeAList[1], 100.0f, GoogleOnUnlockAC);
				}
				if(amount >= 1200) {
					if(GoogleANotCompleted(googleTimeAList[2])) {
						Social.ReportProgress(googleTimeAList[2], 100.0f, GoogleOnUnlockAC);
					}
					if(amount >= 1800) {
						if(GoogleANotCompleted(googleTimeAList[3])) {
							Social.ReportProgress(googleTimeAList[3], 100.0f, GoogleOnUnlockAC);
						}
						if(amount >= 3600) {
							if(GoogleANotCompleted(googleTimeAList[4])) {
								Social.ReportProgress(googleTimeAList[4], 100.0f, GoogleOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//GoogleCheckTimeA

	/// <summary>
	/// Same flow as AmazonOnAuth, with one extra step. UpdateScore runs right after googleLoggedIn
	/// becomes true, which its guard requires, so all three save slots are pushed on first sign-in.
	/// It runs before the achievement load below, so its tier checks see whatever cache exists,
	/// possibly none.
	/// </summary>
	public void GoogleOnAuth(bool result) {
		if(!googleLoggedIn) {
			googleLoggedIn = result;
			if(result) {
				if(DataManager.settings["googlePlay"] != 1) {
					DataManager.settings["googlePlay"] = 1;
					DataManager.instance.SaveSettings();
				}
				UpdateScore();
				if(!googleGotA) {
					Social.LoadAchievements(GoogleOnLoadAC);
				}
				if(GameManager.instance.gameScene == gameScenes.mainMenu) {
					GoogleMainMenuButton();
				}
				if(openLeaderboardUI) {
					GoogleDisplayLeaderboard();
				}else if(openAchievementUI) {
					GoogleOpenAchievement();
				}
				openAchievementUI = false;
				openLeaderboardUI = false;
			}
		}
	}//GoogleOnAuth

	public void GoogleOnSubmitScore(bool result) {
	}//GoogleOnSubmitScore

	/// <summary>
	/// A null array leaves the old cache and googleGotA unchanged.
	/// </summary>
	public void GoogleOnLoadAC(UnityEngine.SocialPlatforms.IAchievement[] achievements) {
		if(achievements != null) {
			googleAList = achievements;
			googleGotA = true;
		}
	}//GoogleOnLoadAC

	public void GoogleOnSubmitAC(bool result) {
	}//GoogleOnSubmitAC

	/// <summary>
	/// A successful unlock sets googleGotA false so GoogleReloadA fetches fresh states.
	/// </summary>
	public void GoogleOnUnlockAC(bool result) {
		if(result) {
			googleGotA = false;
		}
	}//GoogleOnUnlockAC

	/// <summary>
	/// Gated on DataManager.language being en, like the other Facebook calls down to
	/// FacebookPostUnlock.
	/// </summary>
	public void LoginFacebook() {
		if(DataManager.language == languages.en) {
		}
	}//LoginFacebook

	void GetFacebookPermissions() {
		if(DataManager.language == languages.en) {
		}
	}//GetFacebookPermissions

	void CheckFacebookPermission() {
		if(DataManager.language == languages.en) {
		}
	}//CheckFacebookPermission

	internal void FacebookPostAchievement(string kind, string type) {
		if(DataManager.language == languages.en) {
		}
	}//FacebookPostAchievement

	internal void FacebookPostScore(string type, int tree, int acorn, int jack, int time) {
		if(DataManager.language == languages.en) {
		}
	}//FacebookPostScore

	internal void FacebookShare() {
		if(DataManager.language == languages.en) {
		}
	}//FacebookShare

	internal void DBFacebookShare() {
		if(DataManager.language == languages.en) {
		}
	}//DBFacebookShare

	/// <summary>
	/// PostUnlock passes the level's unlockKind first and unlockType second, matching this
	/// parameter order.
	/// </summary>
	internal void FacebookPostUnlock(int kind, int type) {
		if(DataManager.language == languages.en) {
		}
	}//FacebookPostUnlock

	/// <summary>
	/// Each milestone flag in amountAchievement is set before posting, so a tier posts to Facebook
	/// at most once while those flags persist. Runs only when language is en.
	/// </summary>
	void FBCheckAcornAchievement(int amount) {
		if(DataManager.language == languages.en && amount >= 100) {
			if(DataManager.amountAchievement["leaf"][0] == 0) {
				DataManager.amountAchievement["leaf"][0] = 1;
				FacebookPostAchievement("acorn", "acorn100");
			}
			if(amount >= 500) {
				if(DataManager.amountAchievement["leaf"][1] == 0) {
					DataManager.amountAchievement["leaf"][1] = 1;
					FacebookPostAchievement("acorn", "acorn500");
				}
				if(amount >= 1000) {
					if(DataManager.amountAchievement["leaf"][2] == 0) {
						DataManager.amountAchievement["leaf"][2] = 1;
						FacebookPostAchievement("acorn", "acorn1000");
					}
					if(amount >= 2000) {
						if(DataManager.amountAchievement["leaf"][3] == 0) {
							DataManager.amountAchievement["leaf"][3] = 1;
							FacebookPostAchievement("acorn", "acorn2000");
						}
						if(amount >= 3000 && DataManager.amountAchievement["leaf"][4] == 0) {
							DataManager.amountAchievement["leaf"][4] = 1;
							FacebookPostAchievement("acorn", "acorn3000");
						}
					}
				}
			}
		}
	}//FBCheckAcornAchievement

	/// <summary>
	/// Same once-per-tier scheme as FBCheckAcornAchievement, using the tree flags with thresholds
	/// 10 to 300; for example, 120 sets and posts flags 0 to 2 where they are still 0.
	/// </summary>
	void FBCheckTreeAchievement(int amount) {
		if(DataManager.language == languages.en && amount >= 10) {
			if(DataManager.amountAchievement["tree"][0] == 0) {
				DataManager.amountAchievement["tree"][0] = 1;
				FacebookPostAchievement("tree", "tree10");
			}
			if(amount >= 50) {
				if(DataManager.amountAchievement["tree"][1] == 0) {
					DataManager.amountAchievement["tree"][1] = 1;
					FacebookPostAchievement("tree", "tree50");
				}
				if(amount >= 100) {
					if(DataManager.amountAchievement["tree"][2] == 0) {
						DataManager.amountAchievement["tree"][2] = 1;
						FacebookPostAchievement("tree", "tree100");
					}
					if(amount >= 200) {
						if(DataManager.amountAchievement["tree"][3] == 0) {
							DataManager.amountAchievement["tree"][3] = 1;
							FacebookPostAchievement("tree", "tree200");
						}
						if(amount >= 300 && DataManager.amountAchievement["tree"][4] == 0) {
							DataManager.amountAchievement["tree"][4] = 1;
							FacebookPostAchievement("tree", "tree300");
						}
					}
				}
			}
		}
	}//FBCheckTreeAchievement

	/// <summary>
	/// Uses jack flags 0 to 4 for 100 to 3000 kills, each set before its post.
	/// </summary>
	void FBCheckJackAchievement(int amount) {
		if(DataManager.language == languages.en && amount >= 100) {
			if(DataManager.amountAchievement["jack"][0] == 0) {
				DataManager.amountAchievement["jack"][0] = 1;
				FacebookPostAchievement("jack", "jack100");
			}
			if(amount >= 500) {
				if(DataManager.amountAchievement["jack"][1] == 0) {
					DataManager.amountAchievement["jack"][1] = 1;
					FacebookPostAchievement("jack", "jack500");
				}
				if(amount >= 1000) {
					if(DataManager.amountAchievement["jack"][2] == 0) {
						DataManager.amountAchievement["jack"][2] = 1;
						FacebookPostAchievement("jack", "jack1000");
					}
					if(amount >= 2000) {
						if(DataManager.amountAchievement["jack"][3] == 0) {
							DataManager.amountAchievement["jack"][3] = 1;
							FacebookPostAchievement("jack", "jack2000");
						}
						if(amount >= 3000 && DataManager.amountAchievement["jack"][4] == 0) {
							DataManager.amountAchievement["jack"][4] = 1;
							FacebookPostAchievement("jack", "jack3000");
						}
					}
				}
			}
		}
	}//FBCheckJackAchievement

	/// <summary>
	/// Uses time flags 0 to 4 for values 300 to 3600, posted as time5 to time60.
	/// </summary>
	void FBCheckTimeAchievement(int amount) {
		if(DataManager.language == languages.en && amount >= 300) {
			if(DataManager.amountAchievement["time"][0] == 0) {
				DataManager.amountAchievement["time"][0] = 1;
				FacebookPostAchievement("time", "time5");
			}
			if(amount >= 600) {
				if(DataManager.amountAchievement["time"][1] == 0) {
					DataManager.amountAchievement["time"][1] = 1;
					FacebookPostAchievement("time", "time10");
				}
				if(amount >= 1200) {
					if(DataManager.amountAchievement["time"][2] == 0) {
						DataManager.amountAchievement["time"][2] = 1;
						FacebookPostAchievement("time", "time20");
					}
					if(amount >= 1800) {
						if(DataManager.amountAchievement["time"][3] == 0) {
							DataManager.amountAchievement["time"][3] = 1;
							FacebookPostAchievement("time", "time30");
						}
						if(amount >= 3600 && DataManager.amountAchievement["time"][4] == 0) {
							DataManager.amountAchievement["time"][4] = 1;
							FacebookPostAchievement("time", "time60");
						}
					}
				}
			}
		}
	}//FBCheckTimeAchievement

	void FacebookSessionSuccess() {
	}//FacebookSessionSuccess

	void FacebookPermissionSuccess() {
	}//FacebookPermissionSuccess

	/// <summary>
	/// Records a completed share in settings and moves the share object to the hidden layer (1).
	/// </summary>
	internal void shareDialogSucceeded(Dictionary<string, object> dict) {
		GameManager.SetLayer(PrefabManager.instance.facebookShare, (int)layerTypes.hidden);
		DataManager.settings["facebookShare"] = 1;
	}//shareDialogSucceeded

	public void completionHandler(string error, object result) {
		if(error != null) {
		}
	}//completionHandler

	void TwitterInit() {
	}//TwitterInit

	void TwitterLogin() {
	}//TwitterLogin

	/// <summary>
	/// Initialises on first use, with twitterInit as the guard.
	/// </summary>
	internal void TwitterShare() {
		if(!twitterInit) {
			TwitterInit();
		}
	}//TwitterShare

	internal void DBTwitterShare() {
	}//DBTwitterShare

	void tweetSheetCompleted(bool didSucceed) {
	}//tweetSheetCompleted

	/// <summary>
	/// Sets gameCenterInit before logging in, so repeated calls attempt login only once.
	/// </summary>
	internal void GameCenterInit() {
		if(!gameCenterInit) {
			gameCenterInit = true;
			GameCenterLogin();
		}
	}//GameCenterInit

	internal void GameCenterLogin() {
	}//GameCenterLogin

	/// <summary>
	/// Same pending-request pattern as the other DisplayLeaderboard methods; GameCenterOnAuth opens
	/// the UI after sign-in.
	/// </summary>
	internal void GameCenterDisplayLeaderboard() {
		if(Social.localUser != null && Social.localUser.authenticated) {
			openLeaderboardUI = false;
			Social.ShowLeaderboardUI();
		}else {
			openLeaderboardUI = true;
			GameCenterLogin();
		}
	}//GameCenterDisplayLeaderboard

	internal void GameCenterOpenAchievement() {
		if(Social.localUser != null && Social.localUser.authenticated) {
			openAchievementUI = false;
			Social.ShowAchievementsUI();
		}else {
			openAchievementUI = true;
			GameCenterLogin();
		}
	}//GameCenterOpenAchievement

	/// <summary>
	/// Same completed test, applied to gameCenterAList.
	/// </summary>
	bool GameCenterANotCompleted(string aId) {
		if(gameCenterAList != null) {
			if(Social.localUser != null && Social.localUser.authenticated) {
				foreach(UnityEngine.SocialPlatforms.IAchievement item in gameCenterAList) {
					if(item.id == aId) {
						if(item.completed) {
							return false;
						}
					}
				}
			}
		}
		return true;
	}//GameCenterANotCompleted

	void GameCenterReloadA() {
		if(!gameCenterGotA && Social.localUser != null && Social.localUser.authenticated) {
			Social.LoadAchievements(GameCenterOnLoadAC);
		}
	}//GameCenterReloadA

	/// <summary>
	/// Uses the objectTypes enum name as the id, as AmazonPostUnlock does.
	/// </summary>
	internal void GameCenterPostUnlock(int type) {
		if(GameCenterANotCompleted(((objectTypes)type).ToString())) {
			Social.ReportProgress(((objectTypes)type).ToString(), 100.0f, GameCenterOnUnlockAC);
		}
	}//GameCenterPostUnlock

	/// <summary>
	/// Called from UpdateScore on the useGameCenter path. These ids carry their own prefix, but the
	/// leaf thresholds of 100 to 3000 match the other paths.
	/// </summary>
	void CheckAcornAchievement(int amount) {
		if(amount >= 100) {
			if(GameCenterANotCompleted("lumberwhackacorn100")) {
				Social.ReportProgress("lumberwhackacorn100", 100.0f, GameCenterOnUnlockAC);
			}
			if(amount >= 500) {
				if(GameCenterANotCompleted("lumberwhackacorn500")) {
					Social.ReportProgress("lumberwhackacorn500", 100.0f, GameCenterOnUnlockAC);
				}
				if(amount >= 1000) {
					if(GameCenterANotCompleted("lumberwhackacorn1000")) {
						Social.ReportProgress("lumberwhackacorn1000", 100.0f, GameCenterOnUnlockAC);
					}
					if(amount >= 2000) {
						if(GameCenterANotCompleted("lumberwhackacorn2000")) {
							Social.ReportProgress("lumberwhackacorn2000", 100.0f, GameCenterOnUnlockAC);
						}
						if(amount >= 3000) {
							if(GameCenterANotCompleted("lumberwhackacorn3000")) {
								Social.ReportProgress("lumberwhackacorn3000", 100.0f, GameCenterOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//CheckAcornAchievement

	/// <summary>
	/// Tree thresholds 10 to 300, as on the other paths.
	/// </summary>
	void CheckTreeAchievement(int amount) {
		if(amount >= 10) {
			if(GameCenterANotCompleted("lumberwhacktree10")) {
				Social.ReportProgress("lumberwhacktree10", 100.0f, GameCenterOnUnlockAC);
			}
			if(amount >= 50) {
				if(GameCenterANotCompleted("lumberwhacktree50")) {
					Social.ReportProgress("lumberwhacktree50", 100.0f, GameCenterOnUnlockAC);
				}
				if(amount >= 100) {
					if(GameCenterANotCompleted("lumberwhacktree100")) {
						Social.ReportProgress("lumberwhacktree100", 100.0f, GameCenterOnUnlockAC);
					}
					if(amount >= 200) {
						if(GameCenterANotCompleted("lumberwhacktree200")) {
							Social.ReportProgress("lumberwhacktree200", 100.0f, GameCenterOnUnlockAC);
						}
						if(amount >= 300) {
							if(GameCenterANotCompleted("lumberwhacktree300")) {
								Social.ReportProgress("lumberwhacktree300", 100.0f, GameCenterOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//CheckTreeAchievement

	/// <summary>
	/// Kill thresholds 100 to 3000, as on the other paths.
	/// </summary>
	void CheckJackAchievement(int amount) {
		if(amount >= 100) {
			if(GameCenterANotCompleted("lumberwhackjack100")) {
				Social.ReportProgress("lumberwhackjack100", 100.0f, GameCenterOnUnlockAC);
			}
			if(amount >= 500) {
				if(GameCenterANotCompleted("lumberwhackjack500")) {
					Social.ReportProgress("lumberwhackjack500", 100.0f, GameCenterOnUnlockAC);
				}
				if(amount >= 1000) {
					if(GameCenterANotCompleted("lumberwhackjack1000")) {
						Social.ReportProgress("lumberwhackjack1000", 100.0f, GameCenterOnUnlockAC);
					}
					if(amount >= 2000) {
						if(GameCenterANotCompleted("lumberwhackjack2000")) {
							Social.ReportProgress("lumberwhackjack2000", 100.0f, GameCenterOnUnlockAC);
						}
						if(amount >= 3000) {
							if(GameCenterANotCompleted("lumberwhackjack3000")) {
								Social.ReportProgress("lumberwhackjack3000", 100.0f, GameCenterOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//CheckJackAchievement

	/// <summary>
	/// Time thresholds 300 to 3600, with ids named by the threshold divided by 60.
	/// </summary>
	void CheckTimeAchievement(int amount) {
		if(amount >= 300) {
			if(GameCenterANotCompleted("lumberwhacktime5")) {
				Social.ReportProgress("lumberwhacktime5", 100.0f, GameCenterOnUnlockAC);
			}
			if(amount >= 600) {
				if(GameCenterANotCompleted("lumberwhacktime10")) {
					Social.ReportProgress("lumberwhacktime10", 100.0f, GameCenterOnUnlockAC);
				}
				if(amount >= 1200) {
					if(GameCenterANotCompleted("lumberwhacktime20")) {
						Social.ReportProgress("lumberwhacktime20", 100.0f, GameCenterOnUnlockAC);
					}
					if(amount >= 1800) {
						if(GameCenterANotCompleted("lumberwhacktime30")) {
							Social.ReportProgress("lumberwhacktime30", 100.0f, GameCenterOnUnlockAC);
						}
						if(amount >= 3600) {
							if(GameCenterANotCompleted("lumberwhacktime60")) {
								Social.ReportProgress("lumberwhacktime60", 100.0f, GameCenterOnUnlockAC);
							}
						}
					}
				}
			}
		}
	}//CheckTimeAchievement

	/// <summary>
	/// Like AmazonOnAuth, but for the gamecenter setting, and without a main menu refresh or an
	/// UpdateScore call.
	/// </summary>
	public void GameCenterOnAuth(bool result) {
		if(!gameCenterLoggedIn) {
			gameCenterLoggedIn = result;
			if(result) {
				if(DataManager.settings["gamecenter"] != 1) {
					DataManager.settings["gamecenter"] = 1;
					DataManager.instance.SaveSettings();
				}
				if(!gameCenterGotA) {
					Social.LoadAchievements(GameCenterOnLoadAC);
				}
				if(openLeaderboardUI) {
					GameCenterDisplayLeaderboard();
				}else if(openAchievementUI) {
					GameCenterOpenAchievement();
				}
				openAchievementUI = false;
				openLeaderboardUI = false;
			}
		}
	}//GameCenterOnAuth

	public void GameCenterOnSubmitScore(bool result) {
	}//GameCenterOnSubmitScore

	public void GameCenterOnLoadAC(UnityEngine.SocialPlatforms.IAchievement[] achievements) {
		if(achievements != null) {
			gameCenterAList = achievements;
			gameCenterGotA = true;
		}
	}//GameCenterOnLoadAC

	public void GameCenterOnSubmitAC(bool result) {
	}//GameCenterOnSubmitAC

	/// <summary>
	/// Marks gameCenterAList stale after a successful unlock.
	/// </summary>
	public void GameCenterOnUnlockAC(bool result) {
		if(result) {
			gameCenterGotA = false;
		}
	}//GameCenterOnUnlockAC

	/// <summary>
	/// Returns input with its chars in reverse order, so abc becomes cba. An empty string stays
	/// empty, and null throws NullReferenceException at ToCharArray.
	/// </summary>
	string RT(string input) {
		char[] chars = input.ToCharArray();
		Array.Reverse(chars);
		return new string(chars);
	}//RT
}
