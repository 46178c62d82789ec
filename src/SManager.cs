/*
 * Runs the in-game store from shared static state: sList and sData are parallel tables of item ids
 * and item records, and prices come from sData, adjusted by ownership. Acorn spending goes through
 * Ba, which updates DataManager counters, the UI and the save. Real-money packs start in BuyPak,
 * which records lastItem, lastItemS and a fresh key before calling PurchaseManager.AndroidPay;
 * PComp then stores the order id, Sver decrypts a server check into gotSver, and PC credits acorns
 * only if the returned sku and developer payload match what BuyPak stored. Web prices arrive as
 * encrypted JSON that CheckInv validates into savedP and UpdateData copies into sData.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;

public class SManager : MonoBehaviour
{
	/// <summary>
	/// Readiness flags for the web data, kept here for other code to read and set; of the two
	/// update flags, UpdateData sets dataUpdated and CheckInv sets invDataUpdated.
	/// </summary>
	internal static bool dataReady = false;
	internal static bool dataUpdated = false;
	internal static bool invDataReady = false;
	internal static bool invDataUpdated = false;
	/// <summary>
	/// gotSver and gotVer are cleared when a purchase starts; PComp sets gotVer once the store
	/// reports an order, and Sver2 sets gotSver from the decrypted server check.
	/// </summary>
	internal static bool gotSver = false;
	internal static bool gotVer = false;
	/// <summary>
	/// Payload for the pending purchase; PC2 accepts a completion only when its devp equals this
	/// value, then nulls it so the same completion can't credit twice.
	/// </summary>
	private static string key = null;
	private static string keyP = null;
	/// <summary>
	/// Per-request pair made by InvString; CheckInvKey needs both to accept a price response, and
	/// CheckInv nulls them after a successful apply.
	/// </summary>
	private static string invKey = null;
	private static string invKeyP = null;
	/// <summary>
	/// Type id and sku of the pending pack; -1 and null mean no purchase is in flight.
	/// </summary>
	private static int lastItem = -1;
	private static string lastItemS = null;
	/// <summary>
	/// Order id from PComp; CheckK looks for its reversed form in the server check and clears it on
	/// success.
	/// </summary>
	private static string oid = null;

	// BASIC
	internal static string currency = "$";
	/// <summary>
	/// Currency symbol from the web data; UpdateData adopts it only when at least one category-0
	/// price changed.
	/// </summary>
	internal static string savedCurrency = null;
	internal static int sale = 0;
	private static System.Random _random = new System.Random(Environment.TickCount);

	// INVENTORY
	internal static string invData = null;
	/// <summary>
	/// Parsed form of the decrypted inventory response; CheckInv fills it and clears it after
	/// applying prices.
	/// </summary>
	internal static Hashtable invDataTable = new Hashtable();

	// SHOP
	internal static readonly int[] sList = {
			(int)objectTypes.sacorn1,
		    (int)objectTypes.sacorn2,
		    (int)objectTypes.sacorn3,
			(int)objectTypes.sacorn4,
			(int)objectTypes.sacorn5,
			(int)objectTypes.sacorn6,
			(int)objectTypes.sacorn7,
			(int)objectTypes.sacorn8,
			(int)objectTypes.sacorn9,
			(int)objectTypes.unitSlotAdd,					// = 63
			(int)objectTypes.actionSlotAdd,
			(int)objectTypes.upgradeReset,
			(int)objectTypes.playerCap,
			(int)objectTypes.mapUnlock,
			(int)objectTypes.inventoryMelon,
			(int)objectTypes.inventoryMushroom,
			(int)objectTypes.inventoryMagnet,
			(int)objectTypes.inventoryBurger,
			(int)objectTypes.inventoryTime,
			(int)objectTypes.inventoryPepper,
			(int)objectTypes.ape,
			(int)objectTypes.gorilla,
			(int)objectTypes.tiger,
			(int)objectTypes.crocodile,
			(int)objectTypes.cobra,
			(int)objectTypes.panda,
			(int)objectTypes.kangaroo,
			(int)objectTypes.deer,
			(int)objectTypes.lion,
			(int)objectTypes.rhino
	};

	/// <summary>
	/// One record per sList position, in the same order: "amount" is the acorns credited for a pack
	/// or the units added for an unlock, "cat" is the Scat category, "p" the current price
	/// (rewritten by UpdateData) and "curr" the currency kind.
	/// </summary>
	internal static Hashtable[] sData = {
			 new Hashtable() {
				{"title", "100 Acorns"},
				{"desc", "Acorns! Acorns!\nA bunch of acorns!"},
				{"amount", 100},
				{"cat", Scat.a},
				{"p", 2f},
				{"curr", Curr.hard}
			},
			new Hashtable() {
				{"title", "225 Acorns"},
				{"desc", "More acorns, extra good quality!"},
				{"amount", 225},
				{"cat", Scat.a},
				{"p", 4f},
				{"curr", Curr.hard}
			},
			new Hashtable() {
				{"title", "750 Acorns"},
				{"desc", "You can never have too many acorns!"},
				{"amount", 750},
				{"cat", Scat.a},
				{"p", 12f},
				{"curr", Curr.hard}
			},
			new Hashtable() {
				{"title", "1250 Acorns"},
				{"desc", "Acorns can buy you love, squirrel love!"},
				{"amount", 1250},
				{"cat", Scat.a},
				{"p", 19f},
				{"curr", Curr.hard}
			},
			new Hashtable() {
				{"title", "2000 Acorns"},
				{"desc", "Wonderful acorns, the more the better!"},
				{"amount", 2000},
				{"cat", Scat.a},
				{"p", 29f},
				{"curr", Curr.hard}
			},
			new Hashtable() {
				{"title", "5000 Acorns"},
				{"desc", "Everyone likes acorns! Get them here!"},
				{"amount", 5000},
				{"cat", Scat.a},
				{"p", 69f},
				{"curr", Curr.hard}
			},
			new Hashtable() {
				{"title", "10000 Acorns"},
				{"desc", "Don't run out of acorns! More acorns!"},
				{"amount", 10000},
				{"cat", Scat.a},
				{"p", 119f},
				{"curr", Curr.hard}
			},
			new Hashtable() {
				{"title", "20000 Acorns"},
				{"desc", "A giant pile of acorns, brilliant!"},
				{"amount", 20000},
				{"cat", Scat.a},
				{"p", 199f},
				{"curr", Curr.hard}
			},
			new Hashtable() {
				{"title", "35000 Acorns"},
				{"desc", "A whole mountain of acorns! Wow! Wow!"},
				{"amount", 35000},
				{"cat", Scat.a},
				{"p", 339f},
				{"curr", Curr.hard}
			},
			new Hashtable() {
				{"title", "Unit Slot"},
				{"desc", "An extra unit slot for your animals!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 30f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Skill Slot"},
				{"desc", "An extra skill slot for your skills!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 580f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Upgrade Reset"},
				{"desc", "Get your leafs back from an animal or skill upgrade!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 50f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Lumber Cap"},
				{"desc", "Cheat death by wearing a fashionable lumberjack cap!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 50f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Pathfinder"},
				{"desc", "Show the location of rewards on the first continent!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 30f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Melon Mend"},
				{"desc", "Heal all your animals at once with melon love!"},
				{"amount", 1},
				{"cat", Scat.i},
				{"p", 10f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Fatal Fungi"},
				{"desc", "Poison & slow down all lumberjacks for 10 sec."},
				{"amount", 1},
				{"cat", Scat.i},
				{"p", 15f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Permanent Magnet"},
				{"desc", "Instantly collect all food & items during a level."},
				{"amount", 1},
				{"cat", Scat.i},
				{"p", 50f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "L.W. Burger"},
				{"desc", "Lumberjacks will drop tasty burgers during a level."},
				{"amount", 1},
				{"cat", Scat.i},
				{"p", 100f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Time Trick"},
				{"desc", "Animals & skills refresh twice as fast during a level."},
				{"amount", 1},
				{"cat", Scat.i},
				{"p", 200f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Hot Pepper"},
				{"desc", "All animals attack and move faster during a level."},
				{"amount", 1},
				{"cat", Scat.i},
				{"p", 250f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Toughen Up"},
				{"desc", "The Ape attacks faster when he believes he's tough!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 120f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Wild Champion"},
				{"desc", "Knockback effect on the Gorilla's smash! Nuff said!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 160f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Shapeshift"},
				{"desc", "The Swiftpaw Puma runs faster! Go! GooOOoo!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 210f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Sharpen Teeth"},
				{"desc", "The Gator's chomp slows down the victims walk speed!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 270f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Infection"},
				{"desc", "The Cobra's poison makes enemies attack slower!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 340f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Protection"},
				{"desc", "Helmet increase Panda's health and keeps him safe!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 420f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Stunning Boots"},
				{"desc", "Stun effect on\nthe Kickaroo's knockbacks! Ouch!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 510f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Hurried Heal"},
				{"desc", "Magic antlers makes The Stag heal twice as fast!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 610f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Mega Roar"},
				{"desc", "The Lion's roar boost your animals twice as much!"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 720f},
				{"curr", Curr.soft}
			},
			new Hashtable() {
				{"title", "Enraged 3001"},
				{"desc", "Rhino enrage when below 60% health! (dmg & atk speed)"},
				{"amount", 1},
				{"cat", Scat.u},
				{"p", 840f},
				{"curr", Curr.soft}
			}
	};

	// INITIALIZATION PRICE
	internal static float[] p = new float[sList.Length];

	// WEB PRICE
	internal static float[] savedP = { -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f};

	internal static void CheckData()
	{
	}

	private static int GetAmount()
	{
		return 15463 - SetAmount();
	}

	internal static void UpdateData()
	{
		// Tracks whether any category-0 price actually changed; it gates the currency switch
		// below.
		bool p = false;

		for (int i = 0; i < sList.Length; i++) {
			// Positions past the end of savedP, or with no positive saved price, keep the price
			// already in sData.
			if (savedP.Length > i && savedP [i] > 0f) {
				// Category-0 entries take the saved price exactly; all other entries are clamped,
				// so a saved 1200 becomes 1000 and a saved 2 becomes 5.
				if ((int)sData [i] [(object)"cat"] == 0) {
					if (savedP [i] != (float)sData [i] [(object)"p"]) {
						sData [i] [(object)"p"] = savedP [i];
						p = true;
					}
				} else {
					sData [i] [(object)"p"] = Mathf.Clamp (savedP [i], 5, 1000);
				}
			}
		}

		// The symbol is adopted only together with a changed category-0 price, so a currency
		// change alone leaves it as it is.
		if (savedCurrency != null && savedCurrency.Length > 0 && p) {
			currency = savedCurrency;
		}

		dataUpdated = true;
	}

	// INVENTORY
	public static void CheckInv()
	{
		// Only runs after the web response is marked ready; the payload is decrypted with the same
		// reversed key string that Sver2 uses.
		if (invDataReady && invData != null && invData.Length > 0) {		// show web content
			string k = null;
			ArrayList p = null;
			int v = 0;
			string response = Dec (invData, RT (GetC ()));

			if (response != null && response.Length > 0) {
				invDataTable = DataManager.JsonToHashtable (response);

				if (invDataTable != null && invDataTable.Count > 0) {
					// A response is applied only when its "v" is positive and newer than the
					// stored inventory version, so an older or repeated response is ignored.
					v = Convert.ToInt32 (invDataTable ["v"]);

					if (v > 0 && v > DataManager.invVersion) {
						k = Convert.ToString (invDataTable ["k"]);
						p = (ArrayList)invDataTable ["p"];
						// "k" must decrypt, after CheckInvKey trims and reverses it, to the invKey
						// of the current request; a response without a matching request fails
						// here.
						if (p != null && p.Count > 0 && CheckInvP (k) && CheckInvKey(k, invKey, invKeyP)) {
							float price = 0f;
							for (int i = 0; i < p.Count; i++) {
								price = Convert.ToSingle (p [i]);
								// Index i of the "p" list maps to sList position i; acorn packs
								// and non-positive prices are skipped.
								if (savedP.Length > i && price > 0f && sList.Length > i && (int)sData [i] [(object)"cat"] != (int)Scat.a) {
									savedP [i] = price;
								}
							}
							// Recording the version and nulling the request keys means this
							// payload can't be applied a second time.
							DataManager.invVersion = v;
							invKey = null;
							invKeyP = null;
							invData = null;
							invDataTable.Clear ();
							invDataUpdated = true;
						}
					}
				}
			}
		}
	}

	internal static float GetP(int type)
	{
		return GetTheP (type);
	}

	/// <summary>
	/// Base price comes from sData; for category-u items it grows with units already owned. The
	/// type must be present in sList, and in DataManager.unlockList when it is category u.
	/// </summary>
	private static float GetTheP(int type)
	{
		float p = (float)sData [GameManager.IndexOfInt (sList, type)] [(object)"p"];
		float price = p;

		if ((int)sData [GameManager.IndexOfInt (sList, type)] [(object)"cat"] == (int)Scat.u) {
			int amount = DataManager.unlockDataList [GameManager.IndexOfInt (DataManager.unlockList, type)] ["amount"];

			if (amount > 0) {
				int max = DataManager.unlockDataList [GameManager.IndexOfInt (DataManager.unlockList, type)] ["max"];
				// Owned count is capped at max-1, so a maxed item is priced as if one short of the
				// cap.
				if (amount >= max) {
					amount = max - 1;
				}
				switch (type) {
				case (int)objectTypes.unitSlotAdd:
				case (int)objectTypes.mapUnlock:
					// Each owned slot or map unlock adds twice the base: a unit slot at 30 with 2
					// owned costs 30+60+60 = 150.
					for(int i = 0; i < amount; i++) {
						price += (p * 2f);
					}
					break;
				case (int)objectTypes.panda:
				case (int)objectTypes.kangaroo:
				case (int)objectTypes.rhino:
				case (int)objectTypes.lion:
				case (int)objectTypes.deer:
				case (int)objectTypes.gorilla:
				case (int)objectTypes.tiger:
				case (int)objectTypes.cobra:
				case (int)objectTypes.crocodile:
				case (int)objectTypes.ape:
					// Each owned animal upgrade adds half the base: an ape upgrade at 120 with 1
					// owned costs 180.
					for(int i = 0; i < amount; i++) {
						price += (p * 0.5f);
					}
					break;
				default:
					break;
				}
			}
		}

		// Rounding to whole units only applies to hard-currency items whose price rose; otherwise
		// the base price is returned unchanged.
		if (price > p) {
			if ((int)sData [GameManager.IndexOfInt (sList, type)] [(object)"curr"] == (int)Curr.hard) {
				return Mathf.Round (price);
			} else {
				return price;
			}
		} else {
			return p;
		}
	}

	internal static string Parse()
	{
		// Returns the reversed key string from GetC, the same value the decryption calls pass to
		// Dec.
		return RT (GetC ());
	}

	private static bool CheckInvP(string k)
	{
		if (k.Contains (RT (""))) {
			return true;
		} else {
			return false;
		}
	}

	internal static void B(string item = "")		// item purchase
	{
		BuyPak (item);
	}

	private static string SetName()
	{
		return "LDER";
	}

	/// <summary>
	/// Starts a store purchase for an sku whose last four characters are a suffix; the rest must be
	/// an objectTypes name, or lastItem becomes -1. An empty item does nothing, and a non-empty
	/// item shorter than four characters makes Remove throw.
	/// </summary>
	private static void BuyPak(string item = "")
	{
		if (item != string.Empty) {
			// Buttons stay disabled and the wait window stays up until PC, PFailed or PCancelled
			// resets them.
			GuiManager.instance.buttonLayer = (int)layerTypes.noButtons;
			GuiManager.instance.sLayer = (int)layerTypes.noButtons;

			key = RandomGen3.Next ().ToString ();

			lastItem = ParseType (item.Remove (item.Length - 4));
			lastItemS = item;

			GuiManager.instance.ToggleSWaitWindow (true);
			oid = null;
			// Both verification flags restart false so results from an earlier purchase can't
			// carry over.
			gotVer = false; // verify
			gotSver = false; // sver

			PurchaseManager.AndroidPay (lastItemS, key);
		}
	}

	internal static void B(int objectType)		// ability pak purchase
	{
		BuyPak (objectType);
	}

	/// <summary>
	/// Builds the sku from the enum name plus a four-character suffix, so PC2's Remove(Length - 4)
	/// recovers the name: objectTypes.sacorn1 gives "sacorn1pakk" and then "sacorn1".
	/// </summary>
	private static void BuyPak(int objectType)
	{
		GuiManager.instance.buttonLayer = (int)layerTypes.noButtons;
		GuiManager.instance.sLayer = (int)layerTypes.noButtons;

		lastItem = objectType;
		lastItemS = ((objectTypes)objectType).ToString () + "pakk";
		key = RandomGen3.Next ().ToString ();

		GuiManager.instance.ToggleSWaitWindow (true);
		oid = null;
		gotVer = false; // verify
		gotSver = false; // sver

		PurchaseManager.AndroidPay (lastItemS, key);
	}

	/// <summary>
	/// Assembles the shared key string from fixed pieces; callers reverse it with RT before passing
	/// it to Dec.
	/// </summary>
	private static string GetC()
	{
		return "KE" + SetCategory () + "HO" + SetName ();
	}

	/// <summary>
	/// Buys an sList item with acorns; passing p = false makes it free. Nothing happens when the
	/// type is not in sList or the balance is below the price.
	/// </summary>
	internal static void Ba(int objectKind, int objectType, ButtonController sItem = null, bool p = true)
	{
		if (GameManager.IntArrayContains (sList, objectType)) {
			float amount = GetP (objectType);
			if (!p) {
				amount = 0;
			}

			if (DataManager.acornAmount >= amount) {
				int indexOfSelected = 0;

				// The price is added to DataManager.acornAS; UpdateAcornAmount further down
				// refreshes the balance.
				DataManager.acornAS += Convert.ToInt32 (amount);
				// Category-i items add one to the matching inventory slot's amount and buy count,
				// then refresh and highlight that slot in the store UI.
				if ((int)sData [GameManager.IndexOfInt (sList, objectType)] [(object)"cat"] == (int)Scat.i) {
					if (GameManager.IntArrayContains (DataManager.inventoryList, objectType)) {		// increase amount
						indexOfSelected = GameManager.IndexOfInt (DataManager.inventoryList, objectType);
						if (DataManager.inventoryData.Length > indexOfSelected && DataManager.inventoryData [indexOfSelected] != null) {
							DataManager.inventoryData [indexOfSelected] ["amount"]++;
							DataManager.inventoryData [indexOfSelected] ["buy"]++;
							PrefabManager.instance.sInventoryAmounts [indexOfSelected].text = "" + DataManager.inventoryData [indexOfSelected] ["amount"];
							GuiManager.instance.StartCoroutine (GuiManager.instance.sInventoryHighlight (indexOfSelected));
						}
					}
				} else if ((int)sData [GameManager.IndexOfInt (sList, objectType)] [(object)"cat"] == (int)Scat.u) {
					int saveType;
					if (objectKind == (int)objectKinds.specialUnlock) {
						if (GameManager.IntArrayContains (DataManager.specialUnlockList, objectType)) {		// ON/OFF
							indexOfSelected = GameManager.IndexOfInt (DataManager.specialUnlockList, objectType);
							if (DataManager.specialUnlockDataList.Length > indexOfSelected && DataManager.specialUnlockDataList [indexOfSelected] != null) {
								switch (objectType) {
								// The endless unlock is an on/off switch: level 1 turns it on and
								// the map button is moved to layer 25.
								case (int)objectTypes.endlessUnlock:
									DataManager.specialUnlockDataList [indexOfSelected] ["lv"] = 1;
									if (PrefabManager.instance.mapEndlessButton != null) {
										GameManager.SetLayer (PrefabManager.instance.mapEndlessButton.transform, 25);
									}
									break;
								}
							}
						}
					} else if (objectKind == (int)objectKinds.sUnlock) {			// UnlockDataList
						indexOfSelected = GameManager.IndexOfInt (DataManager.unlockList, objectType);
						saveType = GameManager.IndexOfInt (sList, objectType);
						if (DataManager.unlockDataList.Length > indexOfSelected && DataManager.unlockDataList [indexOfSelected] != null && 
							sData.Length > saveType && sData [saveType] != null) {
							int amountB = (int)sData [saveType] [(object)"amount"];									// amount
							// The record's amount, clamped between 1 and the unlock's max, is
							// added to the owned count; with amount 1 and max 5 it adds 1.
							DataManager.unlockDataList [indexOfSelected] ["amount"] += Mathf.Clamp (amountB, 1, DataManager.unlockDataList [indexOfSelected] ["max"]);
							DataManager.unlockDataList [indexOfSelected] ["buy"]++;
							switch (objectType) {
							case (int)objectTypes.upgradeReset:
								GuiManager.instance.ToggleUpgradeDetails (0, (int)objectTypes.player, true);
								break;
							case (int)objectTypes.unitSlotAdd:
								// UI refreshes run only in the scene that shows the affected
								// element.
								if (GameManager.instance.gameScene == gameScenes.selectMenu) {
									GuiManager.instance.UpdateUnitSlotAmount ();
								}
								break;
							case (int)objectTypes.actionSlotAdd:
								if (GameManager.instance.gameScene == gameScenes.selectMenu) {
									GuiManager.instance.UpdateActionSlotAmount ();
								}
								break;
							case (int)objectTypes.mapUnlock:
								if (GameManager.instance.gameScene == gameScenes.mapMenu) {
									GuiManager.instance.CreateLevelUnlockButtons ();
								}
								break;
							default:
								break;
							}
						}
					}

					// The store button, when given, is refreshed after any category-u purchase to
					// show its new state and text.
					if (sItem != null) {
						GuiManager.instance.sItemActiveCheck (sItem);
						GuiManager.instance.SetSItemText (sItem);
					}
				}

				AchievementManager.CheckAStatus ((int)achievementCat.buy);		// achievements
				AchievementManager.CheckAStatus ((int)achievementCat.unlock);

				// Balance refresh, save, sound and tracking run after every successful purchase,
				// whatever the category.
				DataManager.instance.UpdateAcornAmount ();
				DataManager.instance.SaveData ();
				AudioManager.instance.PlayCollection (audioTypes.confirmDing);
				TrackManager.Track (trackEventNames.aBuy, Convert.ToInt32 (amount), objectType); 		// spent on items
			}
		}
	}

	// CHECK GOOGLE PURCHASE
	internal static void Sver(string s)
	{
		Sver2 (s);
	}

	/// <summary>
	/// Decrypts the server's verification string with the shared key. An empty or undecryptable
	/// result leaves gotSver as it was; otherwise gotSver records whether CheckInvP and CheckK both
	/// pass.
	/// </summary>
	private static void Sver2(string s)
	{
		if (s != null && s.Length > 0) {
			string response = Dec (s, RT (GetC ()));	// data key

			if (response != null && response.Length > 0) {
				if (CheckInvP (response) && CheckK (response)) {
					gotSver = true;
				} else {
					gotSver = false;
				}
			}
		}
	}

	private static bool CheckK(string i)
	{
		// && binds before ||, so this passes when the text contains the reversed stored order id,
		// when DataManager.kindle is set, or when no order id is stored; oid is cleared on a pass.
		if (oid != null && i.Contains (RT (oid)) || DataManager.kindle || oid == null) {
			oid = null;
			return true;
		} else {
			return false;
		}
	}

	// PURCHASE COMPLETED
	internal static void PComp(string orderId, string sku, string devp)
	{
		SpCW (orderId, sku, devp);
	}

	/// <summary>
	/// Saves the order id for CheckK, marks the store result as received and hands the sku and
	/// payload to the GUI wait logic.
	/// </summary>
	private static void SpCW(string orderId, string sku, string devp)
	{
		oid = orderId;
		gotVer = true;
		GuiManager.instance.sUpdateWaitText ();
		GuiManager.instance.SpCWait (sku, devp);
	}

	internal static void PC(string sku, string devp)		// completed
	{
		PC2 (sku, devp);
	}

	/// <summary>
	/// Finishes a pack purchase only if the sku and payload match what BuyPak stored and the parsed
	/// type equals lastItem and appears in sList; any mismatch ends in PFailed.
	/// </summary>
	private static void PC2(string sku, string devp)
	{
		int objectType = -1;
		bool found = false;

		if (lastItemS != null && sku != null && key != null && devp != null && sku == lastItemS && devp == key) {
			// Clearing the key first means a repeated completion with the same payload fails the
			// devp check.
			key = null;
			keyP = null;
			objectType = ParseType (sku.Remove (sku.Length - 4));

			if (objectType >= 0 && lastItem >= 0 && objectType == lastItem) {
				for (int i = 0; i < sList.Length; i++) {
					if (sList [i] == objectType) {
						found = true;
						break;
					}
				}

				if (found) {
					GuiManager.instance.ToggleSWaitWindow (false);
					GuiManager.instance.StopCoroutine ("SWaitWindowTimer");

					// Credits the pack's acorn amount from sData to DataManager.acornAB, then
					// saves and shows the success layer.
					DataManager.acornAB += (int)sData [GameManager.IndexOfInt (sList, objectType)] [(object)"amount"];
					DataManager.instance.UpdateAcornAmount ();
					DataManager.instance.SaveData ();
					GuiManager.instance.buttonLayer = (int)layerTypes.storeMenu;
					GuiManager.instance.sLayer = (int)layerTypes.successWindow;
					AudioManager.instance.PlayCollection (audioTypes.confirmDing);
					TrackManager.Track (trackEventNames.sBuy, 0, objectType); 							// main item name saved
				} else {
					PFailed (sku);
				}
			} else {
				PFailed (sku);
			}
		} else {
			PFailed (sku);
		}
	}

	private static string SetCategory()
	{
		return "YPLAC" + GetAmount();
	}

	// FAILED
	internal static void PFailed(string item, bool sVer = false)
	{
		// Closes the wait window; sVer picks the verification-failed window and tracking event
		// over the plain failure. The item needs at least four characters for the suffix strip.
		GuiManager.instance.ToggleSWaitWindow (false);
		GuiManager.instance.StopCoroutine ("SWaitWindowTimer");

		if (!sVer) {
			GuiManager.instance.ToggleSFailedWindow (true, item);
			TrackManager.Track (trackEventNames.sBuyFailed, 1, ParseType (item.Remove (item.Length - 4))); 	// main item name saved
		} else {
			GuiManager.instance.ToggleSFailedWindow (true, item, true);
			TrackManager.Track (trackEventNames.sBuyVerFailed, 1, ParseType (item.Remove (item.Length - 4))); 	// main item name saved
		}
	}

	/// <summary>
	/// Closes the wait window and restores the store buttons without showing a failure.
	/// </summary>
	internal static void PCancelled()
	{
		GuiManager.instance.ToggleSWaitWindow (false);
		GuiManager.instance.StopCoroutine ("SWaitWindowTimer");
		GuiManager.instance.buttonLayer = (int)layerTypes.storeMenu;
		GuiManager.instance.sLayer = (int)layerTypes.successWindow;
	}

	private static int extractNum(string text)
	{
		Match match = Regex.Match (text, "(\\d+)");

		if (match.Success) {
			return Int32.Parse (match.Groups [1].Value);
		} else {
			return -1;
		}
	}

	private static int SetAmount()
	{
		return 15227;
	}

	/// <summary>
	/// Maps an enum member name to its int value; input that Enum.Parse rejects returns -1 instead
	/// of throwing.
	/// </summary>
	private static int ParseType(string text)
	{
		int i = -1;

		try {
			i = (int)Enum.Parse (typeof(objectTypes), text);
		} catch (Exception e) {
		}

		return i;
	}

	// INVENTORY
	internal static string GetInvData()
	{
		return InvString ();
	}

	/// <summary>
	/// Makes a new 12-character invKey and 16-character invKeyP, then encrypts invKey with invKeyP
	/// as the AES key (16 UTF-8 characters give a 128-bit key). Each call replaces the pair, so
	/// only the response to the latest request passes CheckInvKey. An empty result means encryption
	/// failed.
	/// </summary>
	private static string InvString()
	{
		invKey = RandomString (12);
		invKeyP = RandomString (16);
		string responseString = Enc (invKey, invKeyP);

		if (responseString != null && responseString.Length > 0) {
			return "https://www.gamedata.example/data/inv.php?bv=" + DataManager.version + "&p=" + responseString + "&iv=" + DataManager.invVersion;
		} else {
			return string.Empty;
		}
	}

	private static bool CheckKey(string text, string stringKey, string stringKeyP)
	{
		if (text != null && stringKey != null && stringKeyP != null && Dec (text, stringKeyP) == stringKey) {
			return true;
		} else {
			return false;
		}
	}

	private static bool CheckInvKey(string text, string stringKey, string stringKeyP)
	{
		// The response key has 14 trailing characters that are dropped, then it is reversed and
		// decrypted with invKeyP; it matches only if the plaintext equals invKey.
		if (text != null && text.Length > 0 && stringKey != null && stringKey.Length > 0 && stringKeyP != null && stringKeyP.Length > 0 &&
		    Dec (RT (text.Substring (0, text.Length - 14)), stringKeyP) == stringKey) {
			return true;
		} else {
			return false;
		}
	}

	// ENCRYPT & DECRYPT
	internal static string Enc(string plainText, string key)		// response string
	{
		// Wraps EncR so any cryptographic or encoding failure yields an empty string instead of an
		// exception.
		string s = string.Empty;

		try {
			s = EncR (plainText, key);
		} catch (Exception e) {
		}

		return s;
	}

	private static string EncR(string plainText, string keyString)
	{
		string outStr = null;
		UTF8Encoding encode = new UTF8Encoding ();
		byte[] key = encode.GetBytes (keyString);
		// A fresh 16-character random string is the IV; it is sent in the clear as the first 16
		// characters of the output.
		byte[] data = encode.GetBytes (RandomString (16));

		using (RijndaelManaged rijndaelCipher = new RijndaelManaged ()) {
			rijndaelCipher.Mode = CipherMode.CBC;
			rijndaelCipher.BlockSize = 128;
			// The key's UTF-8 byte length must be a valid AES size (16, 24 or 32 bytes) or setting
			// it throws, which Enc turns into an empty result.
			rijndaelCipher.Key = key;
			rijndaelCipher.IV = data;
			using (MemoryStream memoryStream = new MemoryStream ()) {
				using (CryptoStream cryptoStream = new CryptoStream (memoryStream, rijndaelCipher.CreateEncryptor (), CryptoStreamMode.Write)) {
					using (StreamWriter streamWriter = new StreamWriter (cryptoStream)) {
						streamWriter.Write (plainText);
						streamWriter.Flush ();
					}
					// Built only after the writer's using block ends, because disposing the writer
					// closes the CryptoStream and writes the final padded block; reading the
					// buffer earlier would lose it.
					outStr = encode.GetString (data) + Convert.ToBase64String (memoryStream.ToArray ()).Replace (" ", "+");
				}
			}
		}
		return outStr;
	}

	/// <summary>
	/// Wraps DecR so bad input, a wrong key or bad padding gives an empty string rather than an
	/// exception.
	/// </summary>
	internal static string Dec(string plainText, string key)		// key string
	{
		string s = string.Empty;
		try {
			s = DecR (plainText, key);
		} catch (Exception e) {
		}
		return s;
	}

	private static string DecR(string cipherText, string keyString)
	{
		string plaintext = null;
		// Everything after the first 16 characters is Base64 ciphertext; spaces are turned back
		// into '+' so text whose plus signs became spaces still decodes. Input shorter than 16
		// characters makes Substring throw.
		byte[] cipherTextLocal = Convert.FromBase64String (cipherText.Substring (16).Replace (" ", "+"));
		UTF8Encoding encode = new UTF8Encoding ();
		// The first 16 characters are the IV that EncR put in front, read back as UTF-8 bytes.
		byte[] data = encode.GetBytes (cipherText.Substring (0, 16));
		byte[] key = encode.GetBytes (keyString);
		using (RijndaelManaged rijndaelCipher = new RijndaelManaged ()) {
			rijndaelCipher.Mode = CipherMode.CBC;
			rijndaelCipher.BlockSize = 128;
			rijndaelCipher.Key = key;
			rijndaelCipher.IV = data;
			using (MemoryStream memoryStream = new MemoryStream (cipherTextLocal)) {
				using (CryptoStream cryptoStream = new CryptoStream (memoryStream, rijndaelCipher.CreateDecryptor (), CryptoStreamMode.Read)) {
					using (StreamReader streamReader = new StreamReader (cryptoStream)) {
						plaintext = streamReader.ReadToEnd ();
					}
				}
			}
		}
		return plaintext;
	}

	/// <summary>
	/// Each character draws four random bytes and takes their value modulo 36 to pick from
	/// lowercase letters and digits.
	/// </summary>
	internal static string RandomString(int length)
	{
		const string chars = "1234567890abcdefghijklmnopqrstuvwxyz";
		StringBuilder builder = new StringBuilder (length);
		byte[] buffer = new byte[4];
		using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider ()) {
			for (int i = 0; i < length; ++i) {
				rng.GetBytes (buffer);
				builder.Append (chars [(int)(BitConverter.ToUInt32 (buffer, 0) % (uint)chars.Length)]);
			}
		}
		return builder.ToString ();
	}

	/// <summary>
	/// Reverses the characters, e.g. "abc" becomes "cba"; the key string, the order id and the
	/// response key all go through it.
	/// </summary>
	internal static string RT(string input)
	{
		char[] charArray = input.ToCharArray ();
		Array.Reverse (charArray);
		return new string (charArray);
	}
}
