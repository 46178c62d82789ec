/*
 * Holds the game's persistent state in static fields (currencies, unit, action and level tables,
 * settings) and moves it between memory and two stores. The first store is a base64 serialized
 * file in the persistent data path holding settings and three save slots. The second is a set of
 * encrypted JSON strings in PlayerPrefs: one per slot, plus a fourth shared entry. Start sets the
 * language, runs the legacy load hook, builds the level table, loads the file and, a second later,
 * the shared PlayerPrefs entry. GetLoadedData copies the slot chosen by the static saveSlot into
 * the tables, rebuilds the leaf totals and then merges that slot's PlayerPrefs entry. OwnSaveData
 * writes back only the fields the current scene owns, mostly keeping the larger of the stored and
 * current values.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SaveModels;

/// <summary>
/// A MonoBehaviour singleton kept alive across scene loads. Nearly all data is static, so other
/// classes read fields such as DataManager.leafAmount directly. The instance itself owns
/// variablesforSaving (the file data) and dataTable (the decoded PlayerPrefs entry of the current
/// slot).
/// </summary>
public class DataManager : MonoBehaviour
{
	internal static bool swipeControl = true;
	internal static bool billing = true;
	internal static bool fullVersion = true;
	/// <summary>
	/// OwnStart only calls TextManager.SetLanguage when this differs from the enum's zero value.
	/// CheckDate skips the server request entirely while it equals cn.
	/// </summary>
	internal static languages language = languages.cn;
	/// <summary>
	/// DateRequest checks this before samsung, so when both are true the platform parameter is
	/// "amazon".
	/// </summary>
	internal static bool kindle = false; // Decides if the device make use of amazon store buying within the game, if true, then we need to use AmazonIAP plugin.
	/// <summary>
	/// Only read by DateRequest, and only when kindle is false; it makes the platform parameter
	/// "samsung" instead of "google".
	/// </summary>
	internal static bool samsung = false;
	internal static string AppId = "#";
	internal static string reviewURL = "market://play.google.com/store/apps/details?id=#&reviewId=0";	// For opening the app store on the review page / (If reviewId is included, it will skip asking the user for review rating, and only ask for text review.)
	internal static string reviewURLWeb = "https://play.google.com/store/apps/details?id=#&reviewId=0"; // For opening a web browser for app store review page	
	internal static string downloadURL = "https://play.google.com/store/apps/details?id=#"; // For opening a web browser for app store download page	
	internal static string samsungReviewURL = "samsungapps://ProductDetail/#"; // For opening the app store on the review page
	internal static string samsungReviewURLWeb = "http://#/data/samsungreview.php"; // For opening a web browser for app store review page	
	internal static string samsungDownloadURL = "http://apps.samsung.com/mars/topApps/topAppsDetail.as?productId=#"; // For opening a web browser for app store page	
	internal static string amazonReviewURL = "amzn://product-reviews/#"; // For opening the app store on the review page
	internal static string amazonReviewURLWeb = "http://www.amazon.com/product-reviews/#"; // For opening a web browser for app store review page	
	internal static string amazonDownloadURL = "http://www.amazon.com/#"; // For opening a web browser for app store page	
	/// <summary>
	/// Also used by VersionControl as an index into versionList. It must stay below
	/// versionList.Length (11) or the per-version popup reset is skipped.
	/// </summary>
	internal static int version = 8; // Do not forget to update the version number here.
	/// <summary>
	/// Set to true only by DateRequest, when the server answer carries "u" equal to 1.
	/// </summary>
	internal static bool update = false;
	/// <summary>
	/// SetSecurePassword runs the legacy load only while this still equals the literal it is
	/// compared with.
	/// </summary>
	private static string passwordKey = "PASSWORD_KEY_PLACEHOLDER"; // on legacy game save slots
	/// <summary>
	/// Set by the first Awake; any later copy destroys its own game object. LoadFile also calls
	/// SaveFile through this reference.
	/// </summary>
	internal static DataManager instance = null;
	/// <summary>
	/// Valid slots are 1 to 3. Any other value makes slot loading, slot saving and the PlayerPrefs
	/// entries do nothing, though SaveData still writes the file.
	/// </summary>
	internal static int saveSlot = 0;
	/// <summary>
	/// CreateLevelDataList gives every level index up to and including this a status of 1. At -1 no
	/// level is pre-marked.
	/// </summary>
	internal static int fakeLevel = -1;
	/// <summary>
	/// Loaded from the slot's "endlessScore" and written back only when it is higher than the
	/// stored value.
	/// </summary>
	internal static int endlessTimeScore = 0;
	/// <summary>
	/// Derived value: OwnUpdateLeafAmount sets it to (leafAmountTotal + leafAmountAchieved -
	/// leafAmountSpent), clamped to 0..999999999.
	/// </summary>
	internal static int leafAmount = 0;
	/// <summary>
	/// Set in GetTheLoadedData to leafAmountAwarded + leafAmountCollected, clamped to 0..9999999.
	/// </summary>
	internal static int leafAmountTotal = 0;
	/// <summary>
	/// Not stored anywhere. GetTheLoadedData rebuilds it by summing the cost of every upgrade step
	/// the saved unit and action levels imply.
	/// </summary>
	internal static int leafAmountSpent = 0;
	/// <summary>
	/// Leaves earned from level results, recomputed from the slot's level lists on each
	/// GetTheLoadedData.
	/// </summary>
	internal static int leafAmountAwarded = 0;
	/// <summary>
	/// Copied from the slot's "acornCollected" entry; VersionControl also reads it for its one-time
	/// acorn grant.
	/// </summary>
	internal static int leafAmountCollected = 0;
	/// <summary>
	/// Kept in the slot's PlayerPrefs entry as "leafAchieved". A load only replaces it with a
	/// positive value, and a save writes the larger of it and the stored value.
	/// </summary>
	internal static int leafAmountAchieved = 0;
	/// <summary>
	/// Derived value: OwnUpdateAcornAmount sets it to acornAC + acornAB + acornAchieved - acornAS,
	/// with no clamp.
	/// </summary>
	internal static int acornAmount = 0;
	/// <summary>
	/// Stored in PlayerPrefs as "ac". SThePP raises it to the stored value if that is larger before
	/// saving.
	/// </summary>
	internal static int acornAC = 0;
	/// <summary>
	/// Stored in PlayerPrefs as "as". It is subtracted in the acorn formula, while the other three
	/// counters are added.
	/// </summary>
	internal static int acornAS = 0;
	internal static int acornAB = 0;
	/// <summary>
	/// Stored in PlayerPrefs as "aAchieved", with the same positive-only load and keep-larger save
	/// as the other acorn counters.
	/// </summary>
	internal static int acornAchieved = 0;
	/// <summary>
	/// Saved to the slot only when it exceeds the stored "enemiesKilled" value.
	/// </summary>
	internal static int enemiesKilled = 0;
	internal static readonly int maxUpgradeLevel = 20;
	/// <summary>
	/// Used as the "max" of every animal entry in unlockDataList.
	/// </summary>
	internal static readonly int maxUnlockLevel = 3;
	/// <summary>
	/// Kept in the shared fourth PlayerPrefs entry. It is written only when positive and loaded
	/// only when positive.
	/// </summary>
	internal static int invVersion = 0;
	/// <summary>
	/// Unit ids taken from unitList, with 0 meaning an empty place. The default puts id 14
	/// (unitList index 1) first. The length of 10 also sizes the slot's "selectedUnits" list in a
	/// blank slot.
	/// </summary>
	internal static int[] selectedUnits = {14, 0, 0, 0, 0, 0, 0, 0, 0, 0};
	/// <summary>
	/// Action ids from actionList, 0 meaning empty. 31 is actionList[0], which GetTheLoadedData
	/// forces to at least level 1 so the default choice is always owned.
	/// </summary>
	internal static int[] selectedActions = {31, 0, 0};
	internal static Vector3 oldMapPos = new Vector3();
	internal static bool lastLevelVictory = true;
	internal static bool playedALevel = false;
	internal static int playedALevelNum = 0;
	internal static DateTime popUpDate = new DateTime();
	/// <summary>
	/// Becomes true only when LoadFile reads and parses an existing file without an exception.
	/// </summary>
	internal static bool saveFileExisted = false;
	internal static bool goToMarket = false;
	internal static int tutorialLevel = 0;
	internal static int mapTutorial = 0;
	internal static int foodAmountSaved = 0;
	internal static bool fromMainMenu = true;
	internal static bool unit16bit = false;
	
	// Facebook urls
	internal static readonly string facebookApp = "fb://profile/#"; 
	internal static readonly string facebookUrl = "http://www.facebook.com/pages/#"; 

	// Twitter urls
	internal static readonly string twitterApp = "twitter://profile/#"; 
	internal static readonly string twitterUrl = "http://www.twitter.com/#"; 

	// Feedback url, mainly for iOS
	internal static readonly string feedbackUrl = "http://#/Support"; 

	// Facebook and Twitter share texts
	internal static string[] shareSentances = {"Help us whack lumberjacks in Lumberwhack: Defend the Wild!",
										  "Time to whack lumberjacks! Help us save the forest from destruction!",
										  "The vicious lumberjacks are coming! We need your help!",
										  "Yikes! There's lumberjacks everywhere, are you going to help us!?",
										  "The trees are falling! We need your help to save them!",
										  "Help us collect more acorns in Lumberwhack: Defend the Wild!",
										  "We need to rescue the animals! Help us find them!",
										  "Do you have what it takes to defend the wild? Then join us!",
										  "Help Koko Kornelius to battle the vicious lumberjacks!",
										  "The Smashback Gorilla and other animals are waiting to be rescued!",
										  "The Almost-Bright Ape and other animals are waiting to be rescued!",
										  "The Swiftpaw Tiger and other animals are waiting to be rescued!",
										  "The Head Cracking Coconuts and other items are waiting to be discovered!",
										  "The Banana Magnet and other items are waiting to be discovered!",
										  "Are you good at throwing coconuts? Then we need your help!",
										  "Animal lover for hire! We need your help to defend the wild!",
										  "Are you a tower defense fan? Then come and help us in Lumberwhack: Defend the Wild!",
										  "Are you a castle defense fan? Then come and help us whack lumberjacks!",
										  "Are you looking for a new mobile game to play? Then come and help us whack lumberjacks!",
										  "Help Koko Kornelius, the mad and brave monkey to defend the wildlife from vicious tree-cutters!",
										  "Team up a wide variety of fierce animals and build the ultimate wall of defense in Lumberwhack!",
										  "Beat over 60 fun and challenging levels in Lumberwhack: Defend the Wild!",
										  "Discover extraordinary animals and skills in Lumberwhack: Defend the Wild!",
										  "Battle lumberjack gunslingers, parachutes, medics and more in Lumberwhack: Defend the Wild!",
										  "Unlock and earn over 40 achievements in Lumberwhack: Defend the Wild!"};

	// Settings data
	internal static Dictionary<string, int> settings = new Dictionary<string, int>(){ {"music", 1},
																					  {"sfx", 1},
																					  {"gamecenter", 1},
																					  {"tooltip", 1},
																					  {"facebook", 0},
																					  {"acornBought", 0},
																					  {"analytics", 1},
																					  {"facebookQuestion", 0},
																					  {"facebookShare", 0},
																					  {"versionPopUp", 0},
																				      {"googlePlay", 0},
																				      {"amazon", 0}};
	/// <summary>
	/// One 0/1 flag per data migration step. VersionControl fills indexes 0 to 4 and the index
	/// equal to version, and the flags are kept in PlayerPrefs under "version".
	/// </summary>
	internal static int[] versionList = new int[11];

	/// <summary>
	/// Four counters of 7 entries each, copied whole into the slot while in a level. The "leaf" key
	/// is stored under the slot key "acornAchievement"; the others use their own names.
	/// </summary>
	internal static Dictionary<string, int[]> amountAchievement = new Dictionary<string, int[]>(){{"leaf", new int[7]},
																								  {"tree", new int[7]},
																								  {"jack", new int[7]},
																								  {"time", new int[7]}};

	// Standard inventory data
	internal static readonly int[] inventoryList = {50, // Banana
													51, // Gold Banana Box
													52, // Olive
													53, // Tamarin Coin
													54, // Mahogany and Root
													67}; // Koko Cap
	/// <summary>
	/// Parallel to inventoryList by index. "amount" and "buy" are saved as strings in the slot's
	/// PlayerPrefs entry under "inv" and "invBuy".
	/// </summary>
	internal static Dictionary<string, int>[] inventoryData = {new Dictionary<string, int>(){{"amount", 0}, {"buy", 0}},
															   new Dictionary<string, int>(){{"amount", 0}, {"buy", 0}},
															   new Dictionary<string, int>(){{"amount", 0}, {"buy", 0}},
															   new Dictionary<string, int>(){{"amount", 0}, {"buy", 0}},
															   new Dictionary<string, int>(){{"amount", 0}, {"buy", 0}},
															   new Dictionary<string, int>(){{"amount", 0}, {"buy", 0}}};
	/// <summary>
	/// One flag per inventoryList entry. OwnSaveData writes an entry only when it is higher than
	/// the stored one.
	/// </summary>
	internal static int[] inventoryTooltip = new int[inventoryList.Length];

	// Standard tooltip data
	internal static int[] tooltipStatus = new int[40];
	/// <summary>
	/// Holds 40 lines, the same count as tooltipStatus.
	/// </summary>
	internal static string[] tooltipText = new string[]{"Oo-Aa! I will now teach you how to play!\nSwipe right to make me walk forward.",
														"Great! I will always stop by the last tree.\nNow swipe left to go back!",
														"I attack automatically when a target is in range.\nTap on our first skill for extra damage!",
														"Ooh! Bananas! Let's go and collect them all!",
														"Ee! My health is low!\nRun to a tree and climb up!",
														"Awesome! We can now use this food to call\nour new ape friend for help.",
														"Great! Collect more bananas when they have\ngrown back so we can summon more apes.",
														"Summon more Apes to defend our trees.",
														"Go back for more bananas!\nThey always grow back.",
														"Ooh! Let's pick up the acorn!\nSwipe right to jump down to the ground!",
														"We can climb up through the entrance.",
														"Phew! We are safe! Now turn me around so\nwe can finish of the last lumberjack!",
														"We can play the same level again to get\na higher leaf reward and a replay bonus.",
														"Oo-Aa! Let's rescue our friend!\nTap on the cage to destroy it!",
														"You can turn off this tutorial\nin the options menu.",
														"Tap on our\nnew animal.",
														"Tap on our\nnew skill.",
														"Oo-Aa! You have finally arrived!\nlumberjacks have invaded our forest...",
														"We have to save the trees and find more\nanimals that can help us fight back. Let's go!",
														"Oo-Aa! Our animals will slowly get sick\nwhile standing behind that poisonous truck!",
														"We have to upgrade before we can continue deeper into\nthe forest, this time it will be for free!",
														"Oo-Aa! Tap on the bag to\nsee what's inside!",
														"Oo-Aa! We should play some levels again\nto get more leafs, or it will get too difficult.",
														"Oo-Aa! We made it! Let's destroy this\ntoxic building. Tap on it really hard!",
														"Oo-Aa! Let's play the survival mode and compete\nwith your friends for the best time score.",
														"Oo-Aa-Aa! We have a lot of leafs\ndo not forget to upgrade!",
														"Great upgrade! The acorns can be used at the market.\nPlease get me a Cap! The first one is free!",
														"Oo-Aa! We can receive a daily bonus\nif you ask your friends to help us!",
														"Thank you for cap! Now let's unlock Pathfinder\nso we can easier find more animals and items!",
														"I got the acorn! Now run back to the safety of\nthe trees, I will climb up automatically.",
														"Oo-Aa! Tap anywhere to make me stop walking!",
														"Fantastic! Now turn me around by tapping in the\nopposite direction than what I am facing!",
														"Oo-Aa! Check what's inside of that bag.\nTap on it to open!",
														"Oo-Aa! Now let's learn how to fight!\nFirst, walk forward to the next tree!",
														"Wonderful! We now know where the animals and items\nare hiding on the first part of the map!",
														"Congratz! We have now finished the tutorial\nLet's claim our achievement reward!",
														"Oo-Aa! You have 4 seconds to activate which\nitem bonuses to use before each level starts!",
														"Tap anywhere to continue if you do not\nwhich to activate any item bonus.",
														"Oo-Aa! Consumable items can be used anytime\nduring gameplay. They can make a big difference!",
														"Oo-Aa! This progress bar shows when a wave of\nlumberjacks is expected to arrive! Be aware!"};

	// Items dropped by enemies
	internal static readonly int[] dropList = {28, // Banana
											   30, // Shield
											   29, // Banana Box
											   68, // Song Sheet
											   66}; // Golden Statue
	/// <summary>
	/// Each pair is reset by ResetDropChance to these same values before level-specific changes, so
	/// edits here must be repeated there.
	/// </summary>
	internal static int[][] dropDataList = {new int[]{40,40}, // Banana
											new int[]{20,20}, // Shield
											new int[]{40,40}, // Banana Box
											new int[]{15,15}, // Song Sheet
											new int[]{0,0}}; // Golden Statue

	/// <summary>
	/// Sixteen rows of six floats, the same row count as enemyList. Two rows are left all zero by
	/// new float[6].
	/// </summary>
	internal static float[][] endlessDropDataListBase = {new float[]{3,3,0,0,0,0},
														 new float[]{3,3,0,0,0,0},
														 new float[]{2,0,0,0,0,0},
														 new float[]{2,0,0,0,0,0},
														 new float[]{0,2,0.25f,0.25f,0.25f,0.25f},
														 new float[]{0,2,0.25f,0.25f,0.25f,0.25f},
														 new float[]{1,1,0.25f,0.25f,0.25f,0.25f},
														 new float[]{1,1,0.25f,0.25f,0.25f,0.25f},
														 new float[6],
														 new float[]{2,2,1,1,1,1},
														 new float[]{2,2,1,1,1,1},
														 new float[]{3,3,1,1,1,1},
														 new float[6],
														 new float[]{0,0,2,1,1,2},
														 new float[]{0,0,2,1,1,2},
														 new float[]{1,1,0.25f,0.25f,0.25f,0.25f}};
	/// <summary>
	/// Stays null until ResetDropChance runs. ResetDropChance assigns the base array itself rather
	/// than a copy, so any element written through this field also changes endlessDropDataListBase.
	/// </summary>
	internal static float[][] endlessDropDataListCurrent = null;

	// Daily awards
	internal static readonly Dictionary<string, int[]>[] dailyAwardData = {new Dictionary<string, int[]>{{"reward", new int[]{68}}, {"amount", new int[]{1}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{29}}, {"amount", new int[]{1}}}, 
																		   new Dictionary<string, int[]>{{"reward", new int[]{68}}, {"amount", new int[]{2}}}, 
																		   new Dictionary<string, int[]>{{"reward", new int[]{29}}, {"amount", new int[]{2}}}, 
																		   new Dictionary<string, int[]>{{"reward", new int[]{68}}, {"amount", new int[]{3}}}, 
																		   new Dictionary<string, int[]>{{"reward", new int[]{29}}, {"amount", new int[]{3}}}, 
																		   new Dictionary<string, int[]>{{"reward", new int[]{68}}, {"amount", new int[]{5}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{29}}, {"amount", new int[]{5}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{68}}, {"amount", new int[]{10}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{29}}, {"amount", new int[]{10}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{68}}, {"amount", new int[]{10}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{29}}, {"amount", new int[]{10}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{68}}, {"amount", new int[]{10}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{29}}, {"amount", new int[]{10}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{50}}, {"amount", new int[]{5}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{51}}, {"amount", new int[]{5}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{50}}, {"amount", new int[]{5}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{51}}, {"amount", new int[]{5}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{50}}, {"amount", new int[]{5}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{51}}, {"amount", new int[]{5}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{50}}, {"amount", new int[]{5}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{51}}, {"amount", new int[]{5}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{52}}, {"amount", new int[]{2}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{53}}, {"amount", new int[]{2}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{54}}, {"amount", new int[]{2}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{67}}, {"amount", new int[]{2}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{52}}, {"amount", new int[]{3}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{53}}, {"amount", new int[]{3}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{54}}, {"amount", new int[]{3}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{67}}, {"amount", new int[]{3}}},
																		   new Dictionary<string, int[]>{{"reward", new int[]{52, 53, 54, 67}}, {"amount", new int[]{2, 2, 2, 2}}}};
	/// <summary>
	/// Saved in the slot's PlayerPrefs entry as "dailyIndex". A save never lowers it below the
	/// stored value, and a load only accepts a positive value.
	/// </summary>
	internal static int dailyAwardIndex = 0;

	// Standard unit data
	internal static readonly int[] bulletList = {19,4,11,44};
	/// <summary>
	/// Holds 16 enemy ids, matching the row count of endlessDropDataListBase.
	/// </summary>
	internal static readonly int[] enemyList = {0,34,7,35,10,8,9,12,38,42,13,43,45,27,49,37};

	/// <summary>
	/// Index i here matches unitDataList[i], unitUpgradeDataList[i], unitPopup[i] and the slot's
	/// "unitLevels"[i]. Code maps an id to its index with GameManager.IndexOfInt.
	/// </summary>
	internal static readonly int[] unitList = {33, 14, 1, 2, 5, 3, 21, 23, 25, 26, 24};
	/// <summary>
	/// Only entry 0 starts at level 1. "upgradeCost" is the base value that GetUpgradeCost and the
	/// spending rebuild multiply by the level curve.
	/// </summary>
	internal static Dictionary<string, int>[] unitDataList = new Dictionary<string, int>[11]{new Dictionary<string, int>(){{"lv", 1}, {"hp", 80}, {"dmg", 4},  {"healPower", 0}, {"refresh", 0}, {"cost", 0}, {"upgradeCost", 4}},
																						    new Dictionary<string, int>(){{"lv", 0}, {"hp", 80}, {"dmg", 4},  {"healPower", 0}, {"refresh", 4}, {"cost", 20}, {"upgradeCost", 6}},
  																						    new Dictionary<string, int>(){{"lv", 0}, {"hp", 110},{"dmg", 5},  {"healPower", 0}, {"refresh", 4}, {"cost", 30}, {"upgradeCost", 8}},
																					        new Dictionary<string, int>(){{"lv", 0}, {"hp", 90}, {"dmg", 7},  {"healPower", 0}, {"refresh", 6}, {"cost", 35}, {"upgradeCost", 8}},
 																					        new Dictionary<string, int>(){{"lv", 0}, {"hp", 80}, {"dmg", 6},  {"healPower", 0}, {"refresh", 8}, {"cost", 35}, {"upgradeCost", 10}},
																					  		new Dictionary<string, int>(){{"lv", 0}, {"hp", 70}, {"dmg", 4},  {"healPower", 0}, {"refresh", 6}, {"cost", 30}, {"upgradeCost", 10}},
																					        new Dictionary<string, int>(){{"lv", 0}, {"hp", 280},{"dmg", 0},  {"healPower", 0}, {"refresh", 10},{"cost", 40}, {"upgradeCost", 10}},
																							new Dictionary<string, int>(){{"lv", 0}, {"hp", 110},{"dmg", 6},  {"healPower", 0}, {"refresh", 8}, {"cost", 40}, {"upgradeCost", 10}},
																							new Dictionary<string, int>(){{"lv", 0}, {"hp", 90}, {"dmg", 6},  {"healPower", 0}, {"refresh", 12},{"cost", 40}, {"upgradeCost", 12}},
																							new Dictionary<string, int>(){{"lv", 0}, {"hp", 90}, {"dmg", 5},  {"healPower", 6}, {"refresh", 12},{"cost", 45}, {"upgradeCost", 12}},
																						    new Dictionary<string, int>(){{"lv", 0}, {"hp", 230},{"dmg", 8},  {"healPower", 0}, {"refresh", 15},{"cost", 60}, {"upgradeCost", 14}}};
	/// <summary>
	/// Entry 0 has no unlock title or text, unlike every other entry, since its unit starts owned.
	/// </summary>
	internal static Dictionary<string, string>[] unitUpgradeDataList = {new Dictionary<string, string>(){{"title", "Koko Kornelius"}, {"text", "Your main character Koko is tired of waking up every morning to the noise of lumberjacks."}, {"special", "Upgrade also increase movement speed."}},
	 															  		new Dictionary<string, string>(){{"title", "Almost-Bright Ape"}, {"unlockTitle", "Eee-Ee-Aa-Aa!"}, {"unlockText", "Thank you for rescuing me! Aa-Aa-Eee! That cage was no fun place. I will help you in your fight against those foul lumberjacks. If you ever find any extra coconuts or perhaps some bamboo sticks, hand them over to me. Eee-Ee-Aa-Aa!"}, {"text", "Not the strongest animal, but brighter than most. At least that's what he likes to think."}, {"special", "Can use equipment from your skills."}},
																		  new Dictionary<string, string>(){{"title", "Smashback Gorilla"}, {"unlockTitle", "Ooo-Aww-Ooo-Aww!"}, {"unlockText", "What? You need help smashing things? Good! Smashing and getting smashed is my speciality! Ooo-Aww-Ooo-Aww! Smash-Smash-Ooo-Aww-Ooo! Aww! Who's your smasher! I am! Ooo-Aww-Ooo-Aww!"}, {"text", "Smashing is his favorite hobby. Gives and takes a beating better than his ape cousin."}, {"special", "None."}},
																		  new Dictionary<string, string>(){{"title", "Swiftpaw Tiger"}, {"unlockTitle", "Meeow-Groowl-Purr!"}, {"unlockText", "Finally I am free and able to run again! Meeooow! Yes! Yes! I will lend you my sharp claws and fast legs! That I will do! No one can out run me! Meeoow-Groowl-Purrr! Let's go!"}, {"text", "He can't wait to put his lethal paws to use, but his eagerness also makes him more vulnerable."}, {"special", "Very fast movement speed."}},
																		  new Dictionary<string, string>(){{"title", "Backattack Gator"}, {"unlockTitle", "Hisss-Grrroowl!"}, {"unlockText", "What happened to my dinner!? Grrrowl! I was just about to eat those tasty things that walk on two legs. Hisss! Now I have to follow you around so I'll get a chance to find out how they taste. Hisss-Grroowl!"}, {"text", "Likes to sneak up on his prey from behind and chew on the first tasty two-leggers he finds."}, {"special", "Spawn and walks the opposite direction."}},
																		  new Dictionary<string, string>(){{"title", "Spit Cobra"}, {"unlockTitle", "Tssss-Hisss!"}, {"unlockText", "They are everywhere I tell you! Tssss! I can feel their heavy steps on the ground both day and night. Hisssss! Take me with you and I will spit in their faces! I will make them sick! Tssss-Hisss!"}, {"text", "Fortunately no one has taught him that\nit's rude to spit on people."}, {"special", "Ranged poison attack."}},
																		  new Dictionary<string, string>(){{"title", "Punchbag Panda"}, {"unlockTitle", "Eeennn-Mwah-Eenn!"}, {"unlockText", "They cut down my precious bamboo! Eeennn! All I want is to eat and sleep in peace. If you give me food I will block their path with my big fat belly. That will surely slow them down. Eeennn-Mwah-Eenn!"}, {"text", "His big fat belly has made him almost invincible to damage. As well, to lazy to fight back."}, {"special", "Ehm... Strictly defensive."}},
																		  new Dictionary<string, string>(){{"title", "Kickaroo"}, {"unlockTitle", "Aiin-Grunt-Oiin!"}, {"unlockText", "Finally I can jump around again! Aiin-Grunt! I will show those foul lumberjacks what my big feet's can do! Let me join you and I will kick away anything blocking our way! Grunt! Kick! kick! Let's go! Aiin-Grunt-Oiin!"}, {"text", "A long teenage life of competitive dating has made his feet a lethal weapon."}, {"special", "Kick attack with Knockback effect.\n(Increases with upgrade)"}},
																		  new Dictionary<string, string>(){{"title", "Rock n' Roar Lion"}, {"unlockTitle", "Grrr-Purr-Rooaar!"}, {"unlockText", "I can see that you have gathered a sorry bunch of animals. Grrr-Purr! It's amazing that you have come this far. Rooaar! But don't fear cause the king is here! With me around all of your animals will move and fight like there is no tomorrow! Grrr-Purr-Rooaar!"}, {"text", "His mighty roar could rock the pants of any animal, if they where wearing any."}, {"special", "Boosts other animals run and attack speed.\n(Increases with upgrade)"}},
																		  new Dictionary<string, string>(){{"title", "The Stag"}, {"unlockTitle", "Eerer-Mou-Eerer!"}, {"unlockText", "The forest spirits told me of your arrival. Mou! I sense a great strength in you. I will call upon the spirits to aid us in our struggle. Eerer-Mou! We will have to travel south to complete our quest! Eerer-Mou-Eerer!"}, {"text", "Some folks say he has mystical powers, others that he is a rare mutation."}, {"special", "Have the power to heal other animals.\n(Increases with upgrade)"}},
																		  new Dictionary<string, string>(){{"title", "Rhino 3000"}, {"unlockTitle", "Gnnn-Grunt-Oiir!"}, {"unlockText", "Scanning for a target. Grunt! Target Acquired. Activating attack protocols. Abort! Abort! Target is none hostile! Grunt! Activating stand-by mode. Awaiting orders. Gnnn-Grunt-Oiir!"}, {"text", "A battle tank made out of flesh and blood. The Rhino 3000's mission is to seek and destroy."}, {"special", "Fast movement speed."}}};

	// Standard action data
	internal static readonly int[] actionList = {31, 17, 40, 39, 16, 20, 36, 22};
	/// <summary>
	/// Index i matches actionList[i], actionUpgradeDataList[i] and the slot's "actionLevels"[i].
	/// Only entry 0 starts at level 1.
	/// </summary>
	internal static Dictionary<string, int>[] actionDataList = new Dictionary<string, int>[8]{new Dictionary<string, int>(){{"lv", 1}, {"dmg", 5}, {"hp", 0},{"refresh", 6}, {"upgradeCost", 4}}, // Coconut Boost
													 								  	  new Dictionary<string, int>(){{"lv", 0}, {"dmg", 4}, {"hp", 0},{"refresh", 40},{"upgradeCost", 6}}, // Coco-Equipment
													 								  	  new Dictionary<string, int>(){{"lv", 0}, {"dmg", 0}, {"hp", 0},{"refresh", 20},{"upgradeCost", 8}}, // Banana Magnet
													 								  	  new Dictionary<string, int>(){{"lv", 0}, {"dmg", 6}, {"hp", 40},{"refresh", 30},{"upgradeCost", 8}}, // Suspicious Brew
													 								  	  new Dictionary<string, int>(){{"lv", 0}, {"dmg", 6}, {"hp", 0}, {"refresh", 40},{"upgradeCost", 6}}, // Bamboo-Equipment
													 								  	  new Dictionary<string, int>(){{"lv", 0}, {"dmg", 12},{"hp", 0},{"refresh", 20},{"upgradeCost", 10}}, // Occupied beehive
													 								  	  new Dictionary<string, int>(){{"lv", 0}, {"dmg", 40},{"hp", 0},{"refresh", 30},{"upgradeCost", 12}}, // Mr. Beaver
													 								  	  new Dictionary<string, int>(){{"lv", 0}, {"dmg", 0}, {"hp", 0},{"refresh", 40},{"upgradeCost", 14}}}; // Fishy Leftovers
	internal static Dictionary<string, string>[] actionUpgradeDataList = {new Dictionary<string, string>(){{"title", "Coconut Boost"}, {"unlockTitle", "Oo-Aa-Aa! Coconut Boost!"}, {"unlockText", "This will be a great skill to use when the lumberjacks are coming! Oo-Aa-Aa!"}, {"text", "Throw your coconuts with an increased speed and damage boost. A secret art that is passed down through monkey generations."}},
																		  new Dictionary<string, string>(){{"title", "Head Cracking Coconuts"}, {"unlockTitle", "Oo-Aa-Aa! Coconuts!"}, {"unlockText", "Great! You found some more coconuts. Oo-Aa! Our Almost-Bright Ape's can pickup and use these. Drop the coconuts anywhere in front of them. Just make sure to have someone defending them first. Oo-Aa-Aa!"}, {"text", "Drop these on the ground in front of the Almost-Bright Ape's. They will pick them up and use them as a weapon. It will give them ranged attack and increased damage."}},
																		  new Dictionary<string, string>(){{"title", "Banana Magnet"}, {"unlockTitle", "Ooh! Instant Banana!"}, {"unlockText", "This is some kind of magnet that the humans use. Aa-Oo! We can modify it to attract bananas instead of metals. What? It is not strange at all, trust me, all monkeys know how to do that. oo-Aa-Aa!"}, {"text", "Instantly collect all available bananas! Some food will get lost in the process. Upgrade to increase the food amount collected."}},
																		  new Dictionary<string, string>(){{"title", "Suspicious Brew"}, {"unlockTitle", "Aa-ah! Smelly Beverage!"}, {"unlockText", "I have seen those foul lumberjacks drinking this. Oo-Aa! I tried it before and had some strange allergic reaction! Perhaps it will come handy now. I remember feeling strong and not caring much for pain after drinking it. Oo-Aa-Aa!"}, {"text", "This is not some average beverage. It is ehm... a very Suspicious Brew. Temporary increases health, damage and replaces your coconut throw with knock-back punches and kicks."}},
																		  new Dictionary<string, string>(){{"title", "Bamboo Sticks"}, {"unlockTitle", "Aa-Ee! Bamboo Sticks!"}, {"unlockText", "Poor bamboo, it has been cut down. Aa-Oo! Fortunately our Almost-Bright Ape's can pickup and use these. Drop the bamboo sticks anywhere in front of them. It will make their attacks more powerful. Oo-Aa-Aa!"}, {"text", "Drop these on the ground in front of the Almost-Bright Ape's. They will pick them up and use them as a weapon. It will give them knockback attack and increased damage."}},
																		  new Dictionary<string, string>(){{"title", "Occupied Beehive"}, {"unlockTitle", "Aa-Ooh! Bees! Bees!"}, {"unlockText", "Be careful! These bees can easily get agitated. Aa-Oo! I will talk to their queen and make sure they do not sting us by mistake. She told me we can throw her hive close to our enemies and her soldiers will sting them all. Oo-Aa-Aa!"}, {"text", "Disturbed bees will do anything to protect their home and impress their queen. They will sting multiple targets in a close area to where the beehive lands."}},
																		  new Dictionary<string, string>(){{"title", "Mr. Beaver"}, {"unlockTitle", "Oo-Aa-Aa! A Beaver!"}, {"unlockText", "What a cute beaver! Oo-Aa! Let's keep him safe. I will make sure he doesn't eat up our trees by mistake. But if we time it right, we can let him chew on a tree so it falls on top of the lumberjacks! Am I not clever? I think so! Oo-Aa-Aa!"}, {"text", "He is the real master of tree cutting. Sacrifice a tree that will fall the opposite direction and on top of the lumberjacks. Use with care! (Area of effect damage. Will not reduce leaf reward)."}},
																		  new Dictionary<string, string>(){{"title", "Fishy Leftovers"}, {"unlockTitle", "Eee! Dead Fish!"}, {"unlockText", "Poor little fishes! Aa-Oo! Even though they are dead they can still help us. There are huge sea birds around this area that love to eat fish. If we throw the fish close to some lumberjacks perhaps the bird will eat them as well. Brilliant! Oo-Aa-Aa!"}, {"text", "A sea birds favorite snack, including any lumberjack unlucky enough to stand in its way. Upgrade makes the fish more smelly and will therefor also increase the birds appetite and area of effect."}}};

	// Standard unlock data
	internal static readonly int[] unlockList = {55, 62, 14, 1, 2, 5, 3, 21, 23, 26, 25, 24, 63, 64, 65}; // Character unlock, Selection unlock, Koko, Ape, Gorilla, Koala, Tiger, Lion, Turtle, Rhino, Panda, Chameleon, ActionExtraSlot, UnitExtraSlot, SurvivalModeUnlock
	/// <summary>
	/// Parallel to unlockList. The first two entries (ids 55 and 62) have a near-unbounded max, and
	/// SThePP saves their current amount instead of the larger of stored and current.
	/// </summary>
	internal static Dictionary<string, int>[] unlockDataList = {new Dictionary<string, int>(){{"amount", 0}, {"max", 999999}, {"buy", 0}}, // Character unlock
																new Dictionary<string, int>(){{"amount", 0}, {"max", 999999}, {"buy", 0}}, // Selection unlock
																new Dictionary<string, int>(){{"amount", 0}, {"max", maxUnlockLevel}, {"buy", 0}}, // Koko
																new Dictionary<string, int>(){{"amount", 0}, {"max", maxUnlockLevel}, {"buy", 0}}, // Ape
																new Dictionary<string, int>(){{"amount", 0}, {"max", maxUnlockLevel}, {"buy", 0}}, // Gorilla
																new Dictionary<string, int>(){{"amount", 0}, {"max", maxUnlockLevel}, {"buy", 0}}, // Pig
																new Dictionary<string, int>(){{"amount", 0}, {"max", maxUnlockLevel}, {"buy", 0}}, // Tiger
																new Dictionary<string, int>(){{"amount", 0}, {"max", maxUnlockLevel}, {"buy", 0}}, // Lion
																new Dictionary<string, int>(){{"amount", 0}, {"max", maxUnlockLevel}, {"buy", 0}}, // Turtle
																new Dictionary<string, int>(){{"amount", 0}, {"max", maxUnlockLevel}, {"buy", 0}}, // Rhino
																new Dictionary<string, int>(){{"amount", 0}, {"max", maxUnlockLevel}, {"buy", 0}}, // Panda
																new Dictionary<string, int>(){{"amount", 0}, {"max", maxUnlockLevel}, {"buy", 0}}, // Chameleon
																new Dictionary<string, int>(){{"amount", 0}, {"max", 6}, {"buy", 0}}, // ActionExtraSlot
																new Dictionary<string, int>(){{"amount", 0}, {"max", 1}, {"buy", 0}}, // UnitExtraSlot
																new Dictionary<string, int>(){{"amount", 0}, {"max", 4}, {"buy", 0}}}; // SurvivalMode
	/// <summary>
	/// One flag per unitList entry, saved only on the map menu and only when higher than the stored
	/// value.
	/// </summary>
	internal static int[] unitPopup = new int[unitList.Length];

	// Standard special unlock data
	internal static readonly int[] specialUnlockList = {46, 47, 48};
	/// <summary>
	/// Parallel to specialUnlockList. Each "lv" is saved as the larger of the stored and current
	/// value.
	/// </summary>
	internal static Dictionary<string, int>[] specialUnlockDataList = {new Dictionary<string, int>(){{"lv", 0}},
																	   new Dictionary<string, int>(){{"lv", 0}}, 
																	   new Dictionary<string, int>(){{"lv", 0}}};
	internal static Dictionary<string, string>[] specialUnlockUpgradeDataList = {new Dictionary<string, string>(){{"title", "New animal slot!"}, {"unlockTitle", "Ooh! One more slot!"}, {"unlockText", "Great! We can now bring along more animal friends to help us in our battle. Oo-Aa! One more animal slot will help us greatly! Let's go! Oo-Aa-Aa!"}, {"text", "One additional animal slot. You can now bring more animals to help you defend the forest."}},
																				 new Dictionary<string, string>(){{"title", "New animal slot!"}, {"unlockTitle", "Aah! One more slot!"}, {"unlockText", "Super! One more slot! Oo-Aa! We can now bring along more animal friends to help us in our battle. Let's go! We don't have much further to go! Oo-Aa-Aa!"}, {"text", "One additional animal slot. You can now bring more animals to help you defend the forest."}},
																				 new Dictionary<string, string>(){{"title", "Survival mode unlocked!"}, {"unlockTitle", "Ooh! Did we just win?"}, {"unlockText", "You have done a great job! Oo-Aa! Together we really fought back against those foul lumberjacks! We have made the forest a more peaceful place. But I have a feeling that the lumberjacks soon will be back. We will have to survive as long as possible. Oo-Aa-Aa!"}, {"text", "Congratulations! You have completed the last level in the campaign and unlocked the Survival Mode! You can now compete with your human friends for the best time score!"}}};

	// Database info
	internal static int dbFDate = 0; // Date for when Facebook was last checked
	internal static int dbFUnlock = 0; // Unlock if the Facebook earned it
	internal static int dbTDate = 0; // Date for when Tweet was last checked
	internal static int dbTUnlock = 0; // Unlock if the Tweet earned it
	internal static int dbADate = 0; // Date for when the deer was checked
	internal static int sDate = 0; // Date for when the web server was checked. (used to keep track of day boundaries)
	internal static int sDateLastCheck = 0; // Date for when the last server check was done
	/// <summary>
	/// Holds the settings dictionary and the three slot dictionaries written to the file. LoadFile
	/// replaces the whole object with a fresh one filled from the file.
	/// </summary>
	internal VariablesforSaving variablesforSaving = new VariablesforSaving();
	/// <summary>
	/// The decoded PlayerPrefs table of the current slot, set by LThePP. SThePP reads it so that
	/// saved counters never drop below the values loaded earlier. ClearTheData empties it.
	/// </summary>
	private Hashtable dataTable = new Hashtable();
	/// <summary>
	/// Field initializers run when the component is created, before Awake and LoadData, so this
	/// captures the value in the static settings dictionary at that moment.
	/// </summary>
	internal int oldFacebookSetting = settings["facebook"];
	internal int oldGameCenterSetting = settings["gamecenter"];
	internal int oldGooglePlaySetting = settings["googlePlay"];

	/// <summary>
	/// One entry per level, 67 in all, each built by CreateLevelDataList. Index 0 is handled as the
	/// endless level by OwnSaveData.
	/// </summary>
	internal static Dictionary<string, int>[] levelDataList = new Dictionary<string, int>[67];
	/// <summary>
	/// One row per level, 67 rows. TreeSavedAmount uses only each row's length as the level's tree
	/// count.
	/// </summary>
	internal static readonly int[][] levelTreePos = {new int[]{7,14,21,28,35,42,49}, // L01
													 new int[]{7,14}, // L02
													 new int[]{11,18}, // L03
													 new int[]{7,14,21}, // L04
													 new int[]{9,18,25}, // L05
													 new int[]{9,16,26}, // L06
													 new int[]{7,16,23}, // L07
													 new int[]{9,18,27}, // L08
													 new int[]{7,14,23}, // L09
													 new int[]{7,14,21,30}, // L10
													 new int[]{10,17,28,35}, // L11
													 new int[]{9,18,27}, // L12
													 new int[]{7,16,23,30}, // L13
													 new int[]{10,20,27,34}, // L14
													 new int[]{9,18,27,36}, // L15
													 new int[]{10,18}, // L16
													 new int[]{10,18,25}, // L17
													 new int[]{9,18,25,32}, // L18
													 new int[]{8,16,24}, // L19
													 new int[]{9,16,26,33}, // L20
													 new int[]{8,16,26,36}, // L21
													 new int[]{7,14}, // L22
													 new int[]{7,14,23,30}, // L23
													 new int[]{7,18,25,35}, // L24
													 new int[]{10,18}, // L25
													 new int[]{7,14,24,34}, // L26
													 new int[]{9,18,25,32,39}, // L27
													 new int[]{9,18}, // L28
													 new int[]{7,16,23,32}, // L29
													 new int[]{8,16,26,33,42}, // L30
													 new int[]{9,18}, // L31
													 new int[]{9,16}, // L32
													 new int[]{7,14,25,32}, // L33
													 new int[]{8,15,22,31,38}, // L34
													 new int[]{11,20,27,37,44}, // L35
													 new int[]{7,17,24,34,41}, // L36
													 new int[]{9,16,23,30,39}, // L37
													 new int[]{7,14,25,36,42}, // L38
													 new int[]{8,16,24,30,38}, // L39
													 new int[]{9,15,26,32}, // L40
													 new int[]{11,17,28,34,40}, // L41
													 new int[]{9,16,23,30,39}, // L42
													 new int[]{8,16,23,33,39}, // L43
													 new int[]{7,17,24,34,41}, // L44
													 new int[]{7,14,23,30,37}, // L45
													 new int[]{7,14,21,27}, // L46
													 new int[]{7,17,24,35,42}, // L47
													 new int[]{9,16,23,30,39}, // L48
													 new int[]{7,14,25,36,43}, // L49
													 new int[]{8,16,26,33,42}, // L50
													 new int[]{9,15,24,30,39,45}, // L51
													 new int[]{7,14,24,31,38,47}, // L52
													 new int[]{7,14,24,31,38,47}, // L53
													 new int[]{9,18,25,32,39,48}, // L54
													 new int[]{7,14,24,33,42,49}, // L55
													 new int[]{9,16,25,32,41,48}, // L56
													 new int[]{11,22,33}, // L57
													 new int[]{9,16,23,31,38,47,54}, // L58
													 new int[]{7,14,21,30,37,44,51}, // L59
													 new int[]{9,16,25,32,41,48,56}, // L60
													 new int[]{7,14,23,32,41,48,57}, // L61
													 new int[]{9,16,25,32,39,50,57,64}, // L62
													 new int[]{8,16,26,36,43,51,61,68}, // L63
													 new int[]{9,17,26,34,43,50,58,67}, // L64
													 new int[]{8,16,25,35,42,50,57,67,74}, // L65
													 new int[]{9,16,25,32,39,50,57,66,75}, // L66
													 new int[]{7,14,24,32,39,46,56,63,72,79}}; // L67
	/// <summary>
	/// For each level index, a list of other level indices; several entries are empty.
	/// </summary>
	internal static readonly int[][] levelPaths = {new int[]{}, new int[]{2}, new int[]{3,6}, new int[]{4}, new int[]{3,5}, new int[]{4,7},
												   new int[]{2,8,7},
												   new int[]{5,6,12},
												   new int[]{6,9}, new int[]{8,10}, new int[]{9,11}, new int[]{10,13}, new int[]{7,13,14}, new int[]{11,12}, new int[]{15}, new int[]{16},	
												   new int[]{17}, new int[]{18}, new int[]{19,20}, new int[]{}, new int[]{21,22}, new int[]{20,23}, new int[]{20,25}, new int[]{21,24}, new int[]{23,25}, new int[]{22,24,26},
												   new int[]{27}, new int[]{28}, new int[]{29}, new int[]{30,32}, new int[]{31}, new int[]{32}, new int[]{33,42}, new int[]{32,34}, new int[]{33,35}, new int[]{34,36,39}, new int[]{35,37}, new int[]{36,38},
												   new int[]{37,40}, new int[]{35,40,41}, new int[]{38,39,44}, new int[]{39,43,47}, new int[]{43}, new int[]{41,42}, new int[]{40,45,46}, new int[]{}, new int[]{44,48}, new int[]{41,48,49}, new int[]{46,47,51}, new int[]{47,50,52}, new int[]{49,54}, new int[]{48,55,57}, new int[]{53,55},
												   new int[]{52,56}, new int[]{50,56}, new int[]{51,52}, new int[]{53,54}, new int[]{58}, new int[]{59}, new int[]{60}, new int[]{61}, new int[]{62}, new int[]{63}, new int[]{64}, 
												   new int[]{65}, new int[]{66}, new int[]{}};

	/// <summary>
	/// Unity calls this before Start, so the singleton check runs before any data is loaded.
	/// </summary>
	public void Awake ()
	{
		OwnAwake();
	}

	/// <summary>
	/// Keeps one DataManager alive across scenes.
	/// </summary>
	private void OwnAwake ()
	{
		if (instance == null){
			instance = this;
			// Without this the manager and its instance data would be lost on every scene change.
			DontDestroyOnLoad(gameObject);
		}
		else{
			// Reached when a scene that also contains this component is loaded again while the
			// first instance lives on.
			Destroy(gameObject);
		}
	}

	// Manager initialization
	public void Start () 
	{
		OwnStart();
	}
	
	// Manager actions after initialization
	private void OwnStart ()
	{
		// default(languages) is the enum's zero value, so a language at that value never reaches
		// TextManager from here.
		if (language != default(languages)){
			// Set static reference to text manager which contain all languages texts
			TextManager.SetLanguage(language);
		}
		
		// Secure the player pref entries with password
		SetSecurePassword(passwordKey);

		// Create level data list
		CreateLevelDataList();

		// Load the player data
		LoadData();
		
		// Start tracking analytics events with a small delay
		StartCoroutine(TrackerEvents());
	}

	/// <summary>
	/// Only acts on the legacy key, handing the load over to GameManager.instance.LoadAll. Any
	/// other key does nothing.
	/// </summary>
	private void SetSecurePassword(string key)
	{
		if (key == "PASSWORD_KEY_PLACEHOLDER"){
			// Legacy save version, load but still need to convert
			GameManager.instance.LoadAll();
		}
	}

	/// <summary>
	/// Only used by MapTitle, which takes it away from 10000.
	/// </summary>
	private static int MapSize()
	{
		return 9764;
	}

	/// <summary>
	/// Runs once, one second after Start, as a coroutine.
	/// </summary>
	private IEnumerator TrackerEvents()
	{
		yield return new WaitForSeconds(1);
		
	    // The genuine check is only trusted where Unity reports it as available. Elsewhere nothing
	    // is tracked.
	    if (Application.genuineCheckAvailable && !Application.genuine) {
			// Tracks down if the game has been cracked (modified)
			TrackManager.Track(trackEventNames.cracked);
	    }
		// When the player has turned analytics off, the tracker's game object is destroyed. Both
		// null checks guard a tracker that was never created or is already gone.
		if (settings["analytics"] == 0){
			// Analytics tracking check (user can turn this off). Delete the gameobject if this is false.
			if (GA_SystemTracker.GA_SYSTEMTRACKER != null && GA_SystemTracker.GA_SYSTEMTRACKER.gameObject != null){
				Destroy(GA_SystemTracker.GA_SYSTEMTRACKER.gameObject);
			}
		}
	}

	/// <summary>
	/// Builds a fresh dictionary for each level with zero counters and -1 for "unlockKind" and
	/// "unlockType" (no reward). Listed indices then get a reward. Each test compares against a
	/// distinct index, so the mix of if and else-if chains gives the same result as separate ifs.
	/// </summary>
	private void CreateLevelDataList()
	{
		for (int i=0; i<levelDataList.Length; i++){
			Dictionary<string, int> tmpData = new Dictionary<string, int>();
			tmpData = new Dictionary<string, int>(){ {"status", 0},
													 {"percent", 0}, // Percent gotten, 0-100
													 {"unlockKind", -1},
													 {"unlockType", -1},
													 {"victory", 0}, // Amount of victories for level
													 {"defeat", 0}, // Amount of defeats for level
													 {"killed", 0}, // Amount of enemies killed
													 {"leaf", 0}, // Amount of leafs from completing level
													 {"bonus", 0}}; // Amount of bonus leafs
			if (i == 1){
				// Rewards pair a kind with an id. Kind 0 is used with ids from unitList, kind 8
				// with ids from actionList and kind 12 with ids from inventoryList.
				tmpData["unlockKind"] = 0;
				tmpData["unlockType"] = 14;
			}
			else if (i == 3){
				tmpData["unlockKind"] = 0;
				tmpData["unlockType"] = 1;
			}
			if (i == 5){
				tmpData["unlockKind"] = 12;
				tmpData["unlockType"] = 50;
			}
			if (i == 6){
				tmpData["unlockKind"] = 8;
				tmpData["unlockType"] = 40;
			}
			else if (i == 9){
				tmpData["unlockKind"] = 0;
				tmpData["unlockType"] = 2;
			}
			else if (i == 11){
				tmpData["unlockKind"] = 12;
				tmpData["unlockType"] = 51;
			}
			else if (i == 12){
				tmpData["unlockKind"] = 8;
				tmpData["unlockType"] = 17;
			}
			if (i == 16){
				tmpData["unlockKind"] = 0;
				tmpData["unlockType"] = 5;
			}
			if (i == 19){
				tmpData["unlockKind"] = 0;
				tmpData["unlockType"] = 3;
			}
			else if (i == 20){
				tmpData["unlockKind"] = 12;
				tmpData["unlockType"] = 54;
			}
			else if (i == 21){
				tmpData["unlockKind"] = 8;
				tmpData["unlockType"] = 39;
			}
			else if (i == 24){
				tmpData["unlockKind"] = 8;
				tmpData["unlockType"] = 16;
			}
			else if (i == 27){
				tmpData["unlockKind"] = 0;
				tmpData["unlockType"] = 21;
			}
			if (i == 29){
				tmpData["unlockKind"] = 12;
				tmpData["unlockType"] = 53;
			}
			else if (i == 31){
				tmpData["unlockKind"] = 0;
				tmpData["unlockType"] = 23;
			}
			if (i == 33){
				tmpData["unlockKind"] = 12;
				tmpData["unlockType"] = 67;
			}
			else if (i == 36){
				tmpData["unlockKind"] = 0;
				tmpData["unlockType"] = 26;
			}
			else if (i == 40){
				tmpData["unlockKind"] = 8;
				tmpData["unlockType"] = 36;
			}
			else if (i == 42){
				tmpData["unlockKind"] = 8;
				tmpData["unlockType"] = 20;
			}
			else if (i == 45){
				tmpData["unlockKind"] = 0;
				tmpData["unlockType"] = 24;
			}
			if (i == 50){
				tmpData["unlockKind"] = 0;
				tmpData["unlockType"] = 25;
			}
			else if (i == 56){
				tmpData["unlockKind"] = 8;
				tmpData["unlockType"] = 22;
			}
			// Marks levels as already passed up to fakeLevel. The default of -1 leaves every level
			// at status 0.
			if (i <= fakeLevel){
				tmpData["status"] = 1;
			}
			// The array slot is always overwritten, so calling this again discards any loaded
			// level progress.
			levelDataList[i] = tmpData; // set data for level in data list
		}
	}

	/// <summary>
	/// Rebuilds the drop chance pairs from scratch each time, then raises the banana box pair for
	/// campaign levels above 2 that have not been passed yet. A table at status 0 is one the player
	/// has never beaten. GameManager.level must be a valid index into levelDataList.
	/// </summary>
	internal static void ResetDropChance()
	{
		dropDataList = new int[][]{new int[]{40,40}, // Banana
								   new int[]{20,20}, // Shield
								   new int[]{40,40}, // BananaBox
								   new int[]{15,15}, // SongSheet
								   new int[]{0,0}}; // GoldenStatue
		// Example: an unbeaten level 15 sets the banana box pair to 55/55. Level 2 or below, or
		// any level with a nonzero status, keeps 40/40.
		if (GameManager.level > 2 && levelDataList[GameManager.level]["status"] == 0){
			if (GameManager.level < 10){
				dropDataList[2][0] = 60;
				dropDataList[2][1] = 60;
			}
			else if (GameManager.level < 20){
				dropDataList[2][0] = 55;
				dropDataList[2][1] = 55;
			}
			else if (GameManager.level < 30){
				dropDataList[2][0] = 50;
				dropDataList[2][1] = 50;
			}
			else{
				dropDataList[2][0] = 40;
				dropDataList[2][1] = 40;
			}
		}
		// Restarts the endless table from the base rows on every reset.
		endlessDropDataListCurrent = endlessDropDataListBase;
	}

	internal void DBCheck()
	{
		if (dbFDate > 0 && GameManager.getTime() > dbFDate + 86400){ // One day
		}
	}

	/// <summary>
	/// Cost is base × round(level² × 0.5), clamped between the base and 10000. Mathf.RoundToInt
	/// rounds halves to even. Example for unit id 1 (base 8): level 2 gives 2 → 16, level 3 gives
	/// 4.5 → 4 → 32, level 4 gives 8 → 64. Level 1 gives 0, so the clamp lifts it to the base.
	/// </summary>
	internal static int GetUpgradeCost(int objectKind, int objectType, int level)
	{
		int cost = 0;
		int index = 0;
		// Any objectKind other than unit is looked up in actionList.
		if (objectKind == (int)objectKinds.unit){
			index = GameManager.IndexOfInt(DataManager.unitList, objectType);
			if (unitDataList.Length > index && unitDataList[index] != null){
				// Level 1 is free for the first two units in unitList.
				if (level == 1 && (index == 0 || index == 1)){
					cost = 0;
				}
				else{
					cost = Mathf.Clamp((unitDataList[index]["upgradeCost"] * Mathf.RoundToInt(level * level * 0.5f)), unitDataList[index]["upgradeCost"], 10000);
				}
			}
		}
		else{
			index = GameManager.IndexOfInt(DataManager.actionList, objectType);
			if (actionDataList.Length > index && actionDataList[index] != null){
				// Level 1 of the first action is free as well.
				if (level == 1 && index == 0){ // Coconut
					cost = 0;
				}
				else{
					cost = Mathf.Clamp((actionDataList[index]["upgradeCost"] * Mathf.RoundToInt(level * level * 0.5f)), actionDataList[index]["upgradeCost"], 10000);
				}
			}
		}
		return cost;
	}

	/// <summary>
	/// Counts trees saved in a slot for slot numbers 1 to 3; any other number returns 0. For each
	/// level with a nonzero status and percent, it adds round(tree count × percent / 100). Example:
	/// 3 trees at 50% gives 1.5, which rounds to even, so 2.
	/// </summary>
	internal int TreeSavedAmount(int slot)
	{
		Dictionary<string, List<int>> tmpSaveSlot = null;
		switch(slot){
			case 1:
				tmpSaveSlot = variablesforSaving.saveSlot1;
				break;
			case 2:
				tmpSaveSlot = variablesforSaving.saveSlot2;
				break;
			case 3:
				tmpSaveSlot = variablesforSaving.saveSlot3;
				break;
			default:
				break;
		}
		int tmpTreeAmount = 0;
		if (tmpSaveSlot != null){
			// An inactive slot (never opened from the main menu) counts as zero trees.
			if (tmpSaveSlot["active"][0] == 1 && tmpSaveSlot["levelStatus"] != null){
					for (int i=0; i<tmpSaveSlot["levelStatus"].Count; i++){
						if (tmpSaveSlot["levelStatus"][i] > 0 && tmpSaveSlot["levelPercent"][i] > 0){// Only Victory
							tmpTreeAmount += Mathf.RoundToInt(levelTreePos[i].Length * (tmpSaveSlot["levelPercent"][i] * 0.01f));
						}
					}
			}
		}
		return tmpTreeAmount;
	}

	/// <summary>
	/// 20 leaves per reset, capped at 200. Example: 3 resets cost 60, 12 resets cost 200, and a
	/// negative count costs 0.
	/// </summary>
	internal int UpgradeResetLeafCost(int resetAmount)
	{
		return Mathf.Clamp(resetAmount * 20, 0, 200);
	}

	/// <summary>
	/// Follows the same per-level leaf rule as GetTheLoadedData but reads a slot's saved lists
	/// directly, so it can show totals for slots that are not loaded. Returns 0 for slot numbers
	/// outside 1 to 3.
	/// </summary>
	internal int LeafSavedAmount(int slot)
	{
		Dictionary<string, List<int>> tmpSaveSlot = null;
		switch(slot){
			case 1:
				tmpSaveSlot = variablesforSaving.saveSlot1;
				break;
			case 2:
				tmpSaveSlot = variablesforSaving.saveSlot2;
				break;
			case 3:
				tmpSaveSlot = variablesforSaving.saveSlot3;
				break;
			default:
				break;
		}
		int tmpLeafAmount = 0;
		if (tmpSaveSlot != null){
			if (tmpSaveSlot["active"][0] == 1 && tmpSaveSlot["levelStatus"] != null){
					for (int i=0; i<tmpSaveSlot["levelStatus"].Count; i++){
						if (tmpSaveSlot["levelStatus"][i] > 0){// Victory
							// Example: levelAcorn 150 at 80% with bonus 10 gives 120 + 10 = 130.
							tmpLeafAmount += Mathf.RoundToInt(Mathf.Clamp(tmpSaveSlot["levelAcorn"][i], 0, 999999999) * Mathf.Clamp(tmpSaveSlot["levelPercent"][i], 0, 100) * 0.01f) + tmpSaveSlot["levelBonus"][i];  // bonus is for victory based on time used
						}
						else if (tmpSaveSlot["levelDefeat"][i] > 0){ // Defeat
							// A level that was lost but never won still contributes its bonus
							// leaves.
							tmpLeafAmount += tmpSaveSlot["levelBonus"][i];
						}
					}
			}
		}
		// An inactive slot still adds its collected leaves, since this line runs outside the
		// active check.
		int tmpCollected = tmpSaveSlot != null ? tmpSaveSlot["acornCollected"][0] : 0;
		return Mathf.Clamp(tmpLeafAmount + tmpCollected, 0, 999999999);
	}

	/// <summary>
	/// Writes only the file; the PlayerPrefs entries are left unchanged.
	/// </summary>
	internal void SaveSettings()
	{
		variablesforSaving.settings = settings;
		SaveFile();
	}

	internal void UpdateLeafAmount()
	{
		OwnUpdateLeafAmount();
	}

	/// <summary>
	/// Recomputes the spendable leaves from the totals rather than adjusting them. The GUI turns
	/// green when the value rose and red otherwise, including when it is unchanged.
	/// GuiManager.instance must exist, since it is used without a null check.
	/// </summary>
	private void OwnUpdateLeafAmount()
	{
		int tempLeaf = leafAmount;
		leafAmount = Mathf.Clamp((leafAmountTotal + leafAmountAchieved) - leafAmountSpent, 0, 999999999);
		if (leafAmount > tempLeaf){
			GuiManager.instance.UpdateLeafFields(GuiManager.colorGreen); // Green
		}
		else{
			GuiManager.instance.UpdateLeafFields(GuiManager.colorRed); // Red
		}
		// Runs after every recompute, so leaf achievements are rechecked even when nothing
		// changed.
		AchievementManager.CheckAStatus((int)achievementCat.leaf);
	}

	internal void UpdateAcornAmount()
	{
		OwnUpdateAcornAmount();
	}

	/// <summary>
	/// Same recompute pattern as the leaf update. The GUI colour is only refreshed on the map menu,
	/// while the achievement check runs in every scene.
	/// </summary>
	private void OwnUpdateAcornAmount()
	{
		int tempAcorn = acornAmount;
		acornAmount = (acornAC + acornAB + acornAchieved) - acornAS;
		if (GameManager.instance.gameScene == gameScenes.mapMenu){
			if (acornAmount > tempAcorn){
				GuiManager.instance.UpdateAcornFields(GuiManager.colorGreen); // Green
			}
			else{
				GuiManager.instance.UpdateAcornFields(GuiManager.colorRed); // Red
			}
		}
		AchievementManager.CheckAStatus((int)achievementCat.consume);
	}

	// Save and load data functions

	internal void SaveData()
	{
		OwnSaveData();
	}

	/// <summary>
	/// Writes the static state into the current slot's dictionary, section by section, depending on
	/// the current scene. Most counters are written only when larger than the stored value, so a
	/// save never lowers them. Afterwards the whole file and the slot's PlayerPrefs entry are
	/// written.
	/// </summary>
	private void OwnSaveData()
	{
		variablesforSaving.settings = settings;

		// Slot numbers outside 1 to 3 skip all slot writes, but the settings copied above still
		// reach the file.
		if (saveSlot > 0 && saveSlot < 4){
			Dictionary<string, List<int>> tmpSaveSlot = null;
			switch(saveSlot){
				case 1:
					tmpSaveSlot = variablesforSaving.saveSlot1;
					break;
				case 2:
					tmpSaveSlot = variablesforSaving.saveSlot2;
					break;
				case 3:
					tmpSaveSlot = variablesforSaving.saveSlot3;
					break;
				default:
					break;
			}
			// Save level status
			if (GameManager.instance.gameScene == gameScenes.mainMenu){ // Only on main menu
				// A slot only becomes active here. TreeSavedAmount and LeafSavedAmount ignore
				// inactive slots.
				tmpSaveSlot["active"][0] = 1; // Saveslot is now active
			}

			// Save player data
			if (GameManager.instance.gameScene != gameScenes.mainMenu){ // Do not save if returning to main menu
				for (int i=0; i<tooltipStatus.Length; i++){
					if (tooltipStatus[i] > tmpSaveSlot["tooltipStatus"][i]){
						tmpSaveSlot["tooltipStatus"][i] = tooltipStatus[i];
					}
				}
				for (int i=0; i<inventoryTooltip.Length; i++){
					if (inventoryTooltip[i] > tmpSaveSlot["inventoryTooltip"][i]){
						tmpSaveSlot["inventoryTooltip"][i] = inventoryTooltip[i];
					}
				}
				tmpSaveSlot["tutorial"][0] = tutorialLevel;
				tmpSaveSlot["mapTutorial"][0] = mapTutorial;
			}

			// Save player data
			if (GameManager.instance.gameScene == gameScenes.mapMenu){ // Save animal unlock popup only at the map menu
				for (int i=0; i<unitPopup.Length; i++){
					if (unitPopup[i] > tmpSaveSlot["unitPopup"][i]){
						tmpSaveSlot["unitPopup"][i] = unitPopup[i];
					}
				}
			}

			// Save player data
			if (GameManager.instance.gameScene == gameScenes.mapMenu || GameManager.instance.gameScene == gameScenes.level){
				// Only levels above 0 are written, so a loaded table at level 0 can never clear a
				// saved upgrade.
				for (int i=0; i<unitDataList.Length; i++){
					if (unitDataList[i]["lv"] > 0){
						tmpSaveSlot["unitLevels"][i] = unitDataList[i]["lv"];
					}
				}
				for (int i=0; i<actionDataList.Length; i++){
					if (actionDataList[i]["lv"] > 0){
						tmpSaveSlot["actionLevels"][i] = actionDataList[i]["lv"];
					}
				}
				for (int i=0; i<specialUnlockDataList.Length; i++){
					if (specialUnlockDataList[i]["lv"] > tmpSaveSlot["specialUnlockLevels"][i]){
						tmpSaveSlot["specialUnlockLevels"][i] = specialUnlockDataList[i]["lv"];
					}
				}
			}

			// Save player data
			if (GameManager.instance.gameScene == gameScenes.mapMenu){
				tmpSaveSlot["dbFd"][0] = dbFDate;
				tmpSaveSlot["dbFu"][0] = dbFUnlock;
				tmpSaveSlot["dbTd"][0] = dbTDate;
				tmpSaveSlot["dbTu"][0] = dbTUnlock;
			}
			
			// Save player data
			if (GameManager.instance.gameScene == gameScenes.selectMenu){ // Only on unit select
				for (int i=0; i<tmpSaveSlot["selectedUnits"].Count; i++){
					tmpSaveSlot["selectedUnits"][i] = 0;
				}
				for (int i=0; i<tmpSaveSlot["selectedActions"].Count; i++){
					tmpSaveSlot["selectedActions"][i] = 0;
				}
				// Save the latest story data used
				List<int> tmpSelectedInts = new List<int>();
				for (int i=0; i<selectedUnits.Length; i++){
					if (selectedUnits[i] > 0 && !tmpSelectedInts.Contains(selectedUnits[i])
					 && unitDataList[GameManager.IndexOfInt(unitList, selectedUnits[i])]["lv"] > 0){ // no dub, owned
						tmpSelectedInts.Add(selectedUnits[i]);
					}
				}
				for (int i=0; i<tmpSelectedInts.Count; i++){
					tmpSaveSlot["selectedUnits"][i] = tmpSelectedInts[i];
				}
				tmpSelectedInts.Clear();
				for (int i=0; i<selectedActions.Length; i++){
					if (selectedActions[i] > 0 && !tmpSelectedInts.Contains(selectedActions[i])
					 && actionDataList[GameManager.IndexOfInt(actionList, selectedActions[i])]["lv"] > 0){ // no dub, owned
						tmpSelectedInts.Add(selectedActions[i]);
					}
				}
				for (int i=0; i<tmpSelectedInts.Count; i++){
					tmpSaveSlot["selectedActions"][i] = tmpSelectedInts[i];
				}
			}

			// Save player data
			if (GameManager.instance.gameScene == gameScenes.level){ // Save level status
				// Save player data
				for (int i=0; i<amountAchievement["leaf"].Length; i++){
					tmpSaveSlot["acornAchievement"][i] = amountAchievement["leaf"][i];
				}
				for (int i=0; i<amountAchievement["tree"].Length; i++){
					tmpSaveSlot["treeAchievement"][i] = amountAchievement["tree"][i];
				}
				for (int i=0; i<amountAchievement["jack"].Length; i++){
					tmpSaveSlot["jackAchievement"][i] = amountAchievement["jack"][i];
				}
				for (int i=0; i<amountAchievement["time"].Length; i++){
					tmpSaveSlot["timeAchievement"][i] = amountAchievement["time"][i];
				}

				// Save player data
				if (enemiesKilled > tmpSaveSlot["enemiesKilled"][0]){
					tmpSaveSlot["enemiesKilled"][0] = enemiesKilled;
				}
				if (levelDataList[GameManager.level]["killed"] > tmpSaveSlot["levelKilled"][GameManager.level]){
					tmpSaveSlot["levelKilled"][GameManager.level] = levelDataList[GameManager.level]["killed"];
				}
				
				// Save player data
				if (GameManager.level != 0){ // Has to win in level other than endless to save leafs and bonus
					// A won level updates status, percent, victories and leaf reward with the
					// keep-larger rule. A lost level only updates its defeat count.
					if(GameManager.instance.victory){
						if (levelDataList[GameManager.level]["status"] > tmpSaveSlot["levelStatus"][GameManager.level]){
							tmpSaveSlot["levelStatus"][GameManager.level] = levelDataList[GameManager.level]["status"];
						}
						if (levelDataList[GameManager.level]["percent"] > tmpSaveSlot["levelPercent"][GameManager.level]){
							tmpSaveSlot["levelPercent"][GameManager.level] = levelDataList[GameManager.level]["percent"];
						}
						if (levelDataList[GameManager.level]["victory"] > tmpSaveSlot["levelVictory"][GameManager.level]){
							tmpSaveSlot["levelVictory"][GameManager.level] = levelDataList[GameManager.level]["victory"];
						}
						if (levelDataList[GameManager.level]["leaf"] > tmpSaveSlot["levelAcorn"][GameManager.level]){
							tmpSaveSlot["levelAcorn"][GameManager.level] = levelDataList[GameManager.level]["leaf"];
						}
					}
					else{ // Save player data
						if (levelDataList[GameManager.level]["defeat"] > tmpSaveSlot["levelDefeat"][GameManager.level]){
							tmpSaveSlot["levelDefeat"][GameManager.level] = levelDataList[GameManager.level]["defeat"];
						}
					}
					// Bonus leaves are kept for both wins and defeats, matching the rule in
					// LeafSavedAmount.
					if (levelDataList[GameManager.level]["bonus"] > tmpSaveSlot["levelBonus"][GameManager.level]){ // bonus leafs for completing level
						tmpSaveSlot["levelBonus"][GameManager.level] = levelDataList[GameManager.level]["bonus"];
					}
				}
				else{ // Endless
					// Save player data
					if (levelDataList[GameManager.level]["status"] > tmpSaveSlot["levelStatus"][GameManager.level]){
						tmpSaveSlot["levelStatus"][GameManager.level] = levelDataList[GameManager.level]["status"];
					}
					if (levelDataList[GameManager.level]["percent"] > tmpSaveSlot["levelPercent"][GameManager.level]){
						tmpSaveSlot["levelPercent"][GameManager.level] = levelDataList[GameManager.level]["percent"];
					}
					if (levelDataList[GameManager.level]["leaf"] > tmpSaveSlot["levelAcorn"][GameManager.level]){
						tmpSaveSlot["levelAcorn"][GameManager.level] = levelDataList[GameManager.level]["leaf"];
					}
					// The endless time score is only raised, never lowered.
					if (endlessTimeScore > tmpSaveSlot["endlessScore"][0]){ // SAVE ONLY IF NEW SCORE WAS HIGHER THAN WHAT IS ON THE SAVE FILE
						tmpSaveSlot["endlessScore"][0] = endlessTimeScore;
					}
					if (levelDataList[GameManager.level]["defeat"] > tmpSaveSlot["levelDefeat"][GameManager.level]){
						tmpSaveSlot["levelDefeat"][GameManager.level] = levelDataList[GameManager.level]["defeat"];
					}
				}
			}
		}

		// Both stores are written on every call, even when no slot is selected. SPP then does
		// nothing on its own.
		SaveFile();
		
		// Also Save PlayerPref version
		SPP();
	}

	internal void SPP()
	{
		SThePP();
	}

	/// <summary>
	/// Only runs on the map, level and select scenes for slots 1 to 3. It builds a table of string
	/// values and, for each counter, keeps the larger of the current static and the value in
	/// dataTable, raising the static when needed. The table is then turned to JSON, encrypted with
	/// a fresh 16-character key from SetK and stored under PrefSlot(saveSlot).
	/// </summary>
	private void SThePP()
	{
		if (saveSlot > 0 && saveSlot < 4){
			if (GameManager.instance.gameScene == gameScenes.mapMenu || GameManager.instance.gameScene == gameScenes.level || GameManager.instance.gameScene == gameScenes.selectMenu){ // Only on these screen, only slots 1-3
				bool save = false;
				Hashtable tmpTable = new Hashtable();

				// Save player data
				int tempInt = 0;
				// Example: the stored "dailyIndex" is "5" and the current index is 3. The static
				// is raised to 5 and "5" is saved. A stored negative value counts as 0.
				if (dataTable != null && dataTable.ContainsKey("dailyIndex")){
					tempInt = Convert.ToInt32(dataTable["dailyIndex"]);tempInt = tempInt > 0 ? tempInt : 0;
				}
				if (dailyAwardIndex < tempInt){
					dailyAwardIndex = tempInt;
				}
				tmpTable.Add("dailyIndex", dailyAwardIndex.ToString());
				// Ahievement amount data
				ArrayList tmpAchievement = new ArrayList();
				// Achievement, inventory and unlock "buy" values are saved as they are now,
				// without comparison against stored values.
				for (int i=0; i<AchievementManager.achievementStatus.Length; i++){
					tmpAchievement.Add(AchievementManager.achievementStatus[i].ToString());
				}
				if (tmpAchievement != null && tmpAchievement.Count > 0){
					tmpTable.Add("aStatus", tmpAchievement);
				}
				// Save inventory data
				ArrayList tmpInventory = new ArrayList();
				for (int i=0; i<inventoryData.Length; i++){
					tmpInventory.Add(inventoryData[i]["amount"].ToString());
				}
				if (tmpInventory != null && tmpInventory.Count > 0){
					tmpTable.Add("inv", tmpInventory);
				}
				ArrayList tmpInventoryBuy = new ArrayList();
				for (int i=0; i<inventoryData.Length; i++){
					tmpInventoryBuy.Add(inventoryData[i]["buy"].ToString());
				}
				if (tmpInventoryBuy != null && tmpInventoryBuy.Count > 0){
					tmpTable.Add("invBuy", tmpInventoryBuy);
				}
				// Save player data
				tempInt = 0;
				if (dataTable != null && dataTable.ContainsKey("ac")){
					tempInt = Convert.ToInt32(dataTable["ac"]);tempInt = tempInt > 0 ? tempInt : 0;
				}
				if (acornAC < tempInt){
					acornAC = tempInt;
				}
				tmpTable.Add("ac", acornAC.ToString());
				tempInt = 0;
				if (dataTable != null && dataTable.ContainsKey("ab")){
					tempInt = Convert.ToInt32(dataTable["ab"]);tempInt = tempInt > 0 ? tempInt : 0;
				}
				if (acornAB < tempInt){
					acornAB = tempInt;
				}
				tmpTable.Add("ab", acornAB.ToString());
				tempInt = 0;
				if (dataTable != null && dataTable.ContainsKey("as")){
					tempInt = Convert.ToInt32(dataTable["as"]);tempInt = tempInt > 0 ? tempInt : 0;
				}
				if (acornAS < tempInt){
					acornAS = tempInt;
				}
				tmpTable.Add("as", acornAS.ToString());
				tempInt = 0;
				if (dataTable != null && dataTable.ContainsKey("aAchieved")){
					tempInt = Convert.ToInt32(dataTable["aAchieved"]);tempInt = tempInt > 0 ? tempInt : 0;
				}
				if (acornAchieved < tempInt){
					acornAchieved = tempInt;
				}
				tmpTable.Add("aAchieved", acornAchieved.ToString());
				tempInt = 0;
				if (dataTable != null && dataTable.ContainsKey("leafAchieved")){
					tempInt = Convert.ToInt32(dataTable["leafAchieved"]);tempInt = tempInt > 0 ? tempInt : 0;
				}
				// Save player data
				if (leafAmountAchieved < tempInt){
					leafAmountAchieved = tempInt;
				}
				tmpTable.Add("leafAchieved", leafAmountAchieved.ToString());
				// Save up purchases
				ArrayList unlockATemp = new ArrayList();
				if (dataTable != null && dataTable.ContainsKey("unlockA")){
					unlockATemp = (ArrayList)dataTable["unlockA"];
				}
				ArrayList tmpUnlocksA = new ArrayList();
				int tempInt2 = 0;
				// For the first two unlock entries (ids 55 and 62), and for indices missing from
				// the stored list, the current amount is saved. Other entries save the larger of
				// the stored and current amount. Example: stored "3" with a current 1 saves "3".
				for (int i=0; i<unlockDataList.Length; i++){
					if (i != GameManager.IndexOfInt(unlockList, 55) && 
						i != GameManager.IndexOfInt(unlockList, 62) && unlockATemp.Count > i){
						if (unlockATemp[i] != null){
							tempInt2 = Convert.ToInt32(unlockATemp[i]);
							if (tempInt2 > unlockDataList[i]["amount"]){
								tmpUnlocksA.Add(unlockATemp[i].ToString());
							}
							else{
								tmpUnlocksA.Add(unlockDataList[i]["amount"].ToString());
							}
						}
						else{
							tmpUnlocksA.Add(unlockDataList[i]["amount"].ToString());
						}
					}
					else{
						tmpUnlocksA.Add(unlockDataList[i]["amount"].ToString());
					}
				}
				if (tmpUnlocksA != null && tmpUnlocksA.Count > 0){
					tmpTable.Add("unlockA", tmpUnlocksA);
				}
				// Save up purchases
				ArrayList tmpUnlocksB = new ArrayList();
				for (int i=0; i<unlockDataList.Length; i++){
					tmpUnlocksB.Add(unlockDataList[i]["buy"].ToString());
				}
				if (tmpUnlocksB != null && tmpUnlocksB.Count > 0){
					tmpTable.Add("unlockBuy", tmpUnlocksB);
				}
				// Save version
				ArrayList tmpVersion = new ArrayList();
				if (DataManager.versionList != null && DataManager.versionList.Length > 0){
					for (int i=0; i<DataManager.versionList.Length; i++){
						tmpVersion.Add(DataManager.versionList[i].ToString());
					}
				}
				if (tmpVersion != null && tmpVersion.Count > 0){
					tmpTable.Add("version", tmpVersion);
				}
				// Save date
				tempInt = 0;
				if (dataTable != null && dataTable.ContainsKey("dbADate")){ // Save highest value
					tempInt = Convert.ToInt32(dataTable["dbADate"]);tempInt = tempInt > 0 ? tempInt : 0;
				}
				// Mathf.Clamp with the stored value as the lower bound means the larger of the two
				// dates is saved. Example: current 100 and stored 250 saves 250.
				tmpTable.Add("dbADate", ((int)Mathf.Clamp(dbADate, tempInt, 99999999999)).ToString()); // Save highest value
				if (tmpTable != null && tmpTable.Count > 0){ // Set up to be saved
					string tmpString = null;
					tmpString = HashtableToJson(tmpTable);
					// A length above 2 rejects an empty JSON object, which is "{}".
					if (tmpString != null && tmpString.Length > 2){ // Set up to be saved
						// A new key is generated and written on every save, so the data entry and
						// its key entry must always be written as a pair.
						string k = SetK(saveSlot);
						// SetK returns an empty string on failure, which this length check
						// rejects.
						if (k != null && k.Length == 16){ // Set up to be saved
							tmpString = SManager.Enc(tmpString, k);
							if (tmpString != null && tmpString.Length > 0){ // Set up to be saved
								// Save player data
								PlayerPrefs.SetString(PrefSlot(saveSlot), tmpString);
								save = true;
							}
						}
					}
				}
				// The shared fourth entry (savedP values, currency and invVersion) is only written
				// from the map menu, again with a freshly generated key.
				if (GameManager.instance.gameScene == gameScenes.mapMenu){ // Save every PlayerPref here to avoid losing it in mission level.
					Hashtable tmpTable2 = new Hashtable();
					// Save savedP
					ArrayList tmpSaveSlot = new ArrayList();
					if (SManager.savedP != null && SManager.savedP.Length > 0){
						for (int i=0; i<SManager.savedP.Length; i++){
							tmpSaveSlot.Add(SManager.savedP[i].ToString());
						}
					}
					if (tmpSaveSlot != null && tmpSaveSlot.Count > 0){
						tmpTable2.Add("savedP", tmpSaveSlot);
					}
					// Save currency
					if (SManager.savedCurrency != null && SManager.savedCurrency.Length > 0){
						tmpTable2.Add("currency", SManager.savedCurrency);
					}
					// Save inv code version
					if (invVersion > 0){ // Save as int, on PlayerPrefs
						tmpTable2.Add("invVersion", invVersion.ToString());
					}
					if (tmpTable2 != null && tmpTable2.Count > 0){ // Set up to be saved
						string tmpString2 = null;
						tmpString2 = HashtableToJson(tmpTable2);
						if (tmpString2 != null && tmpString2.Length > 2){ // Set up to be saved
							string k2 = SetK(4);
							if (k2 != null && k2.Length == 16){ // Set up to be saved
								tmpString2 = SManager.Enc(tmpString2, k2);
								if (tmpString2 != null && tmpString2.Length > 0){ // Set up to be saved
									// Save player data
									PlayerPrefs.SetString(PrefSlot(4), tmpString2);
									save = true;
								}
							}
						}
					}
				}
				// PlayerPrefs.Save runs only if at least one entry was written.
				if (save){
					PlayerPrefs.Save();
				}
			}
		}
	}

	/// <summary>
	/// Returns null instead of throwing when encoding fails; every caller checks for null.
	/// </summary>
	internal static string HashtableToJson(Hashtable table)
	{
		try{
			return GA_MiniJSON.JsonEncode(table);
		}catch(Exception){
		}
		return null;
	}

	/// <summary>
	/// Returns null when decoding throws, and also when the top-level JSON value is not an object,
	/// since the failed cast is caught too.
	/// </summary>
	internal static Hashtable JsonToHashtable(string jsonString)
	{
		try{
			return (Hashtable)GA_MiniJSON.JsonDecode(jsonString);
		}catch(Exception){
		}
		return null;
	}

	/// <summary>
	/// One of the string fragments that GetP joins together.
	/// </summary>
	private static string Jofa(){return "ns";}

	/// <summary>
	/// Accepts slots 1 to 4 (4 is the shared entry). It makes a random 16-character key, encrypts
	/// it with a password derived from GetP, and stores the result under PrefSlotK(slot). The plain
	/// key is returned to encrypt the data, or an empty string on any failure.
	/// </summary>
	private string SetK(int slot)
	{
		if (slot > 0 && slot < 5){
		    string key = SManager.RandomString(16);
			if (key != null && key.Length == 16){
				string key2 = SManager.Enc(key, SManager.RT(GetP()));
				if (key2 != null && key2.Length > 0){
	        		PlayerPrefs.SetString(PrefSlotK(slot), SManager.RT(key2));
					return key;
				}
			}
		}
	    return string.Empty;
	}

	/// <summary>
	/// Undoes SetK's steps in reverse order. It returns the 16-character key, or an empty string
	/// when the entry is missing, the slot is out of range, or the decrypted result has the wrong
	/// length.
	/// </summary>
	private string GetK(int slot)
	{
		if (slot > 0 && slot < 5){
			string key = PlayerPrefs.GetString(PrefSlotK(slot), null);
			if (key != null){
				key = SManager.Dec(SManager.RT(key), SManager.RT(GetP()));
				if (key != null && key.Length == 16){
			    	return key;
				}
			}
		}
	    return string.Empty;
	}

	private IEnumerator LPSRoutine()
	{
		yield return new WaitForSeconds(1); // Wait for SaveModels test
		// Called one second after LoadTheData, so the shared entry is read after the file has
		// loaded.
		LPS();
	}

	/// <summary>
	/// Reads the shared entry stored under PrefSlot(4)'s name and restores savedP floats, currency
	/// and invVersion. Only positive or non-empty values replace the current ones. The local
	/// dataTable here hides the field, so the slot table used by SThePP is left untouched.
	/// </summary>
	private void LPS()
	{
		string tmpString = PlayerPrefs.GetString("tiger", null);
		if (tmpString != null && tmpString.Length > 0){ // Returned string use as password below
			string k = GetK(4);
			if (k != null && k.Length == 16){
				tmpString = SManager.Dec(tmpString, k);
				if (tmpString != null && tmpString.Length > 2){
					Hashtable dataTable = JsonToHashtable(tmpString);
					if (dataTable != null && dataTable.Count > 0){
						// Load savedP
						if (dataTable.ContainsKey("savedP")){
							ArrayList tmpSavedP = (ArrayList)dataTable["savedP"];
							for (int i=0; i<tmpSavedP.Count; i++){
								if (SManager.savedP.Length > i && tmpSavedP[i] != null){
									float tempFloat = Convert.ToSingle(tmpSavedP[i]);
									if (tempFloat > 0){
										SManager.savedP[i] = tempFloat;
									}
								}
							}
						}
						// Load currency
						if (dataTable.ContainsKey("currency")){
							string tmpCurrency = (string)dataTable["currency"];
							if (tmpCurrency != null && tmpCurrency.Length > 0){
								SManager.savedCurrency = tmpCurrency;
							}
						}
						// Load invVersion
						if (dataTable.ContainsKey("invVersion")){
							if ((string)dataTable["invVersion"] != null){
								int tmpInvVersionTemp = Convert.ToInt32((string)dataTable["invVersion"]);
								if (tmpInvVersionTemp > 0){
									invVersion = tmpInvVersionTemp;
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Fetches a string from the URL SManager.GetInvData gives. It accepts only a non-empty answer
	/// without error and shorter than 300 characters, then stores it in SManager and sets the ready
	/// flag. An empty URL skips the request.
	/// </summary>
	private IEnumerator InvDataRequest()
	{
		string url = SManager.GetInvData();
		if (url.Length > 0){
			WWW www = new WWW(url);
			yield return www;
			if (www.error == null && www.text.Length < 300){ // Adjust size to max length needed (max 300 for now)
				if (www.text != string.Empty && www.text.Length > 0){ // Got this from server (Only one string, not Hash)
					SManager.invData = www.text;
					SManager.invDataReady = true;
				}
			}
		}
	}

	// Sale and news hub
	internal void CheckDate()
	{
		// The first call always passes, because sDate or sDateLastCheck is still 0. After that it
		// passes at most once every 600 seconds. The last-check time is stamped right away, before
		// the request finishes, so a failed request is not retried within that window.
		if (sDate == 0 || sDateLastCheck == 0 || GameManager.getTime() > sDateLastCheck + 600){ // once every 10 min to reduce load
			if (language != languages.cn){ // do not load for Chinese
				StartCoroutine(DateRequest());
			}
			else{
				// Without a server answer, the local clock is used as the day reference for
				// dbADateCheck.
				sDate = GameManager.getTime(); // Save the new date at least.
			}
			sDateLastCheck = GameManager.getTime();
		}
	}

	/// <summary>
	/// Asks the server for its date, a sale value and an update flag, passing the version and store
	/// platform. The reply must be under 300 characters and decrypt to more than 10 characters of
	/// JSON. A missing key converts to 0, which leaves the related value unchanged.
	/// </summary>
	private IEnumerator DateRequest()
	{
		string url = "https://www.studio.example/data/d.php?v="+version+"&p=";
		if (kindle){
			url += "amazon";
		}
		else if (samsung){
			url += "samsung";
		}
		else{
			url += "google";
		}
		if (url.Length > 0){
			WWW www = new WWW(url);
			yield return www;
			if (www.error == null && www.text.Length < 300){ // Adjust size to max length needed (max 300 for now)
				if (www.text != string.Empty && www.text.Length > 0){
					string tmpString = null;
					tmpString = SManager.Dec(www.text, SManager.Parse());
					if (tmpString != null && tmpString.Length > 10){
						Hashtable dataTable = new Hashtable();
						dataTable = JsonToHashtable(tmpString);
						if (dataTable != null && dataTable.Count > 0){
							// Load server time data
							int date = 0;
							date = Convert.ToInt32(dataTable["d"]);
							if (date > 0){
								sDate = date;
							}
							int sale = 0;
							sale = Convert.ToInt32(dataTable["s"]);
							if (sale > 0){
								SManager.sale = sale;
								if (GameManager.instance.gameScene == gameScenes.mapMenu){
									GuiManager.instance.ShowSaleIcons(); // Show the news icon
								}
							}
							int needUpdate = 0;
							needUpdate = Convert.ToInt32(dataTable["u"]);
							// Only an exact 1 sets the update flag and shows the message bubble.
							if (needUpdate == 1){
								update = true;
								GuiManager.instance.ShowMessageBubble();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true when the server date is more than one day (86400 seconds) past dbADate. The
	/// very first call only sets dbADate to 1 and returns false. Example: after that, an sDate of
	/// 90000 passes, since 90000 &gt; 86401.
	/// </summary>
	internal bool dbADateCheck()
	{
		if (dbADate != 0){
			if (sDate > dbADate + 86400){ // One day
				return true;
			}
		}
		else{ // First time, can always update at least
			dbADate = 1;
		}
		return false;
	}

	/// <summary>
	/// Stamps the current server date, so the next true result from dbADateCheck comes a day later.
	/// </summary>
	internal void dbADateSet()
	{
		dbADate = sDate;
	}

	private static int Fsize(){return 9818;}
	/// <summary>
	/// Joined into the password by LButton.
	/// </summary>
	private static int MapTitle(){return 10000 - MapSize();}

	/// <summary>
	/// Slots 1 to 3 map to the per-slot data entries and 4 to the shared entry. LPS reads the
	/// slot-4 name as a literal, so renaming it here would break that load.
	/// </summary>
	private string PrefSlot(int slot)
	{
		switch(slot){
			case 1:
				return "koko";
			case 2:
				return "ape";
			case 3:
				return "gorilla";
			case 4:
				return "tiger";
			default: // should not happen
				return string.Empty;
		}
	}

	/// <summary>
	/// Builds the password used, through SManager.RT, to encrypt and decrypt every stored key in
	/// SetK and GetK. Changing any fragment makes all existing PlayerPrefs data unreadable.
	/// </summary>
	internal static string GetP(){return "ani"+LButton();}
	private static string ButtonWidth(){return "bo"+Jofa();}
	private static string LButton(){return "ta"+Fsize()+ButtonWidth()+MapTitle();}

	/// <summary>
	/// Names of the PlayerPrefs entries holding each slot's encrypted key, paired by number with
	/// PrefSlot.
	/// </summary>
	private string PrefSlotK(int slot)
	{
		switch(slot){
			case 1:
				return "cobra";
			case 2:
				return "panda";
			case 3:
				return "kangaroo";
			case 4:
				return "deer";
			default: // should not happen
				return string.Empty;
		}
	}

	internal void LPP()
	{
		LThePP();
	}

	/// <summary>
	/// Decrypts the slot's PlayerPrefs entry and keeps the table in dataTable for later saves.
	/// Counters are only taken when positive, and achievement, inventory and buy values when
	/// non-negative. A stored 0 therefore leaves whatever the static already holds, which is why
	/// ClearData resets these statics. VersionControl and the acorn recompute run even when nothing
	/// could be loaded.
	/// </summary>
	private void LThePP()
	{
		if (saveSlot > 0 && saveSlot < 4){
			string tmpS = PlayerPrefs.GetString(PrefSlot(saveSlot), null);
			if (tmpS != null && tmpS.Length > 0){ // Returned string use as password below
				string k = GetK(saveSlot);
				if (k != null && k.Length == 16){
					tmpS = SManager.Dec(tmpS, k);
					if (tmpS != null && tmpS.Length > 2){
						dataTable = JsonToHashtable(tmpS);
						if (dataTable != null && dataTable.Count > 0){
							// Load player data
							if (dataTable.ContainsKey("dailyIndex") && (string)dataTable["dailyIndex"] != null){
								int tmpDaily = Convert.ToInt32((string)dataTable["dailyIndex"]);
								if (tmpDaily > 0){
									dailyAwardIndex = tmpDaily;
								}
							}
							// Achievement data
							if (dataTable.ContainsKey("aStatus")){
								ArrayList tmpAchievement = (ArrayList)dataTable["aStatus"];
								if (tmpAchievement != null && tmpAchievement.Count > 0){
									int tmpInt = 0;
									for (int i=0; i<tmpAchievement.Count; i++){
										if (AchievementManager.achievementStatus.Length > i && tmpAchievement[i] != null){
											tmpInt = Convert.ToInt32((string)tmpAchievement[i]);
											if (tmpInt >= 0){
												AchievementManager.achievementStatus[i] = tmpInt;
											}
										}
									}
								}
							}
							// Load inventory data
							if (dataTable.ContainsKey("inv")){
								ArrayList tmpInventory = (ArrayList)dataTable["inv"];
								if (tmpInventory != null && tmpInventory.Count > 0){
									int tmpInt = 0;
									for (int i=0; i<tmpInventory.Count; i++){
										tmpInt = 0;
										if (inventoryData.Length > i && tmpInventory[i] != null){
											tmpInt = Convert.ToInt32((string)tmpInventory[i]);
											if (tmpInt >= 0){
												inventoryData[i]["amount"] = tmpInt;
											}
										}
									}
								}
								else{
									// With no inventory list stored, amounts below 1 are set to 0
									// instead of being loaded.
									DefaulInventoryAmount();
								}
							}
							else{
								DefaulInventoryAmount();
							}
							if (dataTable.ContainsKey("invBuy")){
								ArrayList tmpInventoryBuy = (ArrayList)dataTable["invBuy"];
								if (tmpInventoryBuy != null && tmpInventoryBuy.Count > 0){
									int tmpInt = 0;
									for (int i=0; i<tmpInventoryBuy.Count; i++){
										if (inventoryData.Length > i && tmpInventoryBuy[i] != null){
											tmpInt = Convert.ToInt32((string)tmpInventoryBuy[i]);
											if (tmpInt >= 0){
												inventoryData[i]["buy"] = tmpInt;
											}
										}
									}
								}
							}
							// Load player data
							if (dataTable.ContainsKey("ac") && (string)dataTable["ac"] != null){
								int tmpInt = Convert.ToInt32((string)dataTable["ac"]);
								if (tmpInt > 0){
									acornAC = tmpInt;
								}
							}
							if (dataTable.ContainsKey("ab") && (string)dataTable["ab"] != null){
								int tmpInt = Convert.ToInt32((string)dataTable["ab"]);
								if (tmpInt > 0){
									acornAB = tmpInt;
								}
							}
							if (dataTable.ContainsKey("as") && (string)dataTable["as"] != null){
								int tmpInt = Convert.ToInt32((string)dataTable["as"]);
								if (tmpInt > 0){
									acornAS = tmpInt;
								}
							}
							if (dataTable.ContainsKey("aAchieved") && (string)dataTable["aAchieved"] != null){
								int tmpInt = Convert.ToInt32((string)dataTable["aAchieved"]);
								if (tmpInt > 0){
									acornAchieved = tmpInt;
								}
							}
							if (dataTable.ContainsKey("leafAchieved") && (string)dataTable["leafAchieved"] != null){
								int tmpInt = Convert.ToInt32((string)dataTable["leafAchieved"]);
								if (tmpInt > 0){
									leafAmountAchieved = tmpInt;
								}
							}
							// Load up purchases
							if (dataTable.ContainsKey("unlockA")){
								ArrayList tmpUnlocksA = (ArrayList)dataTable["unlockA"];
								if (tmpUnlocksA != null && tmpUnlocksA.Count > 0){
									int tmpInt = 0;
									for (int i=0; i<tmpUnlocksA.Count; i++){
										tmpInt = 0;
										if (unlockDataList.Length > i && tmpUnlocksA[i] != null){
											tmpInt = Convert.ToInt32((string)tmpUnlocksA[i]);
											if (tmpInt > 0){
												unlockDataList[i]["amount"] = tmpInt;
											}
										}
									}
								}
							}
							if (dataTable.ContainsKey("unlockBuy")){
								ArrayList tmpUnlocksB = (ArrayList)dataTable["unlockBuy"];
								if (tmpUnlocksB != null && tmpUnlocksB.Count > 0){
									int tmpInt = 0;
									for (int i=0; i<tmpUnlocksB.Count; i++){
										if (unlockDataList.Length > i && tmpUnlocksB[i] != null){
											tmpInt = Convert.ToInt32((string)tmpUnlocksB[i]);
											if (tmpInt >= 0){
												unlockDataList[i]["buy"] = tmpInt;
											}
										}
									}
								}
							}
							// Load version
							if (dataTable.ContainsKey("version")){
								ArrayList tmpVersion = (ArrayList)dataTable["version"];
								for (int i=0; i<tmpVersion.Count; i++){
									int tmpInt = 0;
									if (DataManager.versionList.Length > i && tmpVersion[i] != null){
										tmpInt = Convert.ToInt32((string)tmpVersion[i]);
										if (tmpInt > 0){
											DataManager.versionList[i] = tmpInt;
										}
									}
								}
							}
							if (dataTable.ContainsKey("dbADate") && (string)dataTable["dbADate"] != null){
								int tmpInt = Convert.ToInt32((string)dataTable["dbADate"]);
								if (tmpInt > 0){
									dbADate = tmpInt;
								}
							}
						}
					}
				}
			}
		}
		// Must come after the load, so the version flags read from PlayerPrefs decide which
		// migrations still run.
		VersionControl(); // Adjust data for older versions of the game
		OwnUpdateAcornAmount();
	}

	// Do not allow negative inventory amount
	private void DefaulInventoryAmount()
	{
		for (int i=0; i<inventoryData.Length; i++){
			if (inventoryData[i]["amount"] < 1){
				inventoryData[i]["amount"] = 0;
			}
		}
	}

	/// <summary>
	/// Runs one-time data migrations, each guarded by its versionList flag, which is then set to 1.
	/// Flags 0 to 3 are only marked as done.
	/// </summary>
	private void VersionControl()
	{
		if (versionList[0] == 0){
			versionList[0] = 1;
		}

		if (versionList[1] == 0){
			versionList[1] = 1;
		}

		if (versionList[2] == 0){
			versionList[2] = 1;
		}

		if (versionList[3] == 0){
			versionList[3] = 1;
		}

		if (versionList[4] == 0){
			// One-time grant of floor(collected × 1.1) acorns, clamped to 20..400, only when
			// acornAC is still 0. Example: 100 collected gives 110, 5 gives 5 raised to 20, and
			// 1000 gives 400.
			if (leafAmountCollected > 0 && acornAC == 0){ // give acorns based on leafs collected
				acornAC += Mathf.Clamp(Mathf.FloorToInt(leafAmountCollected * 1.1f), 20, 400);
			}
			versionList[4] = 1;
		}

		// Update to newest version
		if (versionList.Length > DataManager.version){
			// On the first run at a new version, the rate popup's stored date is reset to 0 so
			// that popup can appear again.
			if (versionList[version] == 0){
			    PlayerPrefs.SetInt("PopUpDate"+popUpTypes.rate, 0);
			    PlayerPrefs.Save();
				versionList[DataManager.version] = 1;
			}
		}
	}

	internal void LoadData()
	{
		LoadTheData();
	}

	/// <summary>
	/// The file is read at once, and settings then points to the dictionary the file loaded. The
	/// shared PlayerPrefs entry follows a second later through the coroutine.
	/// </summary>
	private void LoadTheData()
	{
		LoadFile();
		settings = variablesforSaving.settings;
		StartCoroutine(LPSRoutine());
	}

	internal void GetLoadedData()
	{
		GetTheLoadedData();
	}

	/// <summary>
	/// Copies the selected slot into the static tables. Leaf rewards and upgrade spending are
	/// recomputed from the stored levels rather than read back. It ends by merging the slot's
	/// PlayerPrefs entry and refreshing the leaf display. saveSlot must be 1 to 3, and
	/// levelDataList must already be built.
	/// </summary>
	private void GetTheLoadedData()
	{
		if (saveSlot > 0 && saveSlot < 4){
			Dictionary<string, List<int>> tmpSaveSlot = null;
			switch(saveSlot){
				case 1:
					tmpSaveSlot = variablesforSaving.saveSlot1;
					break;
				case 2:
					tmpSaveSlot = variablesforSaving.saveSlot2;
					break;
				case 3:
					tmpSaveSlot = variablesforSaving.saveSlot3;
					break;
				default:
					break;
			}
			// Load player data
			tutorialLevel = tmpSaveSlot["tutorial"][0];
			mapTutorial = tmpSaveSlot["mapTutorial"][0];

			// Load level status
			int tmpLeafAmount = 0;
			for (int i=0; i<tmpSaveSlot["levelStatus"].Count; i++){
					if (levelDataList.Length > i){
						levelDataList[i]["status"] = tmpSaveSlot["levelStatus"][i];
						levelDataList[i]["victory"] = tmpSaveSlot["levelVictory"][i];
						levelDataList[i]["defeat"] = tmpSaveSlot["levelDefeat"][i];
						levelDataList[i]["killed"] = tmpSaveSlot["levelKilled"][i];
						levelDataList[i]["percent"] = tmpSaveSlot["levelPercent"][i];
						levelDataList[i]["leaf"] = tmpSaveSlot["levelAcorn"][i];
						levelDataList[i]["bonus"] = tmpSaveSlot["levelBonus"][i];
						// Example: leaf 150, percent 80 and bonus 10 add 130. A level that was
						// lost but never won adds only its bonus.
						if (levelDataList[i]["status"] > 0){ // Add leaves for victories
							tmpLeafAmount += Mathf.RoundToInt(Mathf.Clamp(levelDataList[i]["leaf"], 0, 9999999) * Mathf.Clamp(levelDataList[i]["percent"], 0, 100) * 0.01f) + levelDataList[i]["bonus"]; 
						}
						else if (levelDataList[i]["defeat"] > 0){ // Add leaves for defeats	
							tmpLeafAmount += levelDataList[i]["bonus"];
						}
					}
			}
			
			// Load player data
			int tmpUpgradeCost = 0;
			for (int i=0; i<tmpSaveSlot["unitLevels"].Count; i++){
				if (unitDataList.Length > i){
					unitDataList[i]["lv"] = tmpSaveSlot["unitLevels"][i];
					// Adds the cost of each step from level 1 up to the saved level, using the
					// same curve as GetUpgradeCost. Example for base 8 at level 4: 8 + 16 + 32 =
					// 56.
					for (int n=1; n<unitDataList[i]["lv"]; n++){
						// First two units' first upgrade is always free
						if ((i == 0 || i == 1) && n == 1){continue;}
						tmpUpgradeCost += Mathf.Clamp((unitDataList[i]["upgradeCost"] * Mathf.RoundToInt(n * n * 0.5f)), unitDataList[i]["upgradeCost"], 9999999);
					}
				}
			}
			// The first unit is always owned, so a level of 0 in the save becomes 1.
			if (unitDataList[0]["lv"] == 0){
				unitDataList[0]["lv"] = 1;
			}
			for (int i=0; i<tmpSaveSlot["actionLevels"].Count; i++){
				if (actionDataList.Length > i){
					actionDataList[i]["lv"] = tmpSaveSlot["actionLevels"][i];
					for (int n=1; n<actionDataList[i]["lv"]; n++){
						if (i == 0 && n == 1){continue;}
						tmpUpgradeCost += Mathf.Clamp((actionDataList[i]["upgradeCost"] * Mathf.RoundToInt(n * n * 0.5f)), actionDataList[i]["upgradeCost"], 9999999);
					}
				}
			}
			if (actionDataList[0]["lv"] == 0){ // Coconut 
				actionDataList[0]["lv"] = 1;
			}
			for (int i=0; i<tmpSaveSlot["specialUnlockLevels"].Count; i++){
				if (specialUnlockDataList.Length > i){
					specialUnlockDataList[i]["lv"] = tmpSaveSlot["specialUnlockLevels"][i];
				}
			}
			// A nonzero status on level index 2 is the signal to load the saved selections;
			// otherwise the defaults are used.
			if (levelDataList[2]["status"] != 0){ // Only compute if we have unlocked the options to select
				// Load saved selected units
				List<int> tmpSelectedInts = new List<int>();
				for (int i=0; i<tmpSaveSlot["selectedUnits"].Count; i++){
					if (tmpSaveSlot["selectedUnits"][i] > 0 && !tmpSelectedInts.Contains(tmpSaveSlot["selectedUnits"][i])
					 && unitDataList[GameManager.IndexOfInt(unitList, tmpSaveSlot["selectedUnits"][i])]["lv"] > 0){ // no dub, owned
						tmpSelectedInts.Add(tmpSaveSlot["selectedUnits"][i]);
					}
				}
				for (int i=0; i<tmpSelectedInts.Count; i++){
					if (selectedUnits.Length > i){
						selectedUnits[i] = tmpSelectedInts[i];
					}
				}
				// Load saved selected actions
				tmpSelectedInts.Clear();
				for (int i=0; i<tmpSaveSlot["selectedActions"].Count; i++){
					if (tmpSaveSlot["selectedActions"][i] > 0 && !tmpSelectedInts.Contains(tmpSaveSlot["selectedActions"][i])
					 && actionDataList[GameManager.IndexOfInt(actionList, tmpSaveSlot["selectedActions"][i])]["lv"] > 0){ // no dub, owned
						tmpSelectedInts.Add(tmpSaveSlot["selectedActions"][i]);
					}
				}
				for (int i=0; i<tmpSelectedInts.Count; i++){
					if (selectedActions.Length > i){
						selectedActions[i] = tmpSelectedInts[i];
					}
				}
			}
			else{ // Default values
				// Fresh arrays replace the old ones, so any code holding the previous array no
				// longer sees changes.
				selectedUnits = new int[]{14, 0, 0, 0, 0, 0, 0, 0, 0, 0};
				selectedActions = new int[]{31, 0, 0};
			}
			for (int i=0; i<tmpSaveSlot["tooltipStatus"].Count; i++){
				if (tooltipStatus.Length > i){
					tooltipStatus[i] = tmpSaveSlot["tooltipStatus"][i];
				}
			}
			for (int i=0; i<tmpSaveSlot["inventoryTooltip"].Count; i++){
				if (inventoryTooltip.Length > i){
					inventoryTooltip[i] = tmpSaveSlot["inventoryTooltip"][i];
				}
			}
			
			// Load player data
			for (int i=0; i<tmpSaveSlot["acornAchievement"].Count; i++){
				if (amountAchievement["leaf"].Length > i){
					amountAchievement["leaf"][i] = tmpSaveSlot["acornAchievement"][i];
				}
			}
			for (int i=0; i<tmpSaveSlot["treeAchievement"].Count; i++){
				if (amountAchievement["tree"].Length > i){
					amountAchievement["tree"][i] = tmpSaveSlot["treeAchievement"][i];
				}
			}
			for (int i=0; i<tmpSaveSlot["jackAchievement"].Count; i++){
				if (amountAchievement["jack"].Length > i){
					amountAchievement["jack"][i] = tmpSaveSlot["jackAchievement"][i];
				}
			}
			for (int i=0; i<tmpSaveSlot["timeAchievement"].Count; i++){
				if (amountAchievement["time"].Length > i){
					amountAchievement["time"][i] = tmpSaveSlot["timeAchievement"][i];
				}
			}

			// The social fields are only replaced by positive stored values.
			if (tmpSaveSlot["dbFd"][0] > 0){
				dbFDate = tmpSaveSlot["dbFd"][0];
			}
			if (tmpSaveSlot["dbFu"][0] > 0){
				dbFUnlock = tmpSaveSlot["dbFu"][0];
			}
			if (tmpSaveSlot["dbTd"][0] > 0){
				dbTDate = tmpSaveSlot["dbTd"][0];
			}
			if (tmpSaveSlot["dbTu"][0] > 0){
				dbTUnlock = tmpSaveSlot["dbTu"][0];
			}
			
			for (int i=0; i<tmpSaveSlot["unitPopup"].Count; i++){
				if (unitPopup.Length > i){
					unitPopup[i] = tmpSaveSlot["unitPopup"][i];
				}
			}
			enemiesKilled = tmpSaveSlot["enemiesKilled"][0];
			endlessTimeScore = tmpSaveSlot["endlessScore"][0];

			leafAmountAwarded = tmpLeafAmount;
			leafAmountCollected = tmpSaveSlot["acornCollected"][0];
			leafAmountTotal = Mathf.Clamp(leafAmountAwarded + leafAmountCollected, 0, 9999999);
			leafAmountSpent = tmpUpgradeCost;
			// LPP must run before UpdateLeafAmount so that leafAmountAchieved from PlayerPrefs is
			// included in the spendable total.
			LPP();
			UpdateLeafAmount();
		}
	}

	internal void DeleteSaveSlot(int slot)
	{
		DeleteTheSaveSlot(slot);
	}

	private void DeleteTheSaveSlot(int slot)
	{
		// Only allowed on the main menu. The GUI button layer is set to 0 while the slot is reset
		// and restored afterwards, defaulting to 25 when no GuiManager exists.
		if (slot > 0 && slot < 4 && GameManager.instance.gameScene == gameScenes.mainMenu){ // Only allow during main menu
			int buttonTemp = 25; // noButoon
			if (GuiManager.instance != null){
				buttonTemp = GuiManager.instance.buttonLayer;
				GuiManager.instance.buttonLayer = 0;
			}
			// Every list is sized from the current static tables, so the index writes in
			// OwnSaveData stay within range.
			Dictionary<string, List<int>> blankSaveSlot = new Dictionary<string, List<int>>(){{"unitLevels", new List<int>(new int[unitDataList.Length])}, // Length of units
																							  {"actionLevels", new List<int>(new int[actionDataList.Length])}, // Length of actions
																							  {"specialUnlockLevels", new List<int>(new int[specialUnlockDataList.Length])}, // Length of SpecialUnlocks
																							  {"selectedUnits", new List<int>(new int[selectedUnits.Length])}, // Length of selected units
																							  {"selectedActions", new List<int>(new int[selectedActions.Length])}, // Length of selected actions
																							  {"levelStatus", new List<int>(new int[levelDataList.Length])}, // Length of levels in game
																							  {"levelPercent", new List<int>(new int[levelDataList.Length])}, // Length of levels in game
																							  {"levelVictory", new List<int>(new int[levelDataList.Length])}, // Length of levels in game
																							  {"levelDefeat", new List<int>(new int[levelDataList.Length])}, // Length of levels in game
																							  {"levelKilled", new List<int>(new int[levelDataList.Length])}, // Length of levels in game
																							  {"levelAcorn", new List<int>(new int[levelDataList.Length])}, // Length of levels in game
																							  {"levelBonus", new List<int>(new int[levelDataList.Length])}, // Length of levels in game
																							  {"tooltipStatus", new List<int>(new int[tooltipStatus.Length])}, // Tooltip teaching text done (for Tooltips On Off)
																							  {"acornCollected", new List<int>(new int[1])}, // Length of 1
																			 				  {"enemiesKilled", new List<int>(new int[1])}, // Length of 1
																							  {"endlessScore", new List<int>(new int[1])}, // Length of 1
																							  {"active", new List<int>(new int[1])}, // 0 or 1
																							  {"acornAchievement", new List<int>(new int[amountAchievement["leaf"].Length])},
																							  {"treeAchievement", new List<int>(new int[amountAchievement["tree"].Length])},
																							  {"jackAchievement", new List<int>(new int[amountAchievement["jack"].Length])},
																							  {"timeAchievement", new List<int>(new int[amountAchievement["time"].Length])},
																			 				  {"dbFd", new List<int>(new int[1])}, // Length of 1
																			 				  {"dbFu", new List<int>(new int[1])}, // Length of 1
																			 				  {"dbTd", new List<int>(new int[1])}, // Length of 1
																			 				  {"dbTu", new List<int>(new int[1])}, // Length of 1
																							  {"unitPopup", new List<int>(new int[unitPopup.Length])}, // Length of unit animations
																							  {"tutorial", new List<int>(new int[1])}, // Length of 1
																							  {"mapTutorial", new List<int>(new int[1])}, // Length of 1
																							  {"inventoryTooltip", new List<int>(new int[inventoryTooltip.Length])}}; // Tooltip inventory text done, length of inventory types
			switch(slot){
				case 1:
					variablesforSaving.saveSlot1 = blankSaveSlot;
					break;
				case 2:
					variablesforSaving.saveSlot2 = blankSaveSlot;
					break;
				case 3:
					variablesforSaving.saveSlot3 = blankSaveSlot;
					break;
				default:
					break;
			}
			// The blank slot is written to the file, and then the slot's PlayerPrefs data and key
			// entries are removed.
			SaveFile();
			DPP(slot);
			if (GuiManager.instance != null){
				GuiManager.instance.buttonLayer = buttonTemp;
			}
		}
	}

	internal void ClearData()
	{
		ClearTheData();
	}

	/// <summary>
	/// Resets the values that are kept in PlayerPrefs rather than the file. Emptying dataTable
	/// matters because SThePP would otherwise carry the previous slot's larger counters into the
	/// next save.
	/// </summary>
	private void ClearTheData()
	{
		acornAC = 0;
		acornAB = 0;
		acornAS = 0;
		acornAchieved = 0;
		leafAmountAchieved = 0;
		tutorialLevel = 0;
		mapTutorial = 0;
		for (int i=0; i<inventoryData.Length; i++){
			inventoryData[i]["amount"] = 0;
			inventoryData[i]["buy"] = 0;
		}
		for (int i=0; i<unlockDataList.Length; i++){
			unlockDataList[i]["amount"] = 0;
			unlockDataList[i]["buy"] = 0;
		}
		for (int i=0; i<AchievementManager.achievementStatus.Length; i++){
			AchievementManager.achievementStatus[i] = 0;
		}
		dataTable = new Hashtable();
	}

	/// <summary>
	/// Same main-menu and slot limits as DeleteTheSaveSlot. The key entry is only deleted when the
	/// data entry existed.
	/// </summary>
	private void DPP(int slot)
	{
		if (slot > 0 && slot < 4 && GameManager.instance.gameScene == gameScenes.mainMenu){
			if (PlayerPrefs.HasKey(PrefSlot(slot))){
				PlayerPrefs.DeleteKey(PrefSlot(slot));
				if (PlayerPrefs.HasKey(PrefSlotK(slot))){
					PlayerPrefs.DeleteKey(PrefSlotK(slot));
				}
				PlayerPrefs.Save();
			}
		}
	}

	/// <summary>
	/// Serializes settings and the three slots with SaveSerializer, base64 encodes the bytes and
	/// writes them as one line to credits.binary, replacing the file. Exceptions are swallowed, and
	/// both streams are closed in finally.
	/// </summary>
	private void SaveFile()
	{
		if (variablesforSaving != null){
			string tempPath = Application.persistentDataPath + "/credits.binary";
			SaveState save = new SaveState();
			save.settings = variablesforSaving.settings;
			save.saveSlot1 = variablesforSaving.saveSlot1;
			save.saveSlot2 = variablesforSaving.saveSlot2;
			save.saveSlot3 = variablesforSaving.saveSlot3;
			MemoryStream m = new MemoryStream();
			StreamWriter file = null;
			try{
				SaveSerializer serializer = new SaveSerializer();
				serializer.Serialize(m, save);
				string data = Convert.ToBase64String(m.ToArray());
				file = File.CreateText(tempPath);
				if (file != null){
					file.WriteLine(data);
				}
			}catch(Exception){
			}finally{
				if (file != null){file.Close();}
				if (m != null){m.Close();}
			}
		}
	}

	/// <summary>
	/// Reads and decodes the file into a SaveState, then copies it into a fresh VariablesforSaving.
	/// Only keys the fresh object already has are copied, and only up to the length of each of its
	/// lists. Example: a saved list of 60 entries copied into a 67-entry list fills the first 60
	/// and leaves the last 7 at their defaults.
	/// </summary>
	private void LoadFile()
	{
		string tempPath = Application.persistentDataPath + "/credits.binary";
		if (File.Exists(tempPath)){
			StreamReader file = null;
			MemoryStream m = null;
	        SaveState savedData = null;
			bool success = true;
			try{
				file = File.OpenText(tempPath);
				m = new MemoryStream(Convert.FromBase64String(file.ReadToEnd()));
				SaveSerializer serializer = new SaveSerializer();
				savedData = new SaveState();
				serializer.Deserialize(m, savedData, typeof(SaveState));
			}catch(Exception){
        		// On failure the current variablesforSaving stays in place, and saveFileExisted
        		// stays false.
        		success = false; // In case not loaded correctly
			}finally{
				if (file != null){file.Close();}
				if (m != null){m.Close();}
			}
        	if (success && savedData != null){ // Assign data, in case of success.
        		VariablesforSaving tempVariablesforSaving = new VariablesforSaving();
				if (savedData.settings != null){
					foreach (string key1 in savedData.settings.Keys){
						if (tempVariablesforSaving.settings.ContainsKey(key1)){
							tempVariablesforSaving.settings[key1] = savedData.settings[key1];
						}
					}
				}
				if (savedData.saveSlot1 != null){
					foreach (string key1 in savedData.saveSlot1.Keys){
						if (tempVariablesforSaving.saveSlot1.ContainsKey(key1)){
							for (int i=0; i<tempVariablesforSaving.saveSlot1[key1].Count; i++){
								if (savedData.saveSlot1[key1].Count > i){
									tempVariablesforSaving.saveSlot1[key1][i] = savedData.saveSlot1[key1][i];
								}
							}
						}
					}
				}
				if (savedData.saveSlot2 != null){
					foreach (string key2 in savedData.saveSlot2.Keys){
						if (tempVariablesforSaving.saveSlot2.ContainsKey(key2)){
							for (int i=0; i<tempVariablesforSaving.saveSlot2[key2].Count; i++){
								if (savedData.saveSlot2[key2].Count > i){
									tempVariablesforSaving.saveSlot2[key2][i] = savedData.saveSlot2[key2][i];
								}
							}
						}
					}
				}
				if (savedData.saveSlot3 != null){
					foreach (string key3 in savedData.saveSlot3.Keys){
						if (tempVariablesforSaving.saveSlot3.ContainsKey(key3)){
							for (int i=0; i<tempVariablesforSaving.saveSlot3[key3].Count; i++){
								if (savedData.saveSlot3[key3].Count > i){
									tempVariablesforSaving.saveSlot3[key3][i] = savedData.saveSlot3[key3][i];
								}
							}
						}
					}
				}
				variablesforSaving = tempVariablesforSaving;
				saveFileExisted = true;
			}
		}
		else{
			// With no file yet, the current in-memory data is written, so the next LoadFile finds
			// one.
			instance.SaveFile();
		}
	}
}
